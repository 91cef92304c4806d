/*
 * Drives a player aircraft through take-off, flight and landing phases kept in a state machine,
 * moving the transform directly from a scalar speed and a smoothed rotation vector each frame.
 * Outside code calls Init, then Place, then switches phase with SetTakeOffReady, SetFlyReady and
 * SetLandReady while feeding enginePower and Yaw. It reports landing, crashes, damage, runway edge
 * and ring events through registered callbacks. Trigger contacts are sorted by tag and current
 * phase to choose the callback. The cargo gate is animated by coroutines, and take-off movement
 * waits until it is closed.
 */
using System;
using System.Collections;
using Gamelogic.Extensions;
using UnityEngine;

public class AirPlaneController : MonoBehaviour
{
    /// <summary>
    /// None is the idle phase set at start-up; it has no start or update action.
    /// </summary>
    private enum State
    {
        None,
        TakeOff,
        Fly,
        Landing
    }

    public float maxSpeed { get; protected set; }
    public float speed { get; protected set; }
    public float maxFuel { get; protected set; }
    public float fuel { get; protected set; }
    /// <summary>
    /// UpdateSpeed reads this in bands split at 0.25, 0.5 and 0.75.
    /// </summary>
    public float enginePower { get; set; }
    public bool cargoClosed { get; protected set; }

    public GameObject cargoPoint;
    public Transform cameraPivot;
    public Transform waypointHolder;

    [SerializeField] private GameObject cargoCollider;
    [SerializeField] private Transform cargoGate;
    [SerializeField] private RotorRotator[] rotors;

    /// <summary>
    /// Used as per-frame rotation amounts, scaled by speed in UpdateTransform, not as absolute
    /// angles; its y is eased toward yaw.
    /// </summary>
    private Vector3 rotation;
    private float yaw;
    private float takeoffSpeed;
    private float acceleration;
    /// <summary>
    /// Time until which unrecognised triggers during flight do not count as crashes; it is 0 until
    /// flight first starts.
    /// </summary>
    private float antiCrashTimer;

    private Rigidbody rb;
    private Animation anim;
    /// <summary>
    /// Multicast delegates, invoked only when at least one handler is registered.
    /// </summary>
    private Action cbLanded, cbCrashed, cbDamaged, cbReachedRunwayEdge, cbMissRing, cbPassRing;

    private StateMachine<State> state;

    #region callbacks
    /// <summary>
    /// Registering the same handler twice makes it run twice per event, because delegates combine.
    /// </summary>
    public void RegisterLandedCallback(Action cb)
    {
        cbLanded += cb;
    }

    public void UnregisterLandedCallback(Action cb)
    {
        cbLanded -= cb;
    }

    public void RegisterCrashedCallback(Action cb)
    {
        cbCrashed += cb;
    }

    public void UnregisterCrashedCallback(Action cb)
    {
        cbCrashed -= cb;
    }

    public void RegisterDamagedCallback(Action cb)
    {
        cbDamaged += cb;
    }

    public void UnregisterDamagedCallback(Action cb)
    {
        cbDamaged -= cb;
    }

    public void RegisterReachedRunwayEdgeCallback(Action cb)
    {
        cbReachedRunwayEdge += cb;
    }

    public void UnregisterReachedRunwayEdgeCallback(Action cb)
    {
        cbReachedRunwayEdge -= cb;
    }

    public void RegisterMissedRingCallback(Action cb)
    {
        cbMissRing += cb;
    }

    public void UnregisterMissedRingCallback(Action cb)
    {
        cbMissRing -= cb;
    }

    public void RegisterPassedRingCallback(Action cb)
    {
        cbPassRing += cb;
    }

    public void UnregisterPassedRingCallback(Action cb)
    {
        cbPassRing -= cb;
    }
    #endregion

    #region state machine
    /// <summary>
    /// Must run before Update, so Awake calls it first.
    /// </summary>
    private void InitStateMachine()
    {
        state = new StateMachine<State>();
        state.AddState(State.None);
        state.AddState(State.TakeOff, OnTakeOffStart, OnTakeOffUpdate);
        state.AddState(State.Fly, OnFlyStart, OnFlyUpdate);
        state.AddState(State.Landing, OnLandingStart, OnLandingUpdate);
        state.CurrentState = State.None;
    }

