using UnityEngine;

public class Special_Physics : MonoBehaviour
{

    public Rigidbody carRigidbody;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        // localPosition matches Rigidbody space only when this object is a direct child of the car
        // body.
        carRigidbody.centerOfMass = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
