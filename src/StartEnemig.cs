/*
 * Randomly spawns enemigo at a spawn point when something enters this trigger. Each spawn lowers
 * the chance. A miss while the enemy is hidden and the chance is below 8 restores the starting
 * value, so from 50 the sequence is 28, 16, 9, 5 and then back to 50. A spawn plays the enemy's
 * sound, stops the Player object's audio and schedules hideEnemy, which undoes all three after 30
 * seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class StartEnemig : MonoBehaviour
{
    public Transform aparece;
    public Transform aparece1;
    public Transform enemigo;
    /// <summary>
    /// A percentage, compared with a random 0 to 99 roll.
    /// </summary>
    public int probability = 0;
    /// <summary>
    /// Kept to compare against and restore the starting chance.
    /// </summary>
    private int initProbability;
    /// <summary>
    /// Where the enemy is put back when it is hidden.
    /// </summary>
    private Vector3 initPosition;

    public virtual void Start () 
    {
        initProbability = probability;
        initPosition = enemigo.position;
        // Hides the trigger and the spawn markers; aparece1 is optional.
        GetComponent<Renderer>().enabled = false;
        aparece.GetComponent<Renderer>().enabled = false;
        
        if(aparece1)
            aparece1.GetComponent<Renderer>().enabled = false;
	   
	}
	
    public virtual void changeProbability()
    {
        // Keeps 55 percent each time, rounding up: 50 becomes 28, then 16, then 9.
        int d = probability * 45 / 100;
        probability -= d;
    }
    
    public virtual void OnTriggerEnter(Collider other)
    {
        int a = UnityEngine.Random.Range(0,100);

        // Range(0,100) returns 0 to 99, so a chance of N fires N times in a hundred.
        if (a < probability && (!enemigo.gameObject.activeInHierarchy))
        {
            
            // The first spawn, or any spawn without a second point, uses aparece; later spawns use
            // aparece1 for rolls 41 to 99, 59 times in 100.
            if(probability == initProbability || (!aparece1))
            {
                enemigo.position = aparece.position;
                enemigo.gameObject.SetActive(true);
            }            
            else
            {
                if(UnityEngine.Random.Range(0,100) > 40)
                {
                    enemigo.position = aparece1.position;
                    enemigo.gameObject.SetActive(true);
                }
                else
                {
                    enemigo.position = aparece.position;
                    enemigo.gameObject.SetActive(true);
                }
            }
            // Enemy sound starts while the player's audio stops; hideEnemy reverses both.
            AudioSource enemigoSource = enemigo.GetComponent<AudioSource>();
            enemigoSource.Play();

            AudioSource playerSource = GameObject.Find("Player").GetComponent<AudioSource>();
            playerSource.Stop();
            
            // The chance only drops after a spawn actually happens.
            Invoke("hideEnemy", 30);
            changeProbability();
        }
        else if(!(enemigo.gameObject.activeInHierarchy) && probability < 8)
                probability = initProbability;
    }
	
	public virtual void hideEnemy()
	{
	    enemigo.gameObject.SetActive(false);
	    enemigo.position = initPosition;
	    
        AudioSource enemigoSource = enemigo.GetComponent<AudioSource>();
        enemigoSource.Stop();
        
        GameObject player = GameObject.Find("Player");
        
        if(player != null)
        {
            AudioSource playerSource = player.GetComponent<AudioSource>();
            
            if(playerSource != null)
                playerSource.Play();
        }
	}
}