    void OnTakeOffStart()
    {
        fuel = maxFuel;
        speed = 0;
        foreach (var rotor in rotors)
        {
            // 50 is the idle rotor speed, the same as OnEngineSliderChanged with a value of 0.
            rotor.rotationSpeed = 50;
        }

        MakeKinematic(true);
    }

    void OnTakeOffUpdate()
    {
        // While the cargo gate is open, the plane does not move at all.
        if(!cargoClosed)
            return;

        rotation.x = 0;
        rotation.z = 0;
        // t is deltaTime*2, so at 60 fps each frame closes about 3.3% of the gap to yaw.
        rotation.y = Mathf.Lerp(rotation.y, yaw, Time.deltaTime * 2);

        UpdateSpeed();
        UpdateTransform();
    }

    void OnFlyStart()
    {
        if (speed < takeoffSpeed)
        {
            speed = takeoffSpeed;
        }

        MakeKinematic(false);

        // Three-second grace period after lift-off before stray triggers count as crashes.
        antiCrashTimer = Time.time + 3f;
    }

    void OnFlyUpdate()
    {
        // Skipped while the game is paused. Stick input maps to a target pitch and roll of at most
        // ±0.5; horizontal is negated so right input gives negative z.
        if (Time.timeScale > 0)
        {
            rotation.x = Mathf.Lerp(rotation.x, UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical") * 0.5f, 2 * Time.deltaTime);
            rotation.z = Mathf.Lerp(rotation.z, -UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Horizontal") * 0.5f, Time.deltaTime * 2);
            rotation.y = Mathf.Lerp(rotation.y, yaw, Time.deltaTime * 2);

            UpdateTransform();
            UpdateSpeed();
        }
    }

    void OnLandingStart()
    {
        MakeKinematic(true);
    }

    void OnLandingUpdate()
    {
        rotation.x = 0;
        rotation.z = 0;
        rotation.y = Mathf.Lerp(rotation.y, yaw, Time.deltaTime * 2);

        if (speed != 0)
        {
            // t is deltaTime/|speed/20|. For example, speed 40 with dt 0.02 gives t=0.01, so speed
            // becomes 39.6. Once speed falls below 20*dt (0.4 here), t passes 1 and speed snaps to
            // 0.
            speed = Mathf.Lerp(speed, 0f, Time.deltaTime / Mathf.Abs(speed / 20f));
        }

        UpdateTransform();
    }
    #endregion

    #region Unity Callbacks
    private void Awake()
    {
        InitStateMachine();

        rb = GetComponent<Rigidbody>();
        anim = GetComponent<Animation>();

        // Starts closed, so take-off can proceed before any cargo is loaded.
        cargoClosed = true;
    }

    void Update()
    {
        // The state machine runs the update action registered for the current phase.
        state.Update();
    }

    void UpdateSpeed()
    {
        // Above 0.25 power, pitch changes speed: nose down (negative forward.y) gains and nose up
        // loses up to 12.5 per second, with a floor of a quarter of maxSpeed.
        if (enginePower > 0.25f)
        {
            speed = speed - transform.forward.y * Time.deltaTime * 25 / 2f;

            if (speed < 0.25f * maxSpeed)
            {
                speed = 0.25f * maxSpeed;
            }
        }

        // Exactly 0.25 power skips the <0.25 band and lands in the <0.5 band. Each band
        // accelerates toward its fraction of maxSpeed. Only in Fly does it push upward while
        // vertical velocity is under the band's limit.
        if (enginePower <= 0f && speed != 0)
        {
            // Same easing as landing but with a divisor of 10. Speed snaps to 0 once it drops
            // below 10*dt.
            speed = Mathf.Lerp(speed, 0f, Time.deltaTime / Mathf.Abs(speed / 10f));
        }
        else if (enginePower < 0.25f)
        {
            if (speed < 0.25f * maxSpeed)
            {
                speed += Time.deltaTime * 10 / 2f;
            }
        }
        else if (enginePower < 0.5f)
        {
            if (speed < 0.5f * maxSpeed)
            {
                speed += Time.deltaTime * 12 / 2f;
            }

            if (rb.velocity.y < 2 && state.CurrentState == State.Fly)
            {
                rb.AddForce(Vector3.up * 8f * Time.deltaTime, ForceMode.Impulse);
            }
        }
        else if (enginePower < 0.75f)
        {
            if (speed < 0.75f * maxSpeed)
            {
                speed += Time.deltaTime * 18 * 0.5f;
            }

            if (rb.velocity.y < 5 && state.CurrentState == State.Fly)
            {
                rb.AddForce(Vector3.up * 10f * Time.deltaTime, ForceMode.Impulse);
            }
        }
        else
        {
            if (speed < maxSpeed)
            {
                speed += Time.deltaTime * 25 * 0.5f;
            }

            if (rb.velocity.y < 9 && state.CurrentState == State.Fly)
            {
                rb.AddForce(Vector3.up * 12f * Time.deltaTime, ForceMode.Impulse);
            }
        }

        // Drag is 0.625 per second above maxSpeed and 0.5 per second otherwise.
        if (speed > maxSpeed)
        {
            speed -= Time.deltaTime * 5 * 0.5f / 2f;
        }
        else if (speed > 0)
        {
            speed -= Time.deltaTime * 0.5f;
        }

        // Burns fuel at enginePower units per second.
        fuel -= Time.deltaTime * enginePower;
    }

    void UpdateTransform()
    {
        transform.position += transform.forward * Time.deltaTime * speed;
        // Applied per call, not per second. For example, rotation.x 0.5 at speed 60 turns 0.25
        // degrees each frame.
        transform.Rotate(rotation / 2f * speed / 60);
    }

    /// <summary>
    /// When kinematic, solid box colliders are off and mesh colliders on; in flight it is the
    /// reverse. Trigger boxes stay enabled, so tag triggers fire in every phase.
    /// </summary>
    void MakeKinematic(bool kinematic)
    {
        rb.isKinematic = kinematic;
        var cols = GetComponentsInChildren<BoxCollider>();
        foreach (var col in cols)
        {
            if(!col.isTrigger)
                col.enabled = !kinematic;
        }
        var meshCols = GetComponentsInChildren<MeshCollider>();
        foreach (var col in meshCols)
        {
            col.enabled = kinematic;
        }
    }
    #endregion Unity Callbacks

    #region cargo animations
    IEnumerator OpenCargoRoutine()
    {
        cargoClosed = false;
        // Starts at 359.9 so eulerAngles.x reads near 360. It then falls at 10 degrees per second
        // to 328, about 3.2 s, before snapping.
        cargoGate.localRotation = Quaternion.Euler(359.9f, 0, 0);

        while (cargoGate.localRotation.eulerAngles.x > 360 - 32)
        {
            cargoGate.localRotation = Quaternion.Euler(cargoGate.localRotation.eulerAngles.x - 10 * Time.deltaTime, 0, 0);
            yield return new WaitForEndOfFrame();
        }
        cargoGate.localRotation = Quaternion.Euler(360 - 32, 0, 0);
    }

    /// <summary>
    /// From 328 the angle rises past 359 and wraps to a small value at or below 10, which ends the
    /// loop; it then snaps to 0.
    /// </summary>
    IEnumerator CloseCargoRoutine()
    {
        // Set at the start, so take-off movement resumes before the gate finishes closing.
        cargoClosed = true;

        while (cargoGate.localRotation.eulerAngles.x > 10)
        {
            cargoGate.localRotation = Quaternion.Euler(cargoGate.localRotation.eulerAngles.x + 10 * Time.deltaTime, 0, 0);
            yield return new WaitForEndOfFrame();
        }
        cargoGate.localRotation = Quaternion.Euler(0, 0, 0);
    }
    #endregion cargo animations

    /// <summary>
    /// The else-if chain stops at the first match. In Fly, destination and ring tags are handled
    /// before the generic crash branch. Water crashes outside flight or during the grace period.
    /// The final branch treats any other trigger as a crash once Time.time passes antiCrashTimer.
    /// The Enemy check is separate, so it can fire a crash in addition to an earlier branch.
    /// </summary>
    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("CarCollider") && cargoClosed)
        {
            StartCoroutine(OpenCargoRoutine());
            // A car driving in opens the gate and turns off the cargo collider.
            cargoCollider.SetActive(false);
        }
        else if (col.CompareTag("RunwayEdge") && state.CurrentState == State.TakeOff)
        {
            if (cbReachedRunwayEdge != null)
                cbReachedRunwayEdge();
        }
        else if (col.CompareTag("RunwayEdge") && state.CurrentState == State.Landing)
        {

            if (cbCrashed != null)
                cbCrashed();
        }
        else if (col.CompareTag("Destination") && state.CurrentState == State.Fly)
        {
            if (cbLanded != null)
                cbLanded();
        }
        else if (col.CompareTag("Waypoint") && state.CurrentState == State.Fly)
        {
            if (cbMissRing != null)
                cbMissRing();
        }
        else if (col.CompareTag("WaypointBingo") && state.CurrentState == State.Fly)
        {
            if (cbPassRing != null)
                cbPassRing();
        }
        else if (state.CurrentState == State.Fly && antiCrashTimer < Time.time)
        {
            if (cbCrashed != null)
            {
                Debug.Log("Plane crash. Collider: " + col.name, col.gameObject);
                cbCrashed();
            }
        }
        else if (col.CompareTag("water"))
        {
            if (cbCrashed != null)
            {
                Debug.Log("Collider: Water", col.gameObject);
                cbCrashed();
            }
        }
        else if (antiCrashTimer < Time.time && !col.CompareTag("Destination"))
        {
            if (cbCrashed != null)
            {
                Debug.Log("Plane crashed. Collider: " + col.name, col.gameObject);
                cbCrashed();
            }
        }

        if (col.CompareTag("Enemy"))
        {
            Debug.Log("Collider: Bounds", col.gameObject);
            if (cbCrashed != null)
                cbCrashed();
        }
    }

