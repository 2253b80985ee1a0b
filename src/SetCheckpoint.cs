/*
 * While a vehicle's collider stays in this trigger, its ResetPosition stores the current upright
 * pose as the respawn point.
 */
using UnityEngine;


public class SetCheckpoint : MonoBehaviour
{
    Quaternion newRotation;
    Vector3 newPosition;
    private void OnTriggerStay(Collider other)
    {
        //find the collided vehicle
        ResetPosition Reset = other.gameObject.GetComponentInParent<ResetPosition>();
        
        if (Reset != null)
        {
            Reset.Set();
        }
    }
}
