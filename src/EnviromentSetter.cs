using UnityEngine;

/// <summary>
/// The scene's field settings. ResetPosition reads them from the object tagged
/// "EnviromentSetter".
/// </summary>
public class EnviromentSetter : MonoBehaviour
{
    public bool edgeConnection; //Flag if the car wraps across the field edges
    public Vector3 fieldSize; //Size of the field, one wrap per axis
    public Vector3 fieldOrigin; //Centre of the field
}
