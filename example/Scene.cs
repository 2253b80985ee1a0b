// The scene, built in code as the Unity editor would load it from its scene file: three cars, one
// for each version of the scripts, the car switcher, the field settings and a checkpoint.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds handles to one built car's parts, so the host sets input and reads results without
/// searching its children.
/// </summary>
public class Car
{
    /// <summary>
    /// The root object that carries every script of the car; its name is what the host prints.
    /// </summary>
    public GameObject body;
    /// <summary>
    /// Handed to the checkpoint's OnTriggerStay when Run reports the car inside it.
    /// </summary>
    public Collider collider;
    public WheelCollider[] wheels; // front left, front right, rear left, rear right; the rear pair drives
    /// <summary>
    /// A collider apart from the road wheels, whose rpm the engines read; Run spins it together
    /// with them.
    /// </summary>
    public WheelCollider flywheel;
    public TMP_Text[] hud; // speed, gear, RPM, transmission, diff lock
    public Image sprintBar;
    public AudioSource[] nitroSound; // start, sustain, end
    public ParticleSystem normalExhaust;
    public ParticleSystem nitroExhaust;
    public GameObject camera;
}

public class Scene
{
    /// <summary>
    /// Index 0 to 2 holds cars 1 to 3, the same order as switchCars.Cars.
    /// </summary>
    public readonly Car[] cars;
    public readonly SwitchCars switchCars;
    public readonly GameObject checkpoint;

    public Scene()
    {
        // Clears the object list first, so objects of an earlier scene get no more frames.
        Host.NewScene();
        // The switcher comes first, so that the cars follow its choice in the same frame.
        switchCars = new GameObject("Car switcher").AddComponent<SwitchCars>();
        // Frames run behaviours in creation order, which puts the switcher before the cars; the
        // cars spawn 10 apart on x, at height 1.
        cars = new[] { BuildCar(1, new Vector3(-10, 1, 0)), BuildCar(2, new Vector3(0, 1, 0)), BuildCar(3, new Vector3(10, 1, 0)) };
        // Set only once the cars exist: the ToggleControl from each body, in the cars' order.
        switchCars.Cars = cars.Select(car => car.body.GetComponent<ToggleControl>()).ToArray();

        // ResetPosition finds this object by the exact tag, spelling included.
        GameObject enviroment = new GameObject("Enviroment") { tag = "EnviromentSetter" };
        EnviromentSetter setter = enviroment.AddComponent<EnviromentSetter>();
        setter.edgeConnection = true;
        setter.fieldSize = new Vector3(200, 0, 200);

        checkpoint = new GameObject("Checkpoint");
        checkpoint.transform.position = new Vector3(0, 0, 50);
        // No physics raises triggers; Run sends OnTriggerStay itself, and SendMessage reaches only
        // MonoBehaviours, so SetCheckpoint gets it.
        checkpoint.AddComponent<Collider>();
        checkpoint.AddComponent<SetCheckpoint>();

        // The first frame, as the scene opens: every Start runs and the spawn poses are saved.
        Host.Frame();
    }

    // Runs frames with these keys and axes held. In the physics engine's place, it turns every
    // wheel and flywheel collider at rpm at the start of each frame, and reports each car standing
    // in the checkpoint's trigger.
    public void Run(int frames, IEnumerable<KeyCode> keys = null, IDictionary<string, float> axes = null, float? rpm = null, bool inCheckpoint = false)
    {
        for (int i = 0; i < frames; i++)
        {
            foreach (Car car in cars)
            {
                if (rpm != null)
                {
                    // rotationSpeed is in degrees per second and rpm is a sixth of it, so rpm=1000
                    // writes 6000; the second and third engines then read 1000 times the absolute
                    // gear ratio, e.g. 3500 in a 3.5 gear. Written before each frame, it overrides
                    // what diff lock left.
                    foreach (WheelCollider wheel in car.wheels.Append(car.flywheel))
                        wheel.rotationSpeed = rpm.Value * 6;
                }
                if (inCheckpoint)
                    checkpoint.SendMessage("OnTriggerStay", car.collider);
            }
            // The same keys are held in every frame, so GetKeyDown is true only in the first of
            // them.
            Host.Frame(keys, axes);
        }
    }

