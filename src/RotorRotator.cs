using UnityEngine;

public class RotorRotator : MonoBehaviour
{
    // Degrees per second of game time about the rotor's own z axis.
    public float rotationSpeed;

    void Update()
    {
        transform.Rotate(Vector3.forward * rotationSpeed * Time.deltaTime);
    }
}
