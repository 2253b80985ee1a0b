using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerControls : MonoBehaviour
{
    public float maxSteeringAngle = 30; //Wheel's max turn angle 
    public float steeringSpeed = 100; //Wheel turn speed
    public float minSteeringAngle = 10; //Turn angle reached at minSteeringAngleAtSpeed
    public float minSteeringAngleAtSpeed = 100; //Speed at which the minSteeringAngle is reached
    public TMP_Text speedTMP; //Speed indicator ui
    public TMP_Text gearTMP; //Gear indicator ui
    public TMP_Text rpmTMP; //Used rpm ui
    public TMP_Text transmissionType; //Transmission type ui
    public TMP_Text diffLockStatus; //Differential lock status ui
    public Engine_Simulation Engine; //Engine simulation script
    public WheelCollider[] SteerableWheels; //Steerable wheel colliders
    public WheelCollider[] HandbrakeWheels; //Handbrake wheel colliders
    public bool useSprintBar = true; //Flag used to determine if to display sprint bar
    public bool hideBarWhenFull = true; //Flag used to determine if to hide the sprint bar when it's full
    public float nitroBarCapacity = 10; //Nitro bar capacity
    [Range(0, 2000)]
    public float maxSteeringAngleAtSpeed; //Speed up to which the maxSteeringAngle is kept
    public bool directControl; //Flag for directControl over the steerable wheels  
    public float sprintBarWidthPercent = .3f; //The horizontal size of the nitro bar in percent of the screen width
    public float sprintBarHeightPercent = .015f; //The vertical size of the nitro bar in percent of the screen height
    public Breaks breaksController; //Break & Handbrake script
    public bool diffLock; //Differential lock flag
    public NitroSound nitroSound; //Nitro sound script
    public bool unlimitedNitro; //Flag if there is limited amount of nitro or not
    public Image sprintBarBG, //Sprint bar background image component
 
    sprintBar; //Actual nitro bar image component

    private CanvasGroup sprintBarCG; //Used for making the bar fade in and out
    private float sprintRemaining; //Remaining amount of nitro
    private float sprintBarWidth, //Width of the sprint bar
     sprintBarHeight; //Height of the sprint bar
    private float lastAxis7; //Last read value of the gears axis
    private float lastAxis8; //Last read value of the transmission and differential axis



    void Start()
    {


        sprintBarCG = GetComponentInChildren<CanvasGroup>();
        sprintBarBG.gameObject.SetActive(true);
        sprintBar.gameObject.SetActive(true);

        float x = Screen.width, y = Screen.height;


        sprintBarWidth = x * sprintBarWidthPercent;
        sprintBarHeight = y * sprintBarHeightPercent;

        sprintBarBG.rectTransform.sizeDelta = new Vector3(sprintBarWidth, sprintBarHeight, 0);
        // The inner bar is 2 pixels smaller in each dimension so the background shows around it.
        sprintBar.rectTransform.sizeDelta = new Vector3(sprintBarWidth - 2, sprintBarHeight - 2, 0);
        if (hideBarWhenFull && sprintBarCG != null)
        {
            sprintBarCG.alpha = 0;
        }
        sprintRemaining = nitroBarCapacity;
    }


    void Update()
    {

        if (hideBarWhenFull && sprintBarCG != null)
        {
            // Exact equality is reliable because the refill below clamps to nitroBarCapacity
            // exactly.
            if (sprintRemaining == nitroBarCapacity)
            {
                sprintBarCG.alpha = 0;
            }
            else
            {
                sprintBarCG.alpha = 1;
            }
        }

        if (useSprintBar && !unlimitedNitro)
        {
            // Clamped at 0 so the bar scale never goes negative.
            float s = Math.Max(sprintRemaining / nitroBarCapacity, 0);
            sprintBar.transform.localScale = new Vector3(s, 1, 1);
        }

        float steering = Input.GetAxis("Horizontal");
        float throttle = Input.GetAxis("Vertical");
        // Triggers report -1 when released and 1 when fully pressed, so each is mapped to 0..1
        // before adding. The combined throttle can therefore range from -2 to 2.
        throttle += ((Input.GetAxis("Throttle") + 1) * .5f) - ((Input.GetAxis("Break") + 1) * .5f);
        Engine.throttle = throttle;
        // Only the negative part of the throttle brakes. A throttle of -0.6 gives a braking of
        // 0.6, and any positive throttle gives 0.
        breaksController.breaking = Math.Max(throttle * -1, 0);

        Turn(steering);

        //On upshift key pressed and on start of axis 7 up movement
        if (Input.GetKeyDown(KeyCode.E) || Input.GetKeyDown(KeyCode.JoystickButton5) 
            || (Input.GetAxis("Axis 7") >= 0.5f && lastAxis7 < 0.5f))
        {
            Engine.gearbox.selectedGear++;
        }
        //On downshift key pressed and on start of axis 7 down movement
        if (Input.GetKeyDown(KeyCode.Q) || Input.GetKeyDown(KeyCode.JoystickButton4) 
            || (Input.GetAxis("Axis 7") <= -0.5f && lastAxis7 > -0.5f))
        {
            Engine.gearbox.selectedGear--;
        }


        //On nitro pressed
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.JoystickButton1))
        {
            Engine.nitroEnabled = true;
            bool newAudioState = true;
            if (!unlimitedNitro)
            {
                // Nitro drains one unit per second and refills at the same rate, so the default
                // capacity lasts 10 seconds.
                sprintRemaining -= 1 * Time.deltaTime;
                // Once empty, holding the key keeps nitro and its sound off, and the bar does not
                // refill until the key is released.
                if (sprintRemaining <= 0)
                {
                    sprintRemaining = 0;
                    Engine.nitroEnabled = false;
                    newAudioState = false;
                }

            }
            nitroSound.playAudio = newAudioState;

        }
        else
        {
            sprintRemaining += 1 * Time.deltaTime;
            sprintRemaining = sprintRemaining > nitroBarCapacity ? nitroBarCapacity : sprintRemaining;
            Engine.nitroEnabled = false;
            nitroSound.playAudio = false;
        }

        //On handbrake pressed
        if (Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.JoystickButton0))
        {
            breaksController.handbrake = true;
        }
        else
        {
            breaksController.handbrake = false;
        }

        //On transmission key pressed and on start of axis 8 up movement
        if(Input.GetKeyDown(KeyCode.Tab) || (Input.GetAxis("Axis 8") >= 0.5f && lastAxis8 < 0.5f))
        {
            Engine.gearbox.automatic = !Engine.gearbox.automatic;
        }
        //On differential lock key pressed and on start of axis 8 down movement
        if (Input.GetKeyDown(KeyCode.LeftControl) || (Input.GetAxis("Axis 8") <= -0.5f && lastAxis8 > -0.5f))
        {
            diffLock = !diffLock;
        }
        Engine.diffLock = diffLock;

        Stats();

        // These must be stored after all axis checks, or the crossing tests would compare against
        // the current frame.
        lastAxis7 = Input.GetAxis("Axis 7");
        lastAxis8 = Input.GetAxis("Axis 8");
    }

    void Turn(float steering)
    {

        // t is how far the speed lies between maxSteeringAngleAtSpeed and minSteeringAngleAtSpeed,
        // clamped to 0..1. With 0 and 100, a speed of 50 gives t = 0.5 and an angle of Lerp(30,
        // 10, 0.5) = 20. The speed is truncated to an int first.
        float t = Math.Clamp(Math.Abs((int)Engine.speed) - maxSteeringAngleAtSpeed, 0, minSteeringAngleAtSpeed - maxSteeringAngleAtSpeed) / (minSteeringAngleAtSpeed - maxSteeringAngleAtSpeed);
        float fixedTurnAngle = Mathf.Lerp(maxSteeringAngle, minSteeringAngle, t);
        if (directControl)
        {
            for (int i = 0; i < SteerableWheels.Length; i++)
            {
                SteerableWheels[i].steerAngle = steering * fixedTurnAngle;
            }
        }
        else
        {
            for (int i = 0; i < SteerableWheels.Length; i++)
            {
                // t1 runs from 0.25 with straight wheels to 1 at full lock. Wheels that are
                // already turned therefore move toward the target faster.
                float t1 = Math.Abs(SteerableWheels[i].steerAngle / fixedTurnAngle);
                t1 *= 0.75f; t1 += 0.25f;
                // Mathf.Lerp clamps its factor to 1, so a large steeringSpeed or frame time sets
                // the target angle at once.
                SteerableWheels[i].steerAngle = Mathf.Lerp(SteerableWheels[i].steerAngle, fixedTurnAngle * steering, t1 * steeringSpeed * Time.deltaTime);
            }
        }
    }

    void Stats()
    {
        // Capped to fit three digits.
        speedTMP.text = Math.Min(999, Math.Abs((int)Engine.speed)).ToString() + "KM/h";
        rpmTMP.text = Math.Min(9999, (int)Engine.RPM).ToString() + " RPM";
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
        // gear is zero-based. The last entry of gearRatios is shown as reverse; with 6 ratios,
        // index 5 displays "R".
        int gear = Engine.gearbox.gear + 1;
        if (gear == Engine.gearbox.gearRatios.Length)
        {
            gearTMP.text = "R   Gear";
        }
        else if (gear > 10 && gear <= 13)
        {
            gearTMP.text = gear.ToString() + "th Gear";
        }
        else if (gear % 10 == 1)
        {
            gearTMP.text = gear.ToString() + "st Gear";
        }
        else if (gear % 10 == 2)
        {
            gearTMP.text = gear.ToString() + "nd Gear";
        }
        else if (gear % 10 == 3)
        {
            gearTMP.text = gear.ToString() + "rd Gear";
        }
        else
        {
            gearTMP.text = gear.ToString() + "th Gear";
        }
    }
}
