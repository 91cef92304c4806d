/*
 * Relays physics events on a car to registered callbacks and switches the car's RCCCarControllerV2
 * between idle and player-driven. Trigger contacts tagged Destination or water and collisions
 * above an impulse limit each fire their own callback list. Awake disables control, so a car stays
 * uncontrollable until Activate(true) hands it the camera. Velocity reads the controller's speed.
 */
using UnityEngine;

[RequireComponent(typeof(RCCCarControllerV2))]
public class Car : MonoBehaviour
{
    /// <summary>
    /// Multicast delegates: registering the same method twice makes it fire twice, and each
    /// Unregister removes one copy.
    /// </summary>
    private System.Action cbEnterDestination = null;
    private System.Action cbExitDestination = null;
    private System.Action cbCollision = null;
    private System.Action cbWaterCollision = null;

    private RCCCarControllerV2 rcc;

    [SerializeField] private float maxAllowerImpulce = 2000f; // [N·sec]

    public void RegisterEnterDestinationCallback(System.Action cb)
    {
        cbEnterDestination += cb;
    }

    public void UnregisterEnterDestinationCallback(System.Action cb)
    {
        cbEnterDestination -= cb;
    }

    public void RegisterExitDestinationCallback(System.Action cb)
    {
        cbExitDestination += cb;
    }

    public void UnregisterExitDestinationCallback(System.Action cb)
    {
        cbExitDestination -= cb;
    }

    public void RegisterCollisionCallback(System.Action cb)
    {
        cbCollision += cb;
    }

    public void UnregisterCollisionCallback(System.Action cb)
    {
        cbCollision -= cb;
    }

    public void RegisterWaterCollisionCallback(System.Action cb)
    {
        cbWaterCollision += cb;
    }

    public void UnregisterWaterCollisionCallback(System.Action cb)
    {
        cbWaterCollision -= cb;
    }

    void OnTriggerEnter(Collider col) {
        // The Destination and water checks are independent, so one collider carrying either tag
        // fires only its own list; a null list is skipped.
        if (col.CompareTag("Destination") && cbEnterDestination != null)
        {
            cbEnterDestination();
        }
        if (col.CompareTag("water") && cbWaterCollision != null)
        {
            cbWaterCollision();
        }
    }

    void OnTriggerExit(Collider col) {
        if (col.CompareTag("Destination") && cbExitDestination != null)
        {
            cbExitDestination();
        }
    }

    void OnCollisionEnter(Collision col)
    {
        // Squared magnitudes avoid a square root: with the default 2000, an impulse of 2500 gives
        // 6.25e6 against 4e6 and fires the callback.
        if (col.impulse.sqrMagnitude > this.maxAllowerImpulce * this.maxAllowerImpulce)
        {
            Debug.Log("Car collision! Impulce: " + (int)col.impulse.magnitude);
            if (this.cbCollision != null)
                this.cbCollision();
        }
    }

    void Awake()
    {
        this.rcc = GetComponent<RCCCarControllerV2>();
        this.rcc.canControl = false;
    }

    public void Activate(bool activate, RCCCarCamera cam)
    {
        if (activate)
        {
            // Places the camera 5 units behind the car along its forward axis, facing the same
            // way.
            cam.transform.position = this.transform.position - transform.forward * 5;
            cam.transform.rotation = transform.rotation;
            cam.playerCar = transform;
        }

        // Called on every Activate call, whether activating or deactivating.
        this.rcc.KillOrStartEngine();
        this.rcc.canControl = activate;
        this.rcc.mobileController = true;
    }

    public float Velocity
    {
        get
        {
            return this.rcc.speed;
        }
    }
}
