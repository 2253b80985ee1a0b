/*
 * Applies EnableControl every frame to the car controller's Enabled flag and to the Camera and
 * AudioListener on the camera object. This way, a car that is not selected neither drives, renders
 * nor listens.
 */
using UnityEngine;

public class ToggleControl : MonoBehaviour
{
    public bool EnableControl;
    public PrometeoCarController CarController;
    public GameObject Camera;
    void Startup()
    {
        Update();
    }

    // Update is called once per frame
    void Update()
    {
        if (EnableControl) 
            Enable();
        else 
            Disable();
    }

    public void Enable()
    {
        CarController.Enabled = true;
        // The camera object must carry both components.
        Camera.GetComponent<Camera>().enabled = true;
        Camera.GetComponent<AudioListener>().enabled = true;
    }
    public void Disable()
    {
        CarController.Enabled = false;
        Camera.GetComponent<Camera>().enabled = false;
        Camera.GetComponent<AudioListener>().enabled = false;
    }
}
