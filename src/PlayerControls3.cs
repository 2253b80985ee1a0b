using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Reads input every frame, drives the engine, clutch, brakes and steering from it, then writes the
/// dashboard texts.
/// </summary>
public class PlayerControls3 : MonoBehaviour
{
    public TMP_Text speedTMP;
    public TMP_Text gearTMP;
    public TMP_Text rpmTMP;
    public TMP_Text transmissionType;
    public TMP_Text diffLockStatus;

    public EngineSimulation3 Engine;         // the part that handles the vehicle physics such as engine, wheels, fuel, transmission, etc.
    public WheelCollider[] SteerableWheels;  // wheels that can be turned on Z axis, WheelColliders type.
    public Ackermann ackerman;
    public bool ackermanSteering;            // use ackermann steering.

    public float maxSteeringAngle = 30f;
    public float steeringSpeed = 100f;
    public float minSteeringAngle = 10f;
    public float minSteeringSpeed = 10f;
    public float minSteeringAngleAtSpeed = 100f;
    public float maxSteeringAngleAtSpeed;
    public bool directControl;

    public Breaks breaksController;
    public bool diffLock;

    //Boost speed
    public NitroSound nitroSound;
    public bool unlimitedNitro = false;
    public bool useSprintBar = true;            // enables sprint bar - displays the "boost/nitrous" amount remaining.
    public bool hideBarWhenFull = true;
    public Image sprintBarBG;                 // background image for sprint/boost bar.
    public Image sprintBar;                   // sprint/boost bar image.
    private CanvasGroup sprintBarCG;             // holds sprint bar/background alpha value - if hideBarWhenFull == true.
    public float nitroBarCapacity = 10f;         // change this to change nitro capacity.
    private float sprintRemaining;               // how much nitro is remaining in the sprint bar.
    public float sprintBarWidthPercent = 0.3f;    // how wide the sprint bar is on-screen (horizontally).
    public float sprintBarHeightPercent = 0.015f; // how tall the sprint bar is on-screen (vertically).
    private float sprintBarWidth;                 // width of sprint bar in pixels - calculated by script.
    private float sprintBarHeight;                // height of sprint bar in pixels - calculated by script.

    private float lastAxis7;
    private float lastAxis8;

    /// <summary>
    ///  Sets sprint bar values - if using sprint bar for nitro.
    /// </summary>
    private void Start()
    {
        sprintBarCG = GetComponentInChildren<CanvasGroup>();

        sprintBarBG.gameObject.SetActive(true);
        sprintBar.gameObject.SetActive(true);

        // Sizes come from the screen once, at start. For example, 1920×1080 gives a 576 by 16.2
        // pixel bar, and later window resizes don't change it.
        float screenWidth = Screen.width, screenHeight = Screen.height;
        sprintBarWidth = screenWidth * sprintBarWidthPercent;
        sprintBarHeight = screenHeight * sprintBarHeightPercent;

        sprintBarBG.rectTransform.sizeDelta = new Vector3(sprintBarWidth, sprintBarHeight, 0f);
        // The fill is 2 pixels smaller each way so the background can frame it.
        sprintBar.rectTransform.sizeDelta = new Vector3(sprintBarWidth - 2, sprintBarHeight - 2, 0f);

        if (hideBarWhenFull && sprintBarCG != null)
            sprintBarCG.alpha = 0f;

        // Starting full also keeps the bar hidden at start when hideBarWhenFull is set.
        sprintRemaining = nitroBarCapacity;
    }