    /// <summary>
    /// Every solid collision reports damage, whatever the phase.
    /// </summary>
    private void OnCollisionEnter(Collision col)
    {
        if (cbDamaged != null)
            cbDamaged();
    }

    public void OnEngineSliderChanged(float val)
    {
        foreach (var rotor in rotors)
        {
            // A value of 0 gives 50 and 1 gives 650.
            rotor.rotationSpeed = 50 + 600 * val;
        }
    }

    #region Public methods
    public void Init(float maxSpeed, float maxFuel, float prestige, float takeoffSpeed, float acceleration)
    {
        this.maxSpeed = maxSpeed;
        this.maxFuel = maxFuel;
        this.takeoffSpeed = takeoffSpeed;
        this.acceleration = acceleration;

        // Keeps the maxSpeed fractions in UpdateSpeed above zero.
        if (this.maxSpeed <= 0)
        {
            this.maxSpeed = 1;
        }
    }

    /// <summary>
    /// Places the plane at the spawn pose and makes it kinematic, but leaves its phase as it was.
    /// </summary>
    public void Place(Transform spawnPoint)
    {
        transform.position = spawnPoint.position;
        transform.rotation = spawnPoint.rotation;

        MakeKinematic(true);

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Switching phase runs the start action registered in InitStateMachine.
    /// </summary>
    public void SetTakeOffReady()
    {
        state.CurrentState = State.TakeOff;
    }

    public void SetFlyReady()
    {
        state.CurrentState = State.Fly;
    }

    public void SetLandReady()
    {
        state.CurrentState = State.Landing;
    }

    public void OpenCargo()
    {
        if (cargoClosed)
            StartCoroutine(OpenCargoRoutine());
    }

    /// <summary>
    /// Skips the animation and puts the gate straight at its open angle.
    /// </summary>
    public void OpenCargoInstantly()
    {
        if (cargoClosed)
        {
            cargoGate.localRotation = Quaternion.Euler(360 - 32, 0, 0);
            cargoClosed = false;
        }
    }

    public void CloseCargo()
    {
        if (!cargoClosed)
            StartCoroutine(CloseCargoRoutine());
    }

    /// <summary>
    /// Sets a target turn amount that rotation.y eases toward, not an absolute heading.
    /// </summary>
    public void Yaw(float angle)
    {
        yaw = angle;
    }
    #endregion Public methods
}
