using System;
using UnityEngine;

/// <summary>
/// Each frame reads engine speed from the flywheel collider through the gearbox ratio, limits
/// throttle at the rev ceiling, and drives torque from the power curve through the gearbox ratio.
/// While the gearbox clutch is down the engine is disengaged and idles.
/// </summary>
public class EngineSimulation3 : MonoBehaviour
{
    public bool engineOn;
    public WheelCollider[] driveWheels;
    public Gearbox3 gearbox;
    public AnimationCurve powerCurve;
    public float maxRPM;
    public float flywheelRPM;
    public float dropRPM;
    public WheelCollider Flywheel;
    public float idleRPM;
    [Range(0.0f, 1.0f)]
    public float throttle;
    public float speed;
    public bool nitroEnabled;
    public float nitroStrength;

    public bool diffLock;

    void Start()
    {
        gearbox.PowerCurve = powerCurve;
        gearbox.maxRPM = maxRPM;
        gearbox.minRPM = idleRPM;
    }

    void Update()
    {
        if (!engineOn)
        {
            ApplyTorque(0);
            flywheelRPM = 0;
            return;
        }
        GetRPM();

        if (gearbox.clutch)
        {
            ApplyTorque(0);
            flywheelRPM = idleRPM;
            return;
        }

        throttle = TransmissionControl(throttle);

        float temp = powerCurve.Evaluate(flywheelRPM);
        ApplyTorque(temp * throttle * (nitroEnabled ? nitroStrength : 1) * gearbox.GetRatio());
        ApplyRPM();
    }

    /// <summary>
    /// Clamps negative throttle to 0 and raises RPM to idle; above maxRPM it cuts throttle and
    /// subtracts dropRPM once.
    /// </summary>
    float TransmissionControl(float lthrottle)
    {
        if (lthrottle < 0)
            lthrottle = 0;

        if (flywheelRPM < idleRPM)
            flywheelRPM = idleRPM;

        if (flywheelRPM > maxRPM)
        {
            flywheelRPM -= dropRPM;
            return 0;
        }
        return lthrottle;
    }

    void GetRPM()
    {
        speed = 0;
        for (int i = 0; i < driveWheels.Length; i++)
        {
            // km/h from wheel rpm and radius.
            speed += 2 * Mathf.PI * driveWheels[i].radius * driveWheels[i].rpm * 60 / 1000;
        }
        speed /= driveWheels.Length;

        // Abs keeps engine RPM positive for a reverse ratio. Gearbox3 takes the engine-side RPM
        // and divides the current ratio out itself.
        flywheelRPM = Flywheel.rpm * Math.Abs(gearbox.GetRatio());
        gearbox.transmissionRPM = flywheelRPM;
    }

    void ApplyTorque(float torque)
    {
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
        if (diffLock)
        {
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
