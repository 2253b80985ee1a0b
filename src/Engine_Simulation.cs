/*
 * Runs a drivetrain each frame: engine RPM is the flywheel collider's rpm times the absolute
 * gearbox ratio, held between idleRPM and maxRPM, and the power curve at that RPM becomes torque
 * for the flywheel or the drive wheels. Start must run first, because it hands the power curve and
 * the RPM limits to the gearbox. The gearbox is also fed the unscaled flywheel rpm every frame,
 * and the engine sound pitch follows the final RPM.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class Engine_Simulation: MonoBehaviour
{
    public bool engineOn;
    public WheelCollider[] driveWheels;
    public Gearbox gearbox;
    public float[] gearRatios;
    public int gear;
    public float transmissionRatio;
    public AnimationCurve powerCurve;
    public AudioSource engineSound;
    public float baseRPM;
    public float maxRPM;
    public float RPM;
    public float dropRPM;
    public WheelCollider Flywheel;
    public float idleRPM;
    [Range(0.0f, 1.0f)]
    public float throttle;
    public float speed; 
    public bool nitroEnabled;
    public float nitroStrength;
    
    public bool diffLock;

    public bool applyToFlywheel;
    // Start is called before the first frame update
    void Start()
    {
        gearbox.PowerCurve = powerCurve;
        gearbox.maxRPM = maxRPM;
        gearbox.minRPM = idleRPM;
    }
    void Update()
    {
        if(!engineOn)
        {
            ApplyTorque(0);
            RPM = 0;
        }else
        {
            GetRPM();

            // Runs after GetRPM so the limiter sees this frame's RPM; above maxRPM, RPM drops by
            // dropRPM and the throttle is zero for that frame.
            throttle = TransmissionControl (throttle);

            float temp = powerCurve.Evaluate(RPM);
            // The signed gear ratio sets the direction of the torque, while RPM uses its absolute
            // value; nitro scales the torque by nitroStrength.
            ApplyTorque(temp * throttle * (nitroEnabled ? nitroStrength : 1) * gearbox.GetRatio() );
            ApplyRPM();
        }
        Sound();
    }

float TransmissionControl (float lthrottle)
{
   if(lthrottle < 0)
         lthrottle = 0;

   if(RPM < idleRPM)
        RPM = idleRPM;
  
   if(RPM > maxRPM)
    {
        RPM -= dropRPM;
        return 0;
    }
    return lthrottle;
}



void GetRPM()
{
    speed = 0;
    for (int i = 0; i < driveWheels.Length; i++)
    {
        // Wheel rpm times circumference times 60 per 1000 gives km/h for a radius in metres, e.g.
        // radius 0.5 at 100 rpm gives about 18.85; the sum is then averaged over the wheels.
        speed +=  2*Mathf.PI * driveWheels[i].radius * driveWheels[i].rpm *  60/1000;
    }
    speed /= driveWheels.Length;

     RPM = Flywheel.rpm;

    gearbox.transmissionRPM = RPM;

    RPM *= Math.Abs(gearbox.GetRatio());
}

    void Sound()
    {
       if(engineOn)
       {
            if(!engineSound.isPlaying)
                engineSound.Play();
            engineSound.pitch = RPM / baseRPM;
       }else
            engineSound.Stop();
    }

    void ApplyTorque(float torque)
    {
        if(applyToFlywheel)
        {
            Flywheel.motorTorque = torque;   
            Flywheel.brakeTorque = 3000;
            return;
        }
        torque /= driveWheels.Length;

        for (int i = 0; i < driveWheels.Length; i++)
        {
           driveWheels[i].motorTorque = torque;
        }
    }

    void ApplyRPM()
    {
        // Diff lock gives every wheel the average absolute speed while each keeps its own
        // direction sign; a wheel at rest turns forward.
        if(diffLock)
        {
            // Example: wheel speeds 10 and -20 average to 15 and become 15 and -15.
            float temp = 0;
            for (int i = 0; i < driveWheels.Length; i++)
            {
                temp += Math.Abs(driveWheels[i].rotationSpeed);
            }
            temp /= driveWheels.Length;


            for (int i = 0; i < driveWheels.Length; i++)
            {
                driveWheels[i].rotationSpeed = temp * (driveWheels[i].rotationSpeed >= 0 ? 1 : -1);
            }
        }
    }
}
