/*
 * Couples a flywheel collider on this object with a set of wheels by sharing their angular
 * momentum each frame. Start adds half of mass times radius squared for every wheel onto
 * wheelInertia, and sets the flywheel's inertia the same way.
 */
using System;
using UnityEngine;

public class Flywheel: MonoBehaviour
{
    public WheelCollider[] wheels;
    public float wheelInertia;
    public float flywheelInertia;
    WheelCollider flywheel;
    public float clutch = 1;
    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < wheels.Length; i++)
        {
           wheelInertia += 1/2f * wheels[i].mass * wheels[i].radius * wheels[i].radius;
        }
        flywheel = transform.GetComponent<WheelCollider>();
        flywheelInertia = 1/2f * flywheel.mass * flywheel.radius * flywheel.radius;
    }
    void Update()
    {
        float temp = 0;
        for (int i = 0; i < wheels.Length; i++)
        {
            temp += Math.Abs(wheels[i].rotationSpeed);
        }
        temp /= wheels.Length;
      
        float a,b;
        // Both speeds end at a / (flywheelInertia + wheelInertia): with wheel inertia 2, flywheel
        // inertia 1, average wheel speed 10 and flywheel 40, a is 60 and everything turns at 20.
        a = temp * wheelInertia + flywheel.rotationSpeed * flywheelInertia; //total
        b = a * (flywheelInertia / (flywheelInertia + wheelInertia));
 

        flywheel.rotationSpeed = b / flywheelInertia;


        for (int i = 0; i < wheels.Length; i++)
        {
             float c = a * (wheelInertia/ (flywheelInertia + wheelInertia));
            // Each wheel keeps its own rotation sign; a stopped wheel turns forward.
            wheels[i].rotationSpeed =  c / wheelInertia * (wheels[i].rotationSpeed >= 0 ? 1 : -1);
        }

       
    }
}
