/*
 * Keeps a respawn pose (position, rotation, velocity, angular velocity) for a Rigidbody object and
 * restores it when the object falls below depth, or when R or joystick button 3 is pressed with
 * resetOnR on. Start may record the spawn pose, and the Set variants overwrite it only while
 * checkpoints is true. Each LateUpdate first tries to copy wrap-around field settings from the
 * object tagged EnviromentSetter. It then checks for a reset and, with edgeConnection on, wraps
 * the position across the field edges.
 */
using UnityEngine;

public class ResetPosition : MonoBehaviour
{
    /// <summary>
    /// When true, Start stores the spawn pose; otherwise the serialized pose fields are the first
    /// reset target.
    /// </summary>
    public bool originalPosition = true;
    public bool resetOnR = false;
    public bool checkpoints = true;
    public bool resetSpeed = true;
    /// <summary>
    /// World Y height below which the object is sent back to the stored pose.
    /// </summary>
    public float depth = -10f;

    public bool edgeConnection = false;
    public bool enviromentSet = false;
    public Vector3 fieldSize = default;
    public Vector3 fieldOrigin = default;
    public Vector3 position = default;
    public Vector3 velocity = default;
    public Quaternion rotation = default;
    public Vector3 angularVelocity = default;
    private bool resetRecently;


    void Start()
    {
        if (originalPosition)
        {
            position = transform.position;
            rotation = transform.rotation;
            // Needs a Rigidbody on the same GameObject.
            velocity = GetComponent<Rigidbody>().linearVelocity;
            angularVelocity = GetComponent<Rigidbody>().angularVelocity;
        }
    }

    private void LateUpdate()
    {
        // If the tagged object exists without an EnviromentSetter, the flag stays false, so the
        // search and warning repeat every frame.
        if(!enviromentSet)
        {
            GameObject Enviroment = GameObject.FindWithTag("EnviromentSetter");
            if (Enviroment != null)
            {
                EnviromentSetter EnvScript = Enviroment.GetComponent<EnviromentSetter>();
                if (EnvScript != null)
                {
                    enviromentSet = true;
                    edgeConnection = EnvScript.edgeConnection;
                    fieldSize = EnvScript.fieldSize;
                    fieldOrigin = EnvScript.fieldOrigin;
                }
                else
                {
                    Debug.LogWarning("EnvSetter not found?");
                }
            }
            else
            {
                Debug.Log("EnvSetter not found in the scene, using default");
                // With no tagged object, the serialized edge and field values stay in use.
                enviromentSet = true;
            }
        }

        // resetRecently limits R and joystick button 3 to one reset per press. Falling below depth
        // resets every frame until the car is back above it.
        if (transform.position.y < depth ||
            (resetOnR && Input.GetKey(KeyCode.R) && !resetRecently) ||
            (resetOnR && Input.GetKey(KeyCode.JoystickButton3) && !resetRecently))
        {
            Reset();
            resetRecently = true;
        }

        // Cleared only once both buttons are up, so holding either one keeps blocking further
        // resets.
        if (!Input.GetKey(KeyCode.R) && !Input.GetKey(KeyCode.JoystickButton3))
        {
            resetRecently = false;
        }

        // For example, with fieldOrigin.x 0 and fieldSize.x 100, a car at x 51 moves to x -49; z
        // works the same way, with at most one shift per axis per frame.
        if (edgeConnection) 
        { 
            // This local hides the stored respawn position field, so only the transform changes
            // here.
            Vector3 position = transform.position;
            if (position.x - fieldOrigin.x > 0.5f * fieldSize.x)
            {
            position.x -= fieldSize.x;
            }
            if (position.x - fieldOrigin.x < -0.5f * fieldSize.x)
            {
            position.x += fieldSize.x;
            }

            if (position.z - fieldOrigin.z > 0.5f * fieldSize.z)
            {
            position.z -= fieldSize.z;
            }
            if (position.z - fieldOrigin.z < -0.5f * fieldSize.z)
            {
            position.z += fieldSize.z;
            }
            transform.position = position;
            // Pushes the moved transform to the physics engine before the next simulation step.
            Physics.SyncTransforms();
        }
    }

    public void Reset()
    {
        transform.position = position;
        transform.rotation = rotation;
        if (resetSpeed)
        {
            // Skipped when resetSpeed is false, so the body keeps its current motion after the
            // teleport.
            GetComponent<Rigidbody>().linearVelocity = velocity;
            GetComponent<Rigidbody>().angularVelocity = angularVelocity;
        }
        Physics.SyncTransforms();
    }

    /// <summary>
    /// The no-argument Set stores a level, yaw-only pose, as SetUnrotated does.
    /// </summary>
    public void Set()
    {
        SetUnrotated();
    }

    public void _Set()
    {
        if (checkpoints)
        {
            position = transform.position;
            rotation = transform.rotation;
            // Default is zero, so a later reset with resetSpeed leaves the car at rest.
            velocity = default;
            angularVelocity = default;
        }
    }

    public void Set(Vector3 newPosition, Quaternion newRotation)
    {
        if (checkpoints)
        {
            position = newPosition;
            rotation = newRotation;
            velocity = default;
            angularVelocity = default;
        }
    }

    public void Set(Vector3 newPosition)
    {
        if (checkpoints)
        {
            position = newPosition;
            rotation = transform.rotation;
            velocity = default;
            angularVelocity = default;
        }
    }

    public void SetUnrotated()
    {
        if (checkpoints)
        {
            position = transform.position;
            // Keeps only yaw: a car pitched 10°, rolled 5° and heading 90° will respawn upright,
            // heading 90°.
            Vector3 rotationEuler = new Vector3(0, transform.rotation.eulerAngles.y, 0);
            rotation = default;
            rotation.eulerAngles = rotationEuler;
            velocity = default;
            angularVelocity = default;
        }
    }

    public void SetCareful(Vector3 newPosition)
    {
        if (checkpoints)
        {
            // Keeps the current height and live velocities, so a reset continues the motion
            // instead of stopping it.
            newPosition.y = transform.position.y;
            position = newPosition;
            rotation = transform.rotation;
            velocity = GetComponent<Rigidbody>().linearVelocity;
            angularVelocity = GetComponent<Rigidbody>().angularVelocity;
        }
    }

    public void SetCareful()
    {
        if (checkpoints)
        {
            position = transform.position;
            rotation = transform.rotation;
            velocity = GetComponent<Rigidbody>().linearVelocity;
            angularVelocity = GetComponent<Rigidbody>().angularVelocity;
        }
    }
}
