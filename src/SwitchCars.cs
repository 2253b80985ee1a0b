/*
 * Cycles control between ToggleControl cars. Each Tab press advances CarSelected and wraps past
 * the last car, and only the selected entry gets EnableControl set.
 */
using JetBrains.Annotations;
using UnityEngine;


public class SwitchCars : MonoBehaviour
{
    public ToggleControl[] Cars;
    public int CarSelected = 0;
    bool held = false;
    void Start()
    {
        Update();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.Tab) && !held)
        {
            CarSelected++;
            // Stops a held Tab from advancing every frame.
            held = true;
        }
        else if (!Input.GetKey(KeyCode.Tab))
        {
            held = false;
        }
        // Negative values become 0 first, then modulo wraps, e.g. 3 of 3 cars becomes 0.
        CarSelected = CarSelected < 0 ? 0 : CarSelected;
        CarSelected %= Cars.Length;

        for (int i = 0; i < Cars.Length; i++)
        {
            if (CarSelected == i)
            {
                Cars[i].EnableControl = true;
            }
            else
            {
                Cars[i].EnableControl = false;
            }
        }
    }
}