    private void Update()
    {
        if (hideBarWhenFull && sprintBarCG != null)
        {
            // Exact float equality holds because the refill below clamps to exactly
            // nitroBarCapacity.
            if (sprintRemaining == nitroBarCapacity)
            {
                sprintBarCG.alpha = 0f;
            }
            else
            {
                sprintBarCG.alpha = 1f;
            }
        }

        if (useSprintBar && !unlimitedNitro)
        {
            // Fill fraction of the bar. For example, 2.5 left of 10 scales it to a quarter width.
            float Xscale = System.Math.Max(sprintRemaining / nitroBarCapacity, 0);
            sprintBar.transform.localScale = new Vector3(Xscale, 1f, 1f);
        }

        // Getting the values from Unity Input System package - old version . Simple and easy to get them.
        float steering = Input.GetAxis("Horizontal");
        float throttle = Input.GetAxis("Vertical");
        // Trigger axes rest at -1, and (x + 1) * 0.5 maps them to 0..1. Added to Vertical,
        // throttle ranges from -2 to 2.
        throttle += ((Input.GetAxis("Throttle") + 1 )*0.5f) - ((Input.GetAxis("Break") + 1) * 0.5f);
        Engine.throttle = throttle;
        // Negative throttle becomes brake force, e.g. -0.6 brakes at 0.6. Positive throttle gives
        // 0.
        breaksController.breaking = System.Math.Max(throttle * -1f, 0);
        Turn(steering);  // turning the vehicle.

        //gettings and setting values from UnityEngine.Input 
        if(Input.GetKey(KeyCode.F))
        {
            // Clutch is held only while F is down and released on the first frame it is up.
            Engine.gearbox.clutchInput = true;
        }
        else
        {
            Engine.gearbox.clutchInput = false;
        }

        if (Input.GetKey(KeyCode.C))
        {
            Engine.gearbox.neutral = true;
        }
        // && binds tighter than ||. The axis part fires only on the frame Axis 7 crosses 0.5 from
        // below, because lastAxis7 is stored at the end of Update.
        if (Input.GetKeyDown(KeyCode.E) || Input.GetKeyDown(KeyCode.JoystickButton5) || Input.GetAxis("Axis 7") >= 0.5f && lastAxis7 < 0.5f)
        {
            Engine.gearbox.selectedGear += 1;
            Engine.gearbox.neutral = false;
        }
        if (Input.GetKeyDown(KeyCode.Q) || Input.GetKeyDown(KeyCode.JoystickButton4) || Input.GetAxis("Axis 7") <= -0.5f && lastAxis7 > -0.5f)
        {
            Engine.gearbox.selectedGear -= 1;
            Engine.gearbox.neutral = false;
        }
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.JoystickButton1))  // enable "Speed Boost/Nitro" in the engine if LShift or joystick button 1 is pressed.
        {
            Engine.nitroEnabled = true;
            bool playAudio = true;

            if (!unlimitedNitro)
            {
                // Drains one unit per second, so the default capacity of 10 lasts 10 seconds. The
                // refill below runs at the same rate.
                sprintRemaining -= (1 * Time.deltaTime);
                if (sprintRemaining <= 0)
                {
                    sprintRemaining = 0;
                    Engine.nitroEnabled = false;
                    playAudio = false;
                }
            }

            nitroSound.playAudio = playAudio;

        }
        else
        {
            sprintRemaining += (1 * Time.deltaTime);
            sprintRemaining = sprintRemaining > nitroBarCapacity ? nitroBarCapacity : sprintRemaining;
            Engine.nitroEnabled = false;  // otherwise disable boost function.
            nitroSound.playAudio = false;
        }

        if (Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.JoystickButton0)) // enable breaksController handbrake if Space or joystick button 0 is pressed.
        {
            breaksController.handbrake = true;
        }
        else
        {
            breaksController.handbrake = false; // otherwise disable breaksController handbrake.
        }

        // Same crossing test as the gear shift, applied to Axis 8.
        if (Input.GetKeyDown(KeyCode.Tab) || Input.GetAxis("Axis 8") >= 0.5f && lastAxis8 < 0.5f)
        {
            Engine.gearbox.automatic = !Engine.gearbox.automatic;
        }
        if(Input.GetKeyDown(KeyCode.LeftControl) || Input.GetAxis("Axis 8") <= -0.5f && lastAxis8 > -0.5f)
        {
            diffLock = !diffLock;
        }
        Engine.diffLock = diffLock;

        Stats();

        // Stored after all checks so the next frame compares against this frame's value.
        lastAxis7 = Input.GetAxis("Axis 7");
        lastAxis8 = Input.GetAxis("Axis 8");
    }

    /// <summary>
    /// Steers the wheels, directly or smoothly, with or without Ackermann geometry.
    /// </summary>
    private void Turn(float steering)
    {
        // turn formula based on vehicle speed.
        float sValue = System.Math.Clamp(System.Math.Abs(((int)Engine.speed)) - maxSteeringAngleAtSpeed, 0, minSteeringAngleAtSpeed - maxSteeringAngleAtSpeed)/(minSteeringAngleAtSpeed - maxSteeringAngleAtSpeed);
        // sValue is where the speed, truncated to int, sits between maxSteeringAngleAtSpeed and
        // minSteeringAngleAtSpeed, as 0..1. With 0 and 100 and speed 40 it is 0.4, giving a 22
        // degree limit and a steering speed of 64. minSteeringAngleAtSpeed must exceed
        // maxSteeringAngleAtSpeed: Math.Clamp throws if it is lower, and equal values divide 0 by
        // 0.
        float maxAngle = Mathf.Lerp(maxSteeringAngle, minSteeringAngle, sValue);
        float sSpeed = Mathf.Lerp(steeringSpeed, minSteeringSpeed, sValue);


        if (ackermanSteering)
        {
            if (directControl)
            {
                ackerman.maxAngle = maxAngle;
                ackerman.turningTarget = steering;
            }
            else
            {
                // Rate factor runs from 0.25 near centre to 1 at full lock. With sSpeed 100 at 50
                // fps, t reaches 2 at full lock, and Lerp clamps that to 1.
                float steerValue = System.Math.Abs(ackerman.turningTarget);
                steerValue *= 0.75f;
                steerValue += 0.25f;

                ackerman.maxAngle = maxAngle;
                ackerman.turningTarget = Mathf.Lerp(ackerman.turningTarget, steering,  steerValue * sSpeed * Time.deltaTime);
            }
        }
        else
        {

            if (directControl)
            {
                for (int i = 0; i < SteerableWheels.Length; i++)
                {
                    // Direct control sets the angle outright, with no smoothing.
                    SteerableWheels[i].steerAngle = steering * maxAngle;
                }
            }
            else
            {
                for (int i = 0; i < SteerableWheels.Length; i++)
                {
                    // Can exceed 1 when maxAngle has shrunk with speed below the current angle.
                    float steerValue = System.Math.Abs(SteerableWheels[i].steerAngle / maxAngle);
                    steerValue *= 0.75f;
                    steerValue += 0.25f;
                    SteerableWheels[i].steerAngle = Mathf.Lerp(SteerableWheels[i].steerAngle, maxAngle * steering, steerValue * sSpeed * Time.deltaTime);
                }
            }
        }
    }
    private void Stats()
    {
        // The absolute value makes reversing read positive. The cap of 999 bounds the text width.
        speedTMP.text = System.Math.Min(999, System.Math.Abs((int)Engine.speed)).ToString() + "KM/h";
        rpmTMP.text = System.Math.Min(9999, (int)Engine.flywheelRPM).ToString() + " RPM";
        if (Engine.gearbox.automatic)
        {
            transmissionType.text = "Automatic";
        }
        else
        {
            transmissionType.text = "Manual";
        }
        if (diffLock)
        {
            diffLockStatus.text = "Locked";
        }
        else
        {
            diffLockStatus.text = "Open";
        }
        // gear is zero-based, and the last gearRatios entry is shown as reverse. The 11–13 check
        // must stay ahead of the % 10 tests, or 11 would read "11st".
        int displayGear = Engine.gearbox.gear + 1;
        // Clutch is checked first, so an engaged clutch shows "Neutral" over any gear, reverse
        // included.
        if (Engine.gearbox.clutch)
        {
            gearTMP.text = "Neutral";
        }
        else if (displayGear == Engine.gearbox.gearRatios.Length)
        {
            //reverse gear
            gearTMP.text = "R   Gear";
        }
        else if (displayGear > 10 && displayGear <= 13)
        {
            //special teens
            gearTMP.text = displayGear.ToString() + "th Gear";
        }
        else if (displayGear % 10 == 1)
        {
            //1s have priority over 3s and 2s
            gearTMP.text = displayGear.ToString() + "st Gear";
        }
        else if (displayGear % 10 == 2)
        {
            gearTMP.text = displayGear.ToString() + "nd Gear";
        }
        else if (displayGear % 10 == 3)
        {
            gearTMP.text = displayGear.ToString() + "rd Gear";
        }
        else
        {
            gearTMP.text = displayGear.ToString() + "th Gear";
        }
    }
}
