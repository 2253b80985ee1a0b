// The start: does the host's part of the Unity engine. It builds the scene, then reads standard
// input, a line a frame, or N frames where the line starts with a number N, and after each line
// prints every car's state and the car selected.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Building the scene already runs one frame, so every Start has run before the first input line is
// read.
Scene scene = new Scene();
// Only these names, plus rpm, x, y and z, are accepted on the left of a name=value word; any other
// name makes the word unknown.
string[] axisNames = { "Vertical", "Horizontal", "Throttle", "Break" };
string line;
while ((line = Console.ReadLine()) != null)
{
    List<string> words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
    int frames = 1;
    // A leading integer is the frame count and is removed, so "10 Space Throttle=1" runs ten
    // frames holding Space with throttle at 1; a count of zero or less runs no frame, but
    // positions are still applied and states still printed.
    if (words.Count > 0 && int.TryParse(words[0], out int count))
    {
        frames = count;
        words.RemoveAt(0);
    }

    List<KeyCode> keys = new List<KeyCode>();
    // Rebuilt for each line, so keys and axis values last only for this line's frames; an axis not
    // named reads as 0.
    Dictionary<string, float> axes = new Dictionary<string, float>(), position = new Dictionary<string, float>();
    float? rpm = null;
    bool inCheckpoint = false;
    string unknown = null;
    foreach (string word in words)
    {
        string[] pair = word.Split('=');
        float value = 0;
        // A setting needs exactly one '=' and an invariant-culture number, so "rpm=1,5" or "x=1=2"
        // is not one and the line is dropped.
        bool isSetting = pair.Length == 2 && float.TryParse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        // Key names must match exactly, case included, and are tested before any setting.
        if (Enum.GetNames<KeyCode>().Contains(word))
            keys.Add(Enum.Parse<KeyCode>(word));
        else if (word == "checkpoint")
            inCheckpoint = true;
        else if (isSetting && axisNames.Contains(pair[0]))
            axes[pair[0]] = value;
        else if (isSetting && pair[0] == "rpm")
            rpm = value;
        else if (isSetting && pair[0] is "x" or "y" or "z")
            position[pair[0]] = value;
        else
        {
            // The first word that fits no form drops the whole line: nothing is applied, no frame
            // runs and nothing is printed.
            unknown = word;
            break;
        }
    }
    if (unknown != null)
    {
        Console.Error.WriteLine($"unknown word '{unknown}': line skipped");
        continue;
    }

    // Each coordinate given moves every car to it before the frames run, and the others stay; x=5
    // puts all three cars at x 5.
    foreach (Car car in scene.cars)
    {
        Vector3 p = car.body.transform.position;
        car.body.transform.position = new Vector3(position.GetValueOrDefault("x", p.x), position.GetValueOrDefault("y", p.y), position.GetValueOrDefault("z", p.z));
    }
    scene.Run(frames, keys, axes, rpm, inCheckpoint);
    foreach (Car car in scene.cars)
        Console.WriteLine(Describe(car));
    // CarSelected indexes scene.cars, which Scene builds in the same order as the switcher's Cars.
    Console.WriteLine("selected: " + scene.cars[scene.switchCars.CarSelected].body.name);
}

static string Describe(Car car)
{
    // At most two decimals and no trailing zeros: 2.50 prints as "2.5", 1500 as "1500".
    static string N(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);
    static string On(bool on) => on ? "on" : "off";
    // The playing sources, joined in order, e.g. "start+sustain"; an empty result is printed as
    // "off".
    string nitroSound = string.Join("+", new[] { "start", "sustain", "end" }.Where((_, i) => car.nitroSound[i].isPlaying));
    Vector3 p = car.body.transform.position;
    return $"{car.body.name}: {string.Join(" | ", car.hud.Select(text => text.text))}"
        + $" | torque {N(car.wheels[2].motorTorque)} {N(car.wheels[3].motorTorque)}"
        + $" | brakes {string.Join(" ", car.wheels.Select(wheel => N(wheel.brakeTorque)))}"
        + $" | steer {N(car.wheels[0].steerAngle)} {N(car.wheels[1].steerAngle)}"
        + $" | nitro bar {N(car.sprintBar.transform.localScale.x)}, sound {(nitroSound == "" ? "off" : nitroSound)}"
        + $" | exhaust {On(car.normalExhaust.isPlaying)}, nitro exhaust {On(car.nitroExhaust.isPlaying)}"
        + $" | camera {On(car.camera.GetComponent<Camera>().enabled)}, listener {On(car.camera.GetComponent<AudioListener>().enabled)}, MSAA {On(car.camera.GetComponent<Camera>().allowMSAA)}"
        + $" | position {N(p.x)} {N(p.y)} {N(p.z)}";
}
