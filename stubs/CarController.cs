// Replacement for the car controller asset's RCCCarControllerV2 and RCCCarCamera: the members the
// scripts use. Driving itself is the host's: it sets the car's Rigidbody velocity.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
    public bool canControl;
    public bool mobileController;
    public bool engineRunning;

    // km/h, from the Rigidbody's velocity, kept current every frame.
    public float speed;

    private Rigidbody rigid;

    void Awake()
    {
        rigid = GetComponent<Rigidbody>();
    }

    void Update()
    {
        speed = rigid.velocity.magnitude * 3.6f;
    }

    public void KillOrStartEngine()
    {
        engineRunning = !engineRunning;
    }
}

public class RCCCarCamera : MonoBehaviour
{
    public Transform playerCar;
}
