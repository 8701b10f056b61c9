/*
 * Runs the player's click interactions and the on-screen readouts. Each left click casts a
 * one-unit ray from the main camera, and the tag of whatever it hits picks the action. Doors are
 * opened by rotating their parent in Update until angleOpen is passed. Items are shrunk, shown
 * under show and spun, then removed four seconds later through DestroyNow. Picking up the
 * flashlight starts a repeating battery drain, and OnGUI shows either the latest message or the
 * battery level.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class PlayerScript : MonoBehaviour
{
    public Camera cameraGame;
    public Transform cameraGameOver;
    public Camera cameraWinner;
    public Transform light1;
    public Transform door;
    public Transform handFlashLight;
    public int angleOpen;
    public int angleClose;
    /// <summary>
    /// Degrees per second, used both for the door swing and for spinning the displayed item.
    /// </summary>
    public int speedOpen = 1000;
    public bool open;
    public Transform show;
    /// <summary>
    /// A negative value means no flashlight is held: Battery pickups are refused, OnGUI hides the
    /// readout and controlBattery leaves the light alone.
    /// </summary>
    public int battery = -1;
    /// <summary>
    /// The item currently on display; only one at a time, because every pickup calls destroy on the
    /// previous one first.
    /// </summary>
    public Transform collectObject;
    public bool showMessage;
    /// <summary>
    /// Printed by OnGUI by joining it to an empty string.
    /// </summary>
    public object message;
    /// <summary>
    /// Names of the Key objects picked up; a locked door opens only when its own name equals one of
    /// them exactly.
    /// </summary>
    public UnityScript.Lang.Array keys = new UnityScript.Lang.Array();
    public AudioClip audioLook;
    public AudioClip audioOpen;
	
    public virtual void Start () 
    {
    }
	
    /// <summary>
    /// Runs every 5 seconds once the flashlight is picked up; each call drains 2 points down to zero,
    /// so a negative battery keeps its meaning.
    /// </summary>
    public virtual void controlBattery()
    {
        if (battery > 0)
            battery -= 2;
        // After battery pickups the value can pass 100; the light then keeps its last intensity,
        // so 112 drains to 110 with no change.
        if (battery > 100 || battery < 0)
            return;    
            
        // In proportion: 100 gives 8, 50 gives 4, 12 gives 0.96.
        light1.GetComponent<Light>().intensity = battery * 8 / 100f;
    }

    public virtual void checkAngle()
    {
        if (door.transform.localEulerAngles.y < 90 && door.transform.localEulerAngles.y > 0)
        {
            Debug.LogError("rotacion invalido");
        }
        
        // Update rotates the door toward lower Y until it drops below angleOpen. From 0 the angle
        // wraps to about 359 and stops below 185, a swing of about 175 degrees. From 270,
        // angleOpen is 98.
        if(door.transform.localEulerAngles.y == 0)
            angleOpen = 185;
        else
            angleOpen = (int) (door.transform.localEulerAngles.y - 172);
    }

    /// <summary>
    /// Called four seconds after a pickup, unless a newer pickup cancels it, to clear the item and
    /// hide the display holder.
    /// </summary>
    public virtual void DestroyNow()
    {
        destroy();
        show.gameObject.SetActive(false);
    }
    
	public virtual void destroy()
	{
	    // A destroyed Unity object also tests false here, so a repeat call after DestroyNow does
	    // nothing.
	    if(collectObject)
		{
		    foreach (Transform t in collectObject)
			{
				Destroy(t.gameObject);			
		    }
			collectObject.DetachChildren();
		    DestroyObject(collectObject.gameObject);
		}		
    }
    
    /// <summary>
    /// Called two seconds after the exit door is clicked, while that door is still swinging.
    /// </summary>
    public virtual void winner()
    {
        cameraGame.gameObject.SetActive(false);
        cameraGame.enabled = false;
        
        cameraWinner.gameObject.SetActive(true);
        
        // Back to -1 so the battery readout disappears and controlBattery stops changing the
        // light.
        battery = -1;
    }

    public virtual void Update () 
    {
        if (collectObject)
            collectObject.transform.Rotate(Vector3.down * Time.deltaTime * speedOpen);
        
        if (open) 
        {
            // A closed door at exactly 0 would already be below angleOpen, so 0 is let through to
            // start the swing.
            if (door.transform.localEulerAngles.y == 0 ||
                !(door.transform.localEulerAngles.y < angleOpen))
                door.transform.Rotate(Vector3.down * Time.deltaTime * speedOpen);
            else
                open = false;
        }
	   
	    if (Input.GetMouseButtonDown(0)) 
	    {
	        Ray ray;
            // With no main camera, Camera.main is null and the call throws; the click is then
            // ignored.
            try {
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            }
            catch (Exception ) {
                     return;
                 }
            RaycastHit hit = new RaycastHit();
            // Only objects within one unit of the camera respond.
            if (Physics.Raycast(ray, out hit, 1.0f))
            {
			        // Retagging to DoorOpen keeps a second click from reopening the door or
			        // scheduling winner again.
			        if(hit.collider.gameObject.tag == "DoorExit")
			        {
			            open = true;
			            // The clicked collider is a child; its parent is the transform that
			            // swings.
			            door = hit.collider.gameObject.transform.parent;
				        hit.collider.gameObject.tag = "DoorOpen";
		                checkAngle();
		                if(audioOpen)
		                    AudioSource.PlayClipAtPoint(audioOpen, hit.collider.gameObject.transform.position);
		                Invoke("winner", 2.0f);
			        }
			      
			        if (hit.collider.gameObject.tag == "Door")
			        {
			            // Doors whose name contains "Key" are locked, and each stored key name is
			            // compared with the door's name. A match opens it and ends this click.
			            if (hit.collider.gameObject.name.Contains("Key"))
			            {
			                foreach(string key in keys)
			                {
			                    if ( key == hit.collider.gameObject.name)
			                    {
			                        if(audioOpen)
			                            AudioSource.PlayClipAtPoint(audioOpen, hit.collider.gameObject.transform.position);
			                        
			                	    open = true; 
					                door = hit.collider.gameObject.transform.parent;
						            hit.collider.gameObject.tag = "DoorOpen";
				                    checkAngle();
			                        return;
			                    }
			                }
			                       
			                // No stored name matched, so the locked sound plays and the message is
			                // shown.
			                if (audioLook)
			                    AudioSource.PlayClipAtPoint(audioLook, hit.collider.gameObject.transform.position);
    			           
    			            setMessage("The door is closed");
    			            return;
			            }
			            else
			            {
			                if(audioOpen)
			                    AudioSource.PlayClipAtPoint(audioOpen, hit.collider.gameObject.transform.position);
			                
			        	    open = true; 
					        door = hit.collider.gameObject.transform.parent;
						    hit.collider.gameObject.tag = "DoorOpen";
				            checkAngle();			        
			        	}
			        }
			        
			        // Cancelling the earlier DestroyNow stops the old timer from removing this new
			        // item too soon, and destroy clears the old item at once.
			        if(hit.collider.gameObject.tag == "Paper")
			        {       
    			        CancelInvoke("DestroyNow");       
    			        destroy();    
    			        setMessage("Got a key");
    			                    
				        // Untagged, so the same object cannot be picked up again.
				        hit.collider.gameObject.transform.tag = "Untagged";
				        show.gameObject.SetActive(true);
				        hit.collider.gameObject.transform.SetParent(show);
				
				        // localScale is a copied struct, so each axis change has to be written
				        // back; the item ends at 0.2 of its size on every axis.
				        Vector3 s = hit.collider.gameObject.transform.localScale;
				        s.z *= 0.2f;
				        hit.collider.gameObject.transform.localScale = s;
				        s = hit.collider.gameObject.transform.localScale;
				        s.x *= 0.2f;
				        hit.collider.gameObject.transform.localScale = s;
				        s = hit.collider.gameObject.transform.localScale;
				        s.y *= 0.2f;
				        hit.collider.gameObject.transform.localScale = s;
				
				        // Centres the item on the show holder.
				        hit.collider.gameObject.transform.localPosition = Vector3.zero;
				        collectObject = hit.collider.gameObject.transform;
				        Invoke("DestroyNow", 4);
			        }
			        
			        if ("Flashlight" == hit.collider.gameObject.tag)
			        {
			            CancelInvoke("DestroyNow");
			            // First drain after 2 seconds, then every 5 seconds.
			            InvokeRepeating("controlBattery",2,5);
			            setMessage("Got a flashlight");
			            destroy();
			            battery = 100;
			            handFlashLight.gameObject.SetActive(true);
			                		        
				        hit.collider.gameObject.transform.tag = "Untagged";
				        show.gameObject.SetActive(true);
				        hit.collider.gameObject.transform.SetParent(show);
				
				        Vector3 s = hit.collider.gameObject.transform.localScale;
				        s.z *= 0.2f;
				        hit.collider.gameObject.transform.localScale = s;
				        s = hit.collider.gameObject.transform.localScale;
				        s.x *= 0.2f;
				        hit.collider.gameObject.transform.localScale = s;
				        s = hit.collider.gameObject.transform.localScale;
				        s.y *= 0.2f;
				        hit.collider.gameObject.transform.localScale = s;
				
				        hit.collider.gameObject.transform.localPosition = Vector3.zero;
				        collectObject = hit.collider.gameObject.transform;
				        Invoke("DestroyNow", 4);
			        }
			        
			        if (hit.collider.gameObject.tag == "Battery")
			        {
			            // Without a flashlight the battery stays where it is, keeping its tag, so
			            // it can be collected later.
			            if(battery<0)
			            {
			                setMessage("You do not have a flashlight");
			                return;
			            }
			            
			            // There is no cap: 95 becomes 107, and OnGUI shows that as 100%.
			            battery += 12;
			            
			            CancelInvoke("DestroyNow");
			            setMessage("Got a battery");
			            destroy();
			            
				        show.gameObject.SetActive(true);				        
				        hit.collider.gameObject.transform.tag = "Untagged";
				        hit.collider.gameObject.transform.SetParent(show);
				
				        // Batteries are shown at half size, not 0.2 like the other items.
				        Vector3 s = hit.collider.gameObject.transform.localScale;
				        s.x *= 0.5f;
				        hit.collider.gameObject.transform.localScale = s;
				        s = hit.collider.gameObject.transform.localScale;
				        s.y *= 0.5f;
				        hit.collider.gameObject.transform.localScale = s;
				        s = hit.collider.gameObject.transform.localScale;
				        s.z *= 0.5f;
				        hit.collider.gameObject.transform.localScale = s;
				
				        hit.collider.gameObject.transform.localPosition = Vector3.zero;
				        collectObject = hit.collider.gameObject.transform;
				        Invoke("DestroyNow", 4);
                    }
                    
                    if(hit.collider.gameObject.tag == "Key")
                    {
                        // The name is what a locked door's name is matched against later; no
                        // message is shown for keys.
                        keys.Push(hit.collider.gameObject.name);
                        
    			        CancelInvoke("DestroyNow");
    			        destroy();    
    			                    
				        show.gameObject.SetActive(true);
				        hit.collider.gameObject.transform.tag = "Untagged";
				        hit.collider.gameObject.transform.SetParent(show);
				
				        Vector3 s = hit.collider.gameObject.transform.localScale;
				        s.x *= 0.2f;
				        hit.collider.gameObject.transform.localScale = s;
				        s = hit.collider.gameObject.transform.localScale;
				        s.y *= 0.2f;
				        hit.collider.gameObject.transform.localScale = s;
				        s = hit.collider.gameObject.transform.localScale;
				        s.z *= 0.2f;
				        hit.collider.gameObject.transform.localScale = s;
				
				        hit.collider.gameObject.transform.localPosition = Vector3.zero;
				        collectObject = hit.collider.gameObject.transform;
				        Invoke("DestroyNow", 4);

                    }
			}
		}
	}
	
	public virtual void setMessage(object m)
	{
	    message = m;
	    showMessage = true;
	    // Each message clears after 4 seconds; a newer message cancels an older pending hide.
	    CancelInvoke("HideMessage");
	    Invoke("HideMessage", 4.0f);
	}
	
	public virtual void HideMessage()
	{
	    showMessage = false;
	}
	
	public virtual void OnGUI()
	{
	    // Only the displayed figure is clamped: 112 is shown as 100.
	    int b = (battery <= 100)? battery : 100;
	    
	    // A pending message replaces the battery readout until HideMessage runs.
	    if(showMessage)
		    GUI.Box(new Rect(Screen.width * 0.5f-60,25,180,25), string.Empty + message);
		else if (battery >= 0)	    
  		    GUI.Box(new Rect(Screen.width * 0.5f-60,25,120,25), "Battery " + b + "%");

	}
	
	public virtual void OnCollisionEnter(Collision col)
	{
	    
	    // Every collision's object name is logged as an error.
	    Debug.LogError(col.gameObject.name);
        // Touching the object with exactly this name swaps the game camera for the game-over view.
        if (col.gameObject.name == "Slenderman Model")
        {
            cameraGame.gameObject.SetActive(false);
            cameraGameOver.gameObject.SetActive(true);
        }
	}
}
