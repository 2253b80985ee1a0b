/*
 * Flips allowMSAA on the Camera attached to this object each time M is pressed.
 */
using UnityEngine;

public class MSAAtoggle : MonoBehaviour
{
    Camera currentCamera;
    void Start()
    {
        currentCamera = transform.GetComponent<Camera>();
    }

   
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.M))
        {
            currentCamera.allowMSAA = !currentCamera.allowMSAA;
        }
    }
}
