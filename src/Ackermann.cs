using System;
using UnityEngine;

/// <summary>
/// Steers the two front wheels about one turning centre, so the inner wheel turns more than the
/// outer.
/// </summary>
public class Ackermann : MonoBehaviour
{
    public WheelCollider leftWheel; //Front left wheel collider
    public WheelCollider rightWheel; //Front right wheel collider
    public float wheelBase; //Distance between the front and rear axles
    public float trackWidth; //Distance between the left and right wheels
    public float maxAngle; //Steer angle at full lock, in degrees
    [Range(-1, 1)]
    public float turningTarget; //Steering input, negative to the left

    void Update()
    {
        float angle = turningTarget * maxAngle;
        if (angle == 0)
        {
            leftWheel.steerAngle = 0;
            rightWheel.steerAngle = 0;
            return;
        }
        // The turning centre lies on the rear axle's line, radius away from the car's middle and
        // negative to the left; each wheel aims at it from half a track width further out or in.
        double radius = wheelBase / Math.Tan(angle * Math.PI / 180);
        leftWheel.steerAngle = (float)(Math.Atan(wheelBase / (radius + trackWidth / 2)) * 180 / Math.PI);
        rightWheel.steerAngle = (float)(Math.Atan(wheelBase / (radius - trackWidth / 2)) * 180 / Math.PI);
    }
}
