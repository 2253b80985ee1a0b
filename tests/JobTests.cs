/*
 * Drives the example's three cars through scripted runs of frames, each run given held keys, axis
 * input, an rpm value and a checkpoint flag, and checks what they show: HUD texts, wheel torques
 * and angles, sounds, positions and camera state. Wheels 0 and 1 are the steered pair and 2 and 3
 * the driven pair. HUD entries run speed, gear, RPM, mode, diff lock.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the example's scene, new for each test, through the stand-in's frames and input.
public class JobTests
{
    /// <summary>
    /// A field initializer, so xUnit's new test-class instance per test gives each test its own
    /// scene.
    /// </summary>
    readonly Scene scene = new Scene();
    static readonly Dictionary<string, float> Forward = new Dictionary<string, float> { ["Vertical"] = 1 };

    /// <summary>
    /// Builds a one-axis input map, such as Horizontal at -1 for a full left turn.
    /// </summary>
    static Dictionary<string, float> Axis(string name, float value) => new Dictionary<string, float> { [name] = value };

    /// <summary>
    /// Reads the gear text of every car in scene order, so automatic-mode checks cover all three at
    /// once.
    /// </summary>
    static string[] Gears(Scene scene) => scene.cars.Select(car => car.hud[1].text).ToArray();

    [Fact]
    public void Car1DrivesBrakesShiftsAndSteers()
    {
        Car car = scene.cars[0];
        Engine_Simulation engine = car.body.GetComponent<Engine_Simulation>();
        // The HUD's 3570 RPM is 300 × 11.9, the same factor the rev-limit test uses.
        scene.Run(2, axes: Forward, rpm: 300);
        Assert.Equal(new[] { "39KM/h", "1st Gear", "3570 RPM", "Manual", "Open" }, car.hud.Select(text => text.text));
        // Curve torque at the current RPM times the gear ratio, halved because the two driven
        // wheels share it equally.
        float torque = engine.powerCurve.Evaluate(engine.RPM) * engine.gearbox.GetRatio() / 2;
        Assert.Equal(torque, car.wheels[2].motorTorque, 1);
        Assert.Equal(torque, car.wheels[3].motorTorque, 1);

        // Space with reverse axis brakes: the rear wheels get 3000, twice the front 1500, and no
        // drive torque remains.
        scene.Run(1, new[] { KeyCode.Space }, Axis("Vertical", -1), 300);
        Assert.Equal(new[] { 1500f, 1500f, 3000f, 3000f }, car.wheels.Select(wheel => wheel.brakeTorque));
        Assert.Equal(0, car.wheels[2].motorTorque);

        // The gear text is read one key-free run after the shift key, in both directions.
        scene.Run(1, new[] { KeyCode.E });
        scene.Run(1);
        Assert.Equal("2nd Gear", car.hud[1].text);
        scene.Run(1, new[] { KeyCode.Q });
        scene.Run(1);
        Assert.Equal("1st Gear", car.hud[1].text);
        scene.Run(1, new[] { KeyCode.Tab });
        Assert.Equal("Automatic", car.hud[3].text);

        // At rpm 0 full lock is 30 degrees; at rpm 600 it drops by 20 × 0.79 = 15.8, leaving 14.2.
        scene.Run(20, axes: Axis("Horizontal", 1), rpm: 0);
        Assert.Equal(30, car.wheels[0].steerAngle, 2);
        scene.Run(20, axes: Axis("Horizontal", 1), rpm: 600);
        Assert.Equal(30 - 20 * 0.79f, car.wheels[0].steerAngle, 2);
    }

    [Fact]
    public void Car2ShowsFlywheelRPMAndSteersTheInnerWheelMore()
    {
        Car car = scene.cars[1];
        scene.Run(2, rpm: 300);
        // The HUD shows the flywheel RPM truncated to an int, here 3570.
        Assert.Equal((int)car.body.GetComponent<EngineSimulation2>().flywheelRPM + " RPM", car.hud[2].text);
        Assert.Equal("3570 RPM", car.hud[2].text);

        // Turning right, wheel 1 steers further than wheel 0, and turning left wheel 0 steers
        // further the other way.
        scene.Run(3, axes: Axis("Horizontal", 1));
        Assert.True(car.wheels[1].steerAngle > car.wheels[0].steerAngle && car.wheels[0].steerAngle > 0);
        scene.Run(5, axes: Axis("Horizontal", -1));
        Assert.True(car.wheels[0].steerAngle < car.wheels[1].steerAngle && car.wheels[1].steerAngle < 0);
        // Five runs without steering input bring both front wheels back to exactly zero.
        scene.Run(5);
        Assert.Equal(new[] { 0f, 0f }, car.wheels.Take(2).Select(wheel => wheel.steerAngle));
    }

    [Fact]
    public void Car3ClutchAndNeutralDisengageTheEngineUntilAShift()
    {
        Car car = scene.cars[2];
        // F drops car 3 into Neutral at 800 RPM with no drive; two more runs without F put it back
        // in 1st.
        scene.Run(3, new[] { KeyCode.F }, Forward, 300);
        Assert.Equal(new[] { "Neutral", "800 RPM" }, new[] { car.hud[1].text, car.hud[2].text });
        Assert.Equal(0, car.wheels[2].motorTorque);
        scene.Run(2, axes: Forward, rpm: 300);
        Assert.Equal("1st Gear", car.hud[1].text);
        Assert.True(car.wheels[2].motorTorque > 0);

        // C leaves it in Neutral over later runs until E shifts it into 2nd.
        scene.Run(1, new[] { KeyCode.C }, Forward, 300);
        scene.Run(2, axes: Forward, rpm: 300);
        Assert.Equal("Neutral", car.hud[1].text);
        Assert.Equal(0, car.wheels[2].motorTorque);
        scene.Run(1, new[] { KeyCode.E }, Forward, 300);
        scene.Run(2, axes: Forward, rpm: 300);
        Assert.Equal("2nd Gear", car.hud[1].text);
        Assert.True(car.wheels[2].motorTorque > 0);
    }

    [Fact]
    public void AutomaticShiftsUpAfterTheThresholdDownOnFallingSpeedAndIntoReverse()
    {
        // Tab switches to automatic; 1st holds through ten runs at rpm 300 and 600 and shifts up
        // only after ten more at 600.
        scene.Run(1, new[] { KeyCode.Tab });
        scene.Run(5, rpm: 300);
        scene.Run(5, rpm: 600);
        Assert.Equal(new[] { "1st Gear", "1st Gear", "1st Gear" }, Gears(scene));
        scene.Run(10, rpm: 600);
        Assert.Equal(new[] { "2nd Gear", "2nd Gear", "2nd Gear" }, Gears(scene));
        // 1st gives less than 10% more power than 2nd here: it stays.
        scene.Run(20, rpm: 468);
        Assert.Equal(new[] { "2nd Gear", "2nd Gear", "2nd Gear" }, Gears(scene));
        // At rpm 100 the speed has fallen far enough for all cars to drop back to 1st.
        scene.Run(20, rpm: 100);
        Assert.Equal(new[] { "1st Gear", "1st Gear", "1st Gear" }, Gears(scene));

        // In automatic, E at low speed selects reverse and Q returns to 1st, each read a run
        // later.
        scene.Run(1, new[] { KeyCode.E }, rpm: 100);
        scene.Run(1, rpm: 100);
        Assert.Equal(new[] { "R   Gear", "R   Gear", "R   Gear" }, Gears(scene));
        scene.Run(1, new[] { KeyCode.Q }, rpm: 100);
        scene.Run(1, rpm: 100);
        Assert.Equal(new[] { "1st Gear", "1st Gear", "1st Gear" }, Gears(scene));
    }

    [Fact]
    public void EngineLimitsRevsStopsWhenOffAndPlaysItsSound()
    {
        Engine_Simulation engine = scene.cars[0].body.GetComponent<Engine_Simulation>();
        scene.Run(1, axes: Forward, rpm: 300);
        Assert.True(engine.engineSound.isPlaying);
        // Sound pitch is engine RPM over its base RPM.
        Assert.Equal(engine.RPM / engine.baseRPM, engine.engineSound.pitch);

        scene.Run(1, axes: Forward, rpm: 700);
        // rpm 700 gives 700 × 11.9 − 500 = 7830 for both engine types, and at that point no car
        // gets drive torque.
        Assert.Equal(700 * 11.9f - 500, engine.RPM, 0);
        Assert.Equal(700 * 11.9f - 500, scene.cars[1].body.GetComponent<EngineSimulation2>().flywheelRPM, 0);
        Assert.All(scene.cars, car => Assert.Equal(0, car.wheels[2].motorTorque));

        scene.Run(1, axes: Forward, rpm: 300);
        // All three engine types are switched off before the two runs, so every HUD reads 0 RPM
        // and exhausts stop.
        engine.engineOn = false;
        scene.cars[1].body.GetComponent<EngineSimulation2>().engineOn = false;
        scene.cars[2].body.GetComponent<EngineSimulation3>().engineOn = false;
        scene.Run(2, axes: Forward, rpm: 300);
        foreach (Car car in scene.cars)
        {
            Assert.Equal("0 RPM", car.hud[2].text);
            Assert.Equal(0, car.wheels[2].motorTorque);
            Assert.False(car.normalExhaust.isPlaying);
        }
        Assert.False(engine.engineSound.isPlaying);
    }

    [Fact]
    public void DiffLockGivesTheDriveWheelsTheirMeanSpeedEachWithItsSign()
    {
        // Left Control locks the diff. With driven wheels at −600 and 0, the mean magnitude 300
        // comes back as −300 and +300.
        scene.Run(2, new[] { KeyCode.LeftControl });
        foreach (Car car in scene.cars)
        {
            Assert.Equal("Locked", car.hud[4].text);
            car.wheels[2].rotationSpeed = -600;
            car.wheels[3].rotationSpeed = 0;
        }
        // Car 1's flywheel coupling would share the wheels' speeds too: the engine's part alone.
        scene.cars[0].flywheel.GetComponent<Flywheel>().enabled = false;
        scene.Run(1);
        Assert.All(scene.cars, car => Assert.Equal(new[] { -300f, 300f }, car.wheels.Skip(2).Select(wheel => (float)System.Math.Round(wheel.rotationSpeed, 2))));
    }

    [Fact]
    public void NitroBoostsDrainsPlaysItsSoundsAndRunsOut()
    {
        Car car = scene.cars[0];
        Engine_Simulation engine = car.body.GetComponent<Engine_Simulation>();
        KeyCode[] nitro = { KeyCode.LeftShift };
        scene.Run(1, axes: Forward, rpm: 300);
        float torque = car.wheels[2].motorTorque;

        scene.Run(2, nitro, Forward, 300);
        // Two runs of Left Shift multiply drive torque by nitroStrength on every car and shrink
        // the sprint bar below full scale.
        Assert.All(scene.cars, each => Assert.Equal(torque * engine.nitroStrength, each.wheels[2].motorTorque, 1));
        Assert.True(car.sprintBar.transform.localScale.x < 1);
        Assert.True(car.nitroExhaust.isPlaying && car.normalExhaust.isPlaying);
        // The three nitro sounds play in turn: the first on the press, the second while held, the
        // third on release.
        Assert.Equal(new[] { true, false, false }, car.nitroSound.Select(sound => sound.isPlaying));
        scene.Run(30, nitro, Forward, 300);
        Assert.Equal(new[] { false, true, false }, car.nitroSound.Select(sound => sound.isPlaying));
        scene.Run(1, axes: Forward, rpm: 300);
        Assert.Equal(new[] { false, false, true }, car.nitroSound.Select(sound => sound.isPlaying));
        Assert.False(car.nitroExhaust.isPlaying);
        Assert.Equal(torque, car.wheels[2].motorTorque, 1);

        // The gamepad's nitro button doesn't pull the handbrake.
        scene.Run(1, new[] { KeyCode.JoystickButton1 }, Forward, 300);
        Assert.All(scene.cars, each => Assert.Equal(new[] { 0f, 0f }, each.wheels.Skip(2).Select(wheel => wheel.brakeTorque)));
        Assert.True(engine.nitroEnabled);

        // Holding nitro for 600 runs empties the bar to zero, disables nitro, silences its sounds
        // and restores normal torque.
        scene.Run(600, nitro, Forward, 300);
        Assert.False(engine.nitroEnabled);
        Assert.Equal(0, car.sprintBar.transform.localScale.x);
        Assert.Equal(new[] { false, false, false }, car.nitroSound.Select(sound => sound.isPlaying));
        Assert.Equal(torque, car.wheels[2].motorTorque, 1);
    }

    [Fact]
    public void FlywheelSharesItsSpeedWithTheWheelsAndTurnsResting()
    {
        Car car = scene.cars[0];
        Flywheel flywheel = car.flywheel.GetComponent<Flywheel>();
        // Momentum is shared: 600 × flywheel inertia equals the shared speed × both inertias
        // summed. With equal inertias the shared speed would be 300.
        car.flywheel.rotationSpeed = 600;
        scene.Run(1);
        float shared = car.flywheel.rotationSpeed;
        Assert.Equal(600 * flywheel.flywheelInertia, shared * (flywheel.flywheelInertia + flywheel.wheelInertia), 1);
        Assert.All(car.wheels.Skip(2), wheel => Assert.Equal(shared, wheel.rotationSpeed, 3));
        Assert.True(shared > 0);
    }

    [Fact]
    public void CarResetsBelowDepthAndOnRWrapsAtTheEdgeAndSavesCheckpoints()
    {
        Transform car = scene.cars[0].body.transform;
        Vector3 spawn = car.position;
        // A position at depth −20 returns the car to spawn.
        car.position = new Vector3(5, -20, 5);
        scene.Run(1);
        Assert.Equal(spawn, car.position);

        car.position = new Vector3(5, 1, 5);
        // R resets once. R held into the next run is no new press, so the position stays.
        scene.Run(1, new[] { KeyCode.R });
        Assert.Equal(spawn, car.position);
        car.position = new Vector3(5, 1, 5);
        scene.Run(1, new[] { KeyCode.R });
        Assert.Equal(new Vector3(5, 1, 5), car.position);

        // Past the edge, x and z each move by 200: 150 becomes −50 and −120 becomes 80.
        car.position = new Vector3(150, 1, -120);
        scene.Run(1);
        Assert.Equal(new Vector3(-50, 1, 80), car.position);

        car.position = new Vector3(3, 1, 40);
        car.rotation = new Quaternion { eulerAngles = new Vector3(10, 90, 5) };
        // The checkpoint saves position and yaw only: Euler (10, 90, 5) is restored as (0, 90, 0).
        scene.Run(1, inCheckpoint: true);
        car.position = new Vector3(20, 1, 20);
        scene.Run(1, new[] { KeyCode.R });
        Assert.Equal(new Vector3(3, 1, 40), car.position);
        Assert.Equal(new Vector3(0, 90, 0), car.rotation.eulerAngles);
    }

    [Fact]
    public void TabSwitchesToTheNextCarAlone()
    {
        // Cars 0 and 1 are checked in turn: controller, camera and listener are on for the
        // selected car and off for the others, and Tab then moves on.
        for (int selected = 0; selected < 2; selected++)
        {
            Assert.Equal(selected, scene.switchCars.CarSelected);
            foreach (Car car in scene.cars)
            {
                bool on = car == scene.cars[selected];
                Assert.Equal(new[] { on, on, on }, new[] { car.body.GetComponent<PrometeoCarController>().Enabled,
                    car.camera.GetComponent<Camera>().enabled, car.camera.GetComponent<AudioListener>().enabled });
            }
            scene.Run(1, new[] { KeyCode.Tab });
        }
    }

    [Fact]
    public void MFlipsMSAAOncePerPress()
    {
        Camera camera = scene.cars[0].camera.GetComponent<Camera>();
        // M held over two runs flips MSAA once; after a release run, a new press flips it back.
        scene.Run(2, new[] { KeyCode.M });
        Assert.False(camera.allowMSAA);
        scene.Run(1);
        scene.Run(1, new[] { KeyCode.M });
        Assert.True(camera.allowMSAA);
    }

    [Fact]
    public void CentreOfMassComesFromItsObject()
    {
        GameObject body = scene.cars[0].body;
        // The rigidbody's centre of mass equals the local position of the child carrying
        // Special_Physics.
        Assert.Equal(body.transform.GetComponentInChildren<Special_Physics>().transform.localPosition, body.GetComponent<Rigidbody>().centerOfMass);
    }
}