    static Car BuildCar(int number, Vector3 spawn)
    {
        GameObject body = new GameObject("Car " + number);
        body.transform.position = spawn;
        Car car = new Car { body = body, collider = body.AddComponent<Collider>() };

        // Each version's own scripts. The controls come first, so that the engine, brakes and
        // steering act on this frame's input.
        dynamic controls, engine, gearbox, exhaust;
        // Any number other than 1 or 2 gets the third version.
        switch (number)
        {
            case 1:
                controls = body.AddComponent<PlayerControls>();
                engine = body.AddComponent<Engine_Simulation>();
                gearbox = body.AddComponent<Gearbox>();
                exhaust = body.AddComponent<Exhaust_control>();
                break;
            case 2:
                controls = body.AddComponent<PlayerControls2>();
                engine = body.AddComponent<EngineSimulation2>();
                gearbox = body.AddComponent<Gearbox2>();
                exhaust = body.AddComponent<ExhaustControl2>();
                break;
            default:
                controls = body.AddComponent<PlayerControls3>();
                engine = body.AddComponent<EngineSimulation3>();
                gearbox = body.AddComponent<Gearbox3>();
                exhaust = body.AddComponent<ExhaustControl3>();
                break;
        }
        Breaks breaks = body.AddComponent<Breaks>();
        Rigidbody rigidbody = body.AddComponent<Rigidbody>();
        body.AddComponent<ResetPosition>().resetOnR = true;

        // This order fixes the wheel indices that Car.wheels and Describe use.
        car.wheels = new[] { "Front left", "Front right", "Rear left", "Rear right" }.Select(name => Child(body, name).AddComponent<WheelCollider>()).ToArray();
        car.flywheel = Child(body, "Flywheel").AddComponent<WheelCollider>();
        WheelCollider[] steered = car.wheels[..2], driven = car.wheels[2..];
        foreach (WheelCollider wheel in car.wheels)
            wheel.radius = 0.35f;

        engine.engineOn = true;
        engine.driveWheels = driven;
        engine.Flywheel = car.flywheel;
        engine.gearbox = gearbox;
        // Linear between keys and flat past the last, so 3500 rpm gives 350 and 8000 gives 300.
        engine.powerCurve = new AnimationCurve(new Keyframe(0, 150), new Keyframe(2000, 300), new Keyframe(5000, 400), new Keyframe(7000, 300));
        // In the second and third versions, rpm below 800 is raised to it, and above 7000 throttle
        // is cut and 500 subtracted.
        engine.idleRPM = 800f;
        engine.maxRPM = 7000f;
        engine.dropRPM = 500f;
        engine.nitroStrength = 1.5f;
        // The last ratio is reverse.
        gearbox.gearRatios = new[] { 3.5f, 2.2f, 1.5f, 1.1f, 0.9f, -3.2f };
        gearbox.transmissionRatio = 3.4f;
        gearbox.upshiftAhead = 500f;
        gearbox.shiftingSpeed = 5f;
        gearbox.significanceThreshold = 0.1f;
        // A 0.3 s clip stays playing for 15 frames of 0.02 s after Play.
        gearbox.upshiftSound = Sound(body, 0.3f);
        gearbox.downshiftSound = Sound(body, 0.3f);

        breaks.wheels = car.wheels;
        // Breaks writes the handbrake last, so while held it replaces the foot brake on the rear
        // wheels.
        breaks.handbrakeWheels = driven;
        breaks.breakTorque = 1500f;
        breaks.handbrakeTorque = 3000f;

        controls.Engine = engine;
        controls.SteerableWheels = steered;
        controls.breaksController = breaks;
        if (number == 1)
        {
            engine.engineSound = Sound(body, 1, loop: true);
            engine.baseRPM = 1000f;
            car.flywheel.gameObject.AddComponent<Flywheel>().wheels = driven;
        }
        else
        {
            // With these sizes a 30° steer gives a radius of 2.5/tan 30° ≈ 4.33, then about 26.2°
            // on the left wheel and 34.9° on the right, the inner one.
            Ackermann ackermann = body.AddComponent<Ackermann>();
            ackermann.leftWheel = steered[0];
            ackermann.rightWheel = steered[1];
            ackermann.wheelBase = 2.5f;
            ackermann.trackWidth = 1.5f;
            controls.ackerman = ackermann;
            controls.ackermanSteering = true;
        }

        GameObject hud = Child(body, "HUD");
        // Same order as Car.hud, and Describe prints the texts in it.
        car.hud = new[] { "Speed", "Gear", "RPM", "Transmission", "Diff lock" }.Select(name => Child(hud, name).AddComponent<TMP_Text>()).ToArray();
        controls.speedTMP = car.hud[0];
        controls.gearTMP = car.hud[1];
        controls.rpmTMP = car.hud[2];
        controls.transmissionType = car.hud[3];
        controls.diffLockStatus = car.hud[4];
        GameObject bar = Child(hud, "Sprint bar");
        bar.AddComponent<CanvasGroup>();
        controls.sprintBarBG = ImageChild(bar, "Background");
        // The same Image is kept on the car, so Describe reads its x scale as the nitro bar.
        controls.sprintBar = car.sprintBar = ImageChild(bar, "Fill");

        GameObject nitro = Child(body, "Nitro sound");
        NitroSound nitroSound = nitro.AddComponent<NitroSound>();
        // Kept in start, sustain, end order to match Describe's labels; only sustain loops.
        car.nitroSound = new[] { nitroSound.start = Sound(nitro, 0.5f), nitroSound.sustain = Sound(nitro, 1, loop: true), nitroSound.end = Sound(nitro, 1) };
        controls.nitroSound = nitroSound;

        GameObject pipe = Child(body, "Exhaust");
        car.normalExhaust = pipe.AddComponent<ParticleSystem>();
        // Two systems on one object; each exhaust script gets a one-element array of each.
        car.nitroExhaust = pipe.AddComponent<ParticleSystem>();
        exhaust.engine = engine;
        exhaust.normalExhaust = new[] { car.normalExhaust };
        exhaust.nitroExhaust = new[] { car.nitroExhaust };

        GameObject centreOfMass = Child(body, "Centre of mass");
        centreOfMass.transform.localPosition = new Vector3(0, -0.4f, 0.2f);
        centreOfMass.AddComponent<Special_Physics>().carRigidbody = rigidbody;

        car.camera = Child(body, "Camera");
        car.camera.AddComponent<Camera>();
        car.camera.AddComponent<AudioListener>();
        car.camera.AddComponent<MSAAtoggle>();
        ToggleControl toggle = body.AddComponent<ToggleControl>();
        toggle.CarController = body.AddComponent<PrometeoCarController>();
        toggle.Camera = car.camera;
        return car;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // Setting the parent adds the body's position into the child's, so parts move with the
        // car.
        child.transform.parent = parent.transform;
        return child;
    }

    static Image ImageChild(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // The RectTransform replaces the plain Transform, so Image.rectTransform's cast holds and
        // the parent is set on the transform that stays.
        child.AddComponent<RectTransform>().parent = parent.transform;
        return child.AddComponent<Image>();
    }

    // A source whose clip lasts this long; no sound is heard.
    static AudioSource Sound(GameObject owner, float length, bool loop = false)
    {
        AudioSource source = owner.AddComponent<AudioSource>();
        // Play ends after this length; a 0.5 s start clip plays for 25 frames.
        source.clip = new AudioClip { length = length };
        source.loop = loop;
        return source;
    }
}
