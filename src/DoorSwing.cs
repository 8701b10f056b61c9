/*
 * Swings Target about its Y axis, easing it toward AngleY when a collider enters this trigger and
 * back toward 0 when one leaves.
 */
using System;
using UnityEngine;

[Serializable]
public class DoorSwing : MonoBehaviour
{
    public float AngleY = 90;
    private float targetValue;
    private float currentValue;
    private float easing = 0.05f;
    public GameObject Target;

    public virtual void Update()
    { 
        // Closes 5 percent of the remaining gap each frame: heading for 90 from 0, it reads 4.5,
        // then 8.775.
        currentValue += (targetValue - currentValue) * easing;
        // Resetting to identity first makes currentValue an absolute angle rather than one added
        // every frame.
        Target.transform.rotation = Quaternion.identity;
        Target.transform.Rotate(0,currentValue,0); 
    }
    
    public virtual void OnTriggerEnter(Collider other)
    {
        targetValue = AngleY;
    }
    
    public virtual void OnTriggerExit(Collider other)
    {
        targetValue = 0;
    }
}
