// A stand-in for the outside car-controller asset that ToggleControl switches on and off, which is
// not in this repo and which no registry serves: only the member that ToggleControl sets.
using UnityEngine;

public class PrometeoCarController : MonoBehaviour
{
    public bool Enabled;
}
