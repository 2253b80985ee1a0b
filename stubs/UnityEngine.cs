// A stand-in for the Unity engine, which can't be had here: only the members that src/ calls,
// plus the engine's part that a host needs to run them (Host: the frame loop, input and time).
// It has no physics, rendering or audio: it keeps the values that the scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string name;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            all.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            // A RectTransform takes the Transform's place, as in Unity.
            if (component is Transform newTransform)
            {
                components.Remove(transform);
                transform = newTransform;
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>() where T : class =>
            GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

        public static GameObject FindWithTag(string tag) => all.FirstOrDefault(g => g.activeSelf && g.tag == tag);

        // Calls the method of that name on each of this object's MonoBehaviours, private or not.
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
                Host.Call(behaviour, methodName, value);
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        // The parents' positions added up; their rotation and scale are left out.
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Camera : Behaviour
    {
        public bool allowMSAA = true;
    }

    public class AudioListener : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    // Only a length: there is no sound.
    public class AudioClip
    {
        public float length;
    }

    // Plays from Play until Stop, or until its clip's length has passed unless it loops.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1;
        private bool played;
        private float endTime;

        public bool isPlaying => played && (loop || Time.time < endTime);

        public void Play()
        {
            played = clip != null;
            endTime = Time.time + (clip?.length ?? 0);
        }

        public void Stop() => played = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Rigidbody : Component
    {
        public Vector3 centerOfMass;
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;
    }

    public class Collider : Component { }

    // rotationSpeed is in degrees per second, so rpm is rotationSpeed * 60 / 360.
    public class WheelCollider : Collider
    {
        public float mass = 20;
        public float radius = 0.5f;
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        public float rotationSpeed;
        public float rpm => rotationSpeed / 6;
    }

    public record struct Vector2(float x, float y);

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    // Keeps the Euler angles themselves.
    public struct Quaternion
    {
        public Vector3 eulerAngles;
    }

    public record struct Keyframe(float time, float value);

    // Linear between its keys; before the first key and after the last the end values hold.
    public class AnimationCurve
    {
        private readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys.OrderBy(k => k.time).ToArray();

        public float Evaluate(float time)
        {
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            }
            return keys[keys.Length - 1].value;
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public enum KeyCode { E, Q, Tab, LeftShift, Space, LeftControl, F, C, R, M, JoystickButton0, JoystickButton1, JoystickButton3, JoystickButton4, JoystickButton5 }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
    }

    public static class Physics
    {
        // There is no physics engine to hand the transforms to.
        public static void SyncTransforms() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    // The engine's part that a host drives: a new scene, and frames.
    public static class Host
    {
        public static void NewScene() => GameObject.all.Clear();

        // One frame with these keys held and these axis values: Start once before a behaviour's
        // first frame, then FixedUpdate, Update and LateUpdate, over every active object's
        // enabled MonoBehaviours.
        public static void Frame(IEnumerable<KeyCode> keysHeld = null, IDictionary<string, float> axisValues = null)
        {
            Input.heldBefore = Input.held;
            Input.held = new HashSet<KeyCode>(keysHeld ?? new KeyCode[0]);
            Input.axes = new Dictionary<string, float>(axisValues ?? new Dictionary<string, float>());
            Time.time += Time.deltaTime;

            List<MonoBehaviour> behaviours = GameObject.all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => Runs(b) && !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (string method in new[] { "FixedUpdate", "Update", "LateUpdate" })
            {
                foreach (MonoBehaviour behaviour in behaviours.Where(b => Runs(b) && b.started))
                    Call(behaviour, method);
            }
        }

        static bool Runs(MonoBehaviour behaviour) => behaviour.enabled && behaviour.gameObject.activeSelf;

        internal static void Call(MonoBehaviour behaviour, string method, params object[] args) =>
            behaviour.GetType()
                .GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
}
