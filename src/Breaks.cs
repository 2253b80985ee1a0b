using UnityEngine;

/// <summary>
/// Each frame puts the brake torque on all wheels, scaled by breaking, and the handbrake torque on
/// the handbrake wheels while the handbrake is held.
/// </summary>
public class Breaks : MonoBehaviour
{
    public WheelCollider[] wheels; //Wheels that the brakes act on
    public WheelCollider[] handbrakeWheels; //Wheels that the handbrake acts on
    public float breakTorque; //Brake torque at a breaking of 1
    public float handbrakeTorque; //Handbrake torque
    [Range(0, 2)]
    public float breaking; //Brake amount, set by the player controls
    public bool handbrake; //Handbrake flag, set by the player controls

    void Update()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].brakeTorque = breaking * breakTorque;
        }
        if (handbrake)
        {
            for (int i = 0; i < handbrakeWheels.Length; i++)
            {
                handbrakeWheels[i].brakeTorque = handbrakeTorque;
            }
        }
    }
}
