/*
 * Runs one cargo mission as a state machine: the player drives a car into a plane at the start
 * airport, takes off, flies through a chain of rings, lands at the finish airport and drives the
 * car to a parking spot. Start reads saved progress, spawns the chosen plane and enters the first
 * state, and Update forwards each frame to the machine. Each state's start, update and end
 * handlers switch UI panels and add or remove callbacks on the car and the plane. Those callbacks
 * move the machine on, change the score, and raise win or lose panels that pause play through the
 * time scale.
 */
using Gamelogic.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour {

    #region Singleton

    private static GameController _instance;

    /// <summary>
    /// Looks the controller up in the scene on first access and caches it; if no such component
    /// exists the lookup yields null and is retried on the next access.
    /// </summary>
    public static GameController Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<GameController>();
            }
            return _instance;
        }
    }

    #endregion

    private enum GameState {
        None, DriveIn, Takeoff, Fly, Landing, DriveOut
    }

    [Header("GUI")]
    [SerializeField]
    private GameObject mainPanel;
    [SerializeField]
    private Text scoresText;
    [SerializeField]
    private SimpleBar fuelBar;
    [SerializeField]
    private SimpleBar damageBar;
    [SerializeField]
    private GameObject infoPanel;
    [SerializeField]
    private GameObject airHelpPanel;
    [Space]
    [SerializeField]
    private GameObject carControlPanel;
    [Space]
    [SerializeField]
    private GameObject airControlPanel;
    [SerializeField]
    private Slider engineSlider;
    [SerializeField]
    private GameObject joystick;
    [SerializeField]
    private Slider speedSlider;
    [SerializeField]
    private Text speedText;
    [SerializeField]
    private Image takeoffSpeedFill;
    [SerializeField]
    private Slider altSlider;
    [SerializeField]
    private Text altText;
    [SerializeField]
    private GameObject openCargoButton;
    [SerializeField]
    private GameObject closeCargoButton;
    [Space]
    [SerializeField]
    public GameObject pausePanel;
    [SerializeField]
    private GameObject winPanel;
    [SerializeField]
    private GameObject losePanel;
    [SerializeField]
    private GameObject rewardBtn;

    [SerializeField]
    private LevelLoader loader;

    [Header("Objects")]
    [SerializeField]
    private GameObject[] airPlanePrefabs;
    [SerializeField]
    private Airport[] airports;
    [Space]
    [SerializeField]
    private Waypoint waypoint;
    /// <summary>
    /// Ring chains for each ordered airport pair; the two digits are the start and finish airport
    /// indices, so way01 leads from airport 0 to airport 1 and way10 leads back.
    /// </summary>
    [Header("Чекпоинты между аэропортами")]
    [SerializeField]
    private GameObject[] way01;
    [SerializeField]
    private GameObject[] way10;
    [SerializeField]
    private GameObject[] way02;
    [SerializeField]
    private GameObject[] way20;
    [SerializeField]
    private GameObject[] way12;
    [SerializeField]
    private GameObject[] way21;

    [Header("Камеры")]
    [SerializeField]
    private RCCCarCamera carCamera;
    [SerializeField]
    private Camera airCamera;
    /// <summary>
    /// Height treated as zero by the altitude slider and readout; shown heights are measured from
    /// it.
    /// </summary>
    [SerializeField]
    private float minAltitude;

    [Header("Настройка")]
    [SerializeField]
    private float planeSpeedMin = 100;
    [SerializeField]
    private float planeSpeedMod = 10;
    [SerializeField]
    private float planeAcceleration = 10;
    [SerializeField]
    private float planeFuelMin = 100;
    [SerializeField]
    private float planeFuelMod = 10;
    [Space]
    [SerializeField]
    private float takeoffSpeed = 200;
    [SerializeField]
    private float maxAltitude = 2000;

    [Header("Audio")]
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip checkPointClip;
    [SerializeField]
    private AudioClip crashClip;
    [SerializeField]
    private AudioClip airplaneDamage;

    /// <summary>
    /// Score earned in this mission only, shown and saved on a win, while ShopController.Scores
    /// holds the running total.
    /// </summary>
    private int reward = 0;

    /// <summary>
    /// Mission id and its start and finish airport indices; Start replaces these defaults with
    /// values from PlayerPrefs.
    /// </summary>
    private int missionId = 0;
    private int missionStart = 0;
    private int missionFinish = 1;

    private bool tutorialEnabled = true;

    private AirPlaneController plane;
    private int airPlaneIndex = 0;

    private GameObject currentCar;

    private Mission mission;

    /// <summary>
    /// The car's position and facing in the plane's local space, taken when the car is loaded so it
    /// can be put back at the same spot after the plane is moved to the finish airport.
    /// </summary>
    private Vector3 carPositionInPlane;
    private Vector3 carRotationInPlane;

    /// <summary>
    /// True while the car is inside its current destination trigger; the drive states finish only
    /// when it is set and the car has almost stopped.
    /// </summary>
    private bool missionGoal = false;
    /// <summary>
    /// Hits counted toward losing; the damage bar shows collisions / 6, and the sixth hit loses the
    /// mission.
    /// </summary>
    private int collisions = 0;

    /// <summary>
    /// Ring chain for the current route and the index of the ring now shown.
    /// </summary>
    private GameObject[] currentGates;
    private int currentGateIdx;

    private StateMachine<GameState> state;
    
    /// <summary>
    /// Each state gets start, update and end handlers, so a transition runs the leaving state's end
    /// handler and the entering state's start handler; None has no handlers and so idles.
    /// </summary>
    private void InitStateMachine() {
        state = new StateMachine<GameState>();
        state.AddState(GameState.None);
        state.AddState(GameState.DriveIn, OnDriveInStart, OnDriveInUpdate, OnDriveInEnd);
        state.AddState(GameState.Takeoff, OnTakeOffStart, OnTakeOffUpdate, OnTakeOffEnd);
        state.AddState(GameState.Fly, OnFlyStart, OnFlyUpdate, OnFlyEnd);
        state.AddState(GameState.Landing, OnLandStart, OnLandUpdate, OnLandEnd);
        state.AddState(GameState.DriveOut, OnDriveOutStart, OnDriveOutUpdate, OnDriveOutEnd);
        state.CurrentState = GameState.None;
    }

    private void ShowTutorial() {
        if (!tutorialEnabled) return;
    }

    /// <summary>
    /// The prompt stays for 7 seconds; WaitForSeconds counts scaled time, so it lasts longer while
    /// the game is paused.
    /// </summary>
    private IEnumerator InfoDriveIn() {
        infoPanel.SetActive(true);
        infoPanel.transform.Find("Text").GetComponent<Text>().text = "Take the car to the airplane"; yield return new WaitForSeconds(7f);
        infoPanel.SetActive(false);
    }
    /// <summary>
    /// Enables the start airport with its runway edge and the finish airport with its landing zone,
    /// picks a random car there, hooks its events, puts the plane on the start stand and points the
    /// waypoint from the car to the plane.
    /// </summary>
    private void OnDriveInStart() {
        ShowTutorial();

        mission.startPointIndex = missionStart;
        mission.finishPointIndex = missionFinish;

        airports[mission.startPointIndex].gameObject.SetActive(true);
        airports[mission.startPointIndex].carDestination.SetActive(false);
        airports[mission.startPointIndex].runwayEdge.SetActive(true);
        airports[mission.startPointIndex].landZone.SetActive(false);

        airports[mission.finishPointIndex].gameObject.SetActive(true);
        airports[mission.finishPointIndex].carDestination.SetActive(false);
        airports[mission.finishPointIndex].runwayEdge.SetActive(false);
        airports[mission.finishPointIndex].landZone.SetActive(true);

        currentCar = airports[mission.startPointIndex].GetRandomCar();
        // These car hooks live only through the drive states; OnDriveInEnd removes them and
        // OnDriveOutStart adds them again.
        currentCar.GetComponent<Car>().RegisterEnterDestinationCallback(OnCarMovedInDestination);
        currentCar.GetComponent<Car>().RegisterExitDestinationCallback(OnCarMovedOutDestination);
        currentCar.GetComponent<Car>().RegisterCollisionCallback(OnCarCollision);
        currentCar.GetComponent<Car>().RegisterWaterCollisionCallback(OnCarWaterCollision);

        plane.Place(airports[mission.startPointIndex].planeSpawn.transform);
        plane.cargoPoint.SetActive(true);

        currentCar.GetComponent<Car>().Activate(true, carCamera);
        airCamera.gameObject.SetActive(false);
        carCamera.gameObject.SetActive(true);

        mainPanel.SetActive(true);
        airControlPanel.SetActive(false);
        carControlPanel.SetActive(true);

        waypoint.Activate(plane.waypointHolder, currentCar.transform);

        missionGoal = false;
        collisions = 0;

        damageBar.Value = 0;

        StartCoroutine(InfoDriveIn());
        // The time scale carries over between scene loads, so this clears a pause left behind by a
        // previous win or lose panel.
        SetPause(false);
    }
    private void OnDriveInUpdate() {
        // Requires the car inside the cargo trigger and moving slower than 0.2; leaving the
        // trigger clears missionGoal and the check fails again.
        if (missionGoal && currentCar.GetComponent<Car>().Velocity < 0.2f) {
            infoPanel.SetActive(false);
            AdsManager.Instance.Show("missiontrigger1");
            Debug.Log("missiontrigger1");
            state.CurrentState = GameState.Takeoff;
        }
    }
    private void OnDriveInEnd() {
        currentCar.GetComponent<Car>().UnregisterEnterDestinationCallback(OnCarMovedInDestination);
        currentCar.GetComponent<Car>().UnregisterExitDestinationCallback(OnCarMovedOutDestination);
        currentCar.GetComponent<Car>().UnregisterCollisionCallback(OnCarCollision);
        currentCar.GetComponent<Car>().UnregisterWaterCollisionCallback(OnCarWaterCollision);

        plane.cargoPoint.SetActive(false);

        currentCar.GetComponent<Car>().Activate(false, null);
        currentCar.SetActive(false);

        // Taken before the plane is moved; OnDriveOutStart applies this pose to the plane after
        // placing it at the finish airport.
        carPositionInPlane = plane.transform.InverseTransformPoint(currentCar.transform.position);
        carRotationInPlane = plane.transform.InverseTransformDirection(currentCar.transform.forward);

        waypoint.Deactivate();
    }

    /// <summary>
    /// The throttle hint is shown only for the first mission, id 0.
    /// </summary>
    private IEnumerator InfoTakeoff() {
        if (missionId == 0) {
            infoPanel.SetActive(true);
            infoPanel.transform.Find("Text").GetComponent<Text>().text = "Full throttle to gain speed"; yield return new WaitForSeconds(7f);
            infoPanel.SetActive(false);
        }
    }
    /// <summary>
    /// Switches to the air camera and controls and awards 10 points. The engine slider is hidden
    /// until OnCloseCargoButton runs, so throttle can't be used with the bay open.
    /// </summary>
    private void OnTakeOffStart() {
        AddScore(10);

        airCamera.gameObject.SetActive(true);
        carCamera.gameObject.SetActive(false);

        mainPanel.SetActive(true);
        airControlPanel.SetActive(true);
        carControlPanel.SetActive(false);

        engineSlider.onValueChanged.AddListener(plane.OnEngineSliderChanged);
        engineSlider.gameObject.SetActive(false);

        // Fills the part of the speed bar above takeoff speed; with maxSpeed 250 and takeoffSpeed
        // 200 the fill is (250 - 200) / 250 = 0.2.
        takeoffSpeedFill.fillAmount = (plane.maxSpeed - takeoffSpeed) / plane.maxSpeed;

        joystick.SetActive(false);

        altSlider.gameObject.SetActive(false);

        openCargoButton.SetActive(false);
        closeCargoButton.SetActive(true);

        plane.SetTakeOffReady();
        airCamera.GetComponent<SmoothFollowCSharp>().target = plane.cameraPivot;

        // Crash and damage hooks stay through Fly and Landing and are removed in OnLandEnd; plane
        // damage goes to OnCarCollision, so it shares the car's collision count.
        plane.RegisterReachedRunwayEdgeCallback(OnPlaneReachedRunwayEnd);
        plane.RegisterCrashedCallback(OnPlaneCrashed);
        plane.RegisterDamagedCallback(OnCarCollision);

        infoPanel.SetActive(true);
        infoPanel.transform.Find("Text").GetComponent<Text>().text = "Close the cargo bay";
    }
    private void OnTakeOffUpdate() {
        speedSlider.value = plane.speed / plane.maxSpeed;
        speedText.text = ((int)plane.speed).ToString();

        fuelBar.Value = plane.fuel / plane.maxFuel;

        // The slider value is also copied to the plane every frame, besides the change listener.
        plane.enginePower = engineSlider.value;

        // Reaching takeoff speed starts the Fly state; OnPlaneReachedRunwayEnd forces Fly as well,
        // whatever the speed.
        if (plane.speed >= takeoffSpeed) {
            state.CurrentState = GameState.Fly;
        }
    }
    private void OnTakeOffEnd() {
        // The listener is removed here and added again in OnFlyStart, so only one subscription
        // exists at a time.
        engineSlider.onValueChanged.RemoveListener(plane.OnEngineSliderChanged);
        plane.UnregisterReachedRunwayEdgeCallback(OnPlaneReachedRunwayEnd);
    }

    private IEnumerator InfoFly() {
        if (missionId == 0) {
            airHelpPanel.SetActive(true);
            infoPanel.SetActive(true);
            infoPanel.transform.Find("Text").GetComponent<Text>().text = "Carefully raise altitude\nFly through rings to gain gold"; yield return new WaitForSeconds(8f);
            infoPanel.SetActive(false);
            airHelpPanel.SetActive(false);
        }
    }
    /// <summary>
    /// Shows the altitude slider and joystick and lights the first ring of the route. If FindGates
    /// finds no chain, an error is logged and no ring hooks are added, so no ring guidance appears.
    /// </summary>
    private void OnFlyStart() {
        engineSlider.onValueChanged.AddListener(plane.OnEngineSliderChanged);
        plane.RegisterLandedCallback(OnPlaneLanded);

        altSlider.gameObject.SetActive(true);

        joystick.SetActive(true);

        plane.SetFlyReady();

        currentGates = null;
        FindGates();
        if (currentGates == null) {
            Debug.LogError("Не найден путь из колец!");
        }
        else {
            currentGateIdx = 0;
            currentGates[0].SetActive(true);
            waypoint.Activate(currentGates[0].transform.Find("ArrowPlace"), plane.transform);

            plane.RegisterMissedRingCallback(OnMissedRing);
            plane.RegisterPassedRingCallback(OnPassedRing);
        }

        StartCoroutine(InfoFly());
    }
    private void OnFlyUpdate() {
        speedSlider.value = plane.speed / plane.maxSpeed;
        speedText.text = ((int)plane.speed).ToString();
        // With minAltitude 100 and maxAltitude 2000, a plane at y = 600 gives a slider value of
        // 500 / 1900 ≈ 0.26 and a readout of 500.
        altSlider.value = (plane.transform.position.y - minAltitude) / (maxAltitude - minAltitude);
        altText.text = ((int)(plane.transform.position.y - minAltitude)).ToString();

        fuelBar.Value = plane.fuel / plane.maxFuel;

        plane.enginePower = engineSlider.value;
    }
    private void OnFlyEnd() {
        engineSlider.onValueChanged.RemoveListener(plane.OnEngineSliderChanged);
        plane.UnregisterLandedCallback(OnPlaneLanded);

        altSlider.gameObject.SetActive(false);

        plane.UnregisterMissedRingCallback(OnMissedRing);
        plane.UnregisterPassedRingCallback(OnPassedRing);
    }
    /// <summary>
    /// Landing pays 60 points and hides the flight sliders and the waypoint.
    /// </summary>
    private void OnLandStart() {
        AddScore(60);

        plane.SetLandReady();

        altSlider.gameObject.SetActive(false);
        engineSlider.gameObject.SetActive(false);

        waypoint.Deactivate();
    }
    private void OnLandUpdate() {
        speedSlider.value = plane.speed / plane.maxSpeed;
        speedText.text = ((int)plane.speed).ToString();

        // Each frame eases height toward the finish stand's height and pitch and roll toward
        // level; the factor is Time.deltaTime * 4, about 0.067 at 60 frames per second, so roughly
        // 6.7% of the remaining gap closes each frame.
        plane.transform.position = new Vector3(plane.transform.position.x, Mathf.Lerp(plane.transform.position.y, airports[mission.finishPointIndex].planeSpawn.transform.position.y, Time.deltaTime * 4f), plane.transform.position.z);
        plane.transform.rotation = Quaternion.Euler(Mathf.LerpAngle(plane.transform.rotation.eulerAngles.x, 0, Time.deltaTime * 4f), plane.transform.rotation.eulerAngles.y, Mathf.LerpAngle(plane.transform.rotation.eulerAngles.z, 0, Time.deltaTime * 4f));

        // Once the plane has stopped, an open bay moves on to DriveOut; a closed bay shows the
        // prompt and the open button, and the next frame after OnOpenCargoButton makes the switch.
        if (plane.speed <= 0f) {
            if (!plane.cargoClosed) {
                infoPanel.SetActive(false);
                state.CurrentState = GameState.DriveOut;
            }
            else {
                infoPanel.SetActive(true);
                infoPanel.transform.Find("Text").GetComponent<Text>().text = "Open the cargo bay";

                openCargoButton.SetActive(true);
            }
        }

    }
    /// <summary>
    /// Crash and damage hooks added in OnTakeOffStart are removed here, so plane events stop
    /// counting once the car drives out.
    /// </summary>
    private void OnLandEnd() {
        airports[mission.finishPointIndex].landZone.SetActive(false);
        plane.UnregisterCrashedCallback(OnPlaneCrashed);
        plane.UnregisterDamagedCallback(OnCarCollision);

        AdsManager.Instance.Show("missiontrigger1");
        Debug.Log("missiontrigger1");
    }

    private IEnumerator InfoDriveOut() {
        infoPanel.SetActive(true);
        infoPanel.transform.Find("Text").GetComponent<Text>().text = "Take the car to the parking lot"; yield return new WaitForSeconds(7f);
        infoPanel.SetActive(false);
    }
    /// <summary>
    /// Makes the finish parking spot the target and restores the car inside the plane. The plane
    /// must be placed before the stored local pose is converted back to world space, or the car
    /// would appear at the old airport.
    /// </summary>
    private void OnDriveOutStart() {
        mainPanel.SetActive(true);
        airControlPanel.SetActive(false);
        carControlPanel.SetActive(true);

        airports[mission.finishPointIndex].carDestination.SetActive(true);
        currentCar.GetComponent<Car>().RegisterEnterDestinationCallback(OnCarMovedInDestination);
        currentCar.GetComponent<Car>().RegisterExitDestinationCallback(OnCarMovedOutDestination);
        currentCar.GetComponent<Car>().RegisterCollisionCallback(OnCarCollision);
        currentCar.GetComponent<Car>().RegisterWaterCollisionCallback(OnCarWaterCollision);

        plane.Place(airports[mission.finishPointIndex].planeSpawn.transform);

        currentCar.transform.position = plane.transform.TransformPoint(carPositionInPlane);
        currentCar.transform.forward = plane.transform.TransformDirection(carRotationInPlane);
        currentCar.SetActive(true);

        currentCar.GetComponent<Car>().Activate(true, carCamera);
        airCamera.gameObject.SetActive(false);
        carCamera.gameObject.SetActive(true);

        mainPanel.SetActive(true);
        airControlPanel.SetActive(false);
        carControlPanel.SetActive(true);

        // Cleared so the cargo trigger reached during drive-in doesn't count; the win needs the
        // car inside the parking trigger.
        missionGoal = false;

        waypoint.Activate(airports[mission.finishPointIndex].arrowPlaceCarParking, currentCar.transform);

        StartCoroutine(InfoDriveOut());
    }
    /// <summary>
    /// Only hides the pause panel; the time scale is left as it is.
    /// </summary>
    public void PauseBtn() {
        pausePanel.SetActive(false);
    }
    private void OnDriveOutUpdate() {
        // The time scale check keeps a paused game, such as one behind the lose panel, from
        // winning. Switching to None right after stops this handler, so the win runs once: 10
        // points, the win panel with this mission's reward, a save and a win report.
        if (missionGoal && currentCar.GetComponent<Car>().Velocity < 0.1f && Time.timeScale != 0f) {
            AddScore(10);
            SetPause(true);
            infoPanel.SetActive(false);
            carControlPanel.SetActive(false);
            mainPanel.SetActive(false);
            winPanel.SetActive(true);
            winPanel.transform.Find("RewardText").GetComponent<Text>().text = reward.ToString();
            SaveMissionPassed();

            AdsManager.Instance.Show("win");
            // Analytics gets a 1-based level number, so mission id 0 is reported as level 1.
            AnalyticsWizard.Instance.WinLevel(missionId+1);
            state.CurrentState = GameState.None;
        }
    }
    private void OnDriveOutEnd() {
        currentCar.GetComponent<Car>().UnregisterEnterDestinationCallback(OnCarMovedInDestination);
        currentCar.GetComponent<Car>().UnregisterExitDestinationCallback(OnCarMovedOutDestination);
        currentCar.GetComponent<Car>().UnregisterCollisionCallback(OnCarCollision);
        currentCar.GetComponent<Car>().UnregisterWaterCollisionCallback(OnCarWaterCollision);

        waypoint.Deactivate();
    }

    /// <summary>
    /// Mission start and finish are stored per mission id; for mission 2 the keys are
    /// Mission_2_Start and Mission_2_Finish, defaulting to airports 0 and 1.
    /// </summary>
    private void LoadPlayerPrefs() {
        tutorialEnabled = PlayerPrefs.GetInt("Tutorial", 1) == 1;

        ShopController.LoadScore();

        airPlaneIndex = ShopController.LoadCurrentPlaneIdx();
       
        missionId = PlayerPrefs.GetInt("Mission", 0);
        missionStart = PlayerPrefs.GetInt("Mission_" + missionId + "_Start", 0);
        missionFinish = PlayerPrefs.GetInt("Mission_" + missionId + "_Finish", 1);

        Debug.Log("Загружен id миссии: " + missionId);
    }
    /// <summary>
    /// Writes only the tutorial flag and the current mission id; the per-mission start and finish
    /// keys are only read here.
    /// </summary>
    private void SavePlayerPrefs() {
        PlayerPrefs.SetInt("Tutorial", tutorialEnabled ? 1 : 0);
        PlayerPrefs.SetInt("Mission", missionId);

        Debug.Log("Записан id миссии: " + missionId);
    }

    /// <summary>
    /// Stores this mission's reward under Mission_&lt;id&gt;_Reward.
    /// </summary>
    private void SaveMissionPassed() {
        PlayerPrefs.SetInt("Mission_" + missionId + "_Reward", reward);

        Debug.Log("Записано, что миссия пройдена: " + (missionId + 1) + ", id: " + missionId + ", Reward: " + reward);
    }

    private void Awake() {
        InitStateMachine();
    }
    /// <summary>
    /// Hides every airport so OnDriveInStart enables just the two it uses. Prefs must load before
    /// the plane is spawned, since they pick its prefab index, and DriveIn is entered last because
    /// its start handler needs the mission, the plane and the airports.
    /// </summary>
    private void Start () {
        foreach (Airport a in airports) {
            a.gameObject.SetActive(false);
        }

        mission = new Mission(airports.Length);

        LoadPlayerPrefs();

        scoresText.text = ShopController.Scores.ToString();
        plane = Instantiate(airPlanePrefabs[airPlaneIndex]).GetComponent<AirPlaneController>();
        plane.gameObject.SetActive(false);

        float speed, fuel, acceleration;
        ShopController.LoadPlaneParameters(airPlaneIndex, out speed, out fuel, out acceleration);
        // With the default mods, speed level 3 gives 100 + 10 * 3 = 130 top speed and fuel level 5
        // gives 100 + 10 * 5 = 150 fuel.
        plane.Init(planeSpeedMin + planeSpeedMod * speed, planeFuelMin + planeFuelMod * fuel, acceleration, takeoffSpeed, planeAcceleration);

        state.CurrentState = GameState.DriveIn;

        // Debug events subscribed here are removed in OnDisable, so a destroyed controller doesn't
        // stay subscribed.
        DebugCheats.OnClearPrefs += ClearPrefsCheats;
        DebugCheats.OnWinLevel += WinCheats;

        AnalyticsWizard.Instance.StartLevel(1, missionId+1);
    }
    private void OnDisable() {
        DebugCheats.OnClearPrefs -= ClearPrefsCheats;
        DebugCheats.OnWinLevel -= WinCheats;
    }
    private void ClearPrefsCheats() {
        Application.LoadLevel(0);
    }
    /// <summary>
    /// Shows the same win panel and saves as the win branch of OnDriveOutUpdate, but adds no score,
    /// shows no ad and leaves the state as it is.
    /// </summary>
    private void WinCheats() {
        SetPause(true);
        infoPanel.SetActive(false);
        carControlPanel.SetActive(false);
        mainPanel.SetActive(false);
        winPanel.SetActive(true);
        winPanel.transform.Find("RewardText").GetComponent<Text>().text = reward.ToString();
        SaveMissionPassed();
        AnalyticsWizard.Instance.WinLevel(missionId + 1);
    }
    private void Update() {
        state.Update();
    }

    /// <summary>
    /// Turns scene fog on or off and sets its range, 400 to 600 units by default.
    /// </summary>
    private void SetFog(bool active, float start = 400, float end = 600) {
        RenderSettings.fog = active;
        RenderSettings.fogStartDistance = start;
        RenderSettings.fogEndDistance = end;
    }

    /// <summary>
    /// Picks the ring chain for the ordered airport pair; only the six pairs among airports 0, 1
    /// and 2 are covered, and any other pair, such as start equal to finish, leaves currentGates
    /// unchanged.
    /// </summary>
    private void FindGates() {
        if (mission.startPointIndex == 0 && mission.finishPointIndex == 1) {
            currentGates = way01;
        }
        else if (mission.startPointIndex == 1 && mission.finishPointIndex == 0) {
            currentGates = way10;
        }
        else if (mission.startPointIndex == 0 && mission.finishPointIndex == 2) {
            currentGates = way02;
        }
        else if (mission.startPointIndex == 2 && mission.finishPointIndex == 0) {
            currentGates = way20;
        }
        else if (mission.startPointIndex == 1 && mission.finishPointIndex == 2) {
            currentGates = way12;
        }
        else if (mission.startPointIndex == 2 && mission.finishPointIndex == 1) {
            currentGates = way21;
        }
    }

    /// <summary>
    /// Adds to both the mission reward and the shop total, which can also go down. The checkpoint
    /// sound plays only for gains and only when nothing is already playing, so it never cuts off
    /// the crash sound.
    /// </summary>
    private void AddScore(int amount) {
        reward += amount;

        ShopController.Scores += amount;
        scoresText.text = ShopController.Scores.ToString();

        if (amount > 0 && !audioSource.isPlaying) {
            audioSource.clip = checkPointClip;
            audioSource.Play();
        }
    }

    private void OnCarMovedInDestination() {
        missionGoal = true;
        infoPanel.SetActive(true);
        infoPanel.transform.Find("Text").GetComponent<Text>().text = "Now stop the car";
    }
    private void OnCarMovedOutDestination() {
        missionGoal = false;
        infoPanel.SetActive(false);
    }

    /// <summary>
    /// Sets the count to 3, half the damage bar, so three more hits are needed to lose again, and
    /// resumes play with the car controls showing.
    /// </summary>
    public void ResetCollisions() {
        collisions = 3;
        SetPause(false);
        mainPanel.SetActive(true);
        carControlPanel.SetActive(true);
        losePanel.SetActive(false);
        damageBar.Value = collisions/6f;
    }

    /// <summary>
    /// Costs 10 points per hit. Above five hits the game pauses on the lose panel; the reward
    /// button is offered only if the loss happened in a drive state. The crash sound plays only
    /// during takeoff or landing.
    /// </summary>
    private void OnCarCollision() {
        AddScore(-10);
        collisions++;

        damageBar.Value = collisions / 6f;

        if (collisions > 5) {
            SavePlayerPrefs();
            SetPause(true);
            mainPanel.SetActive(false);
            airControlPanel.SetActive(false);
            carControlPanel.SetActive(false);
            losePanel.SetActive(true);
            losePanel.transform.GetChild(0).Find("Text").GetComponent<Text>().text = "You damaged car";

            AnalyticsWizard.Instance.LoseLevel(missionId + 1);
            if (state.CurrentState == GameState.DriveIn || state.CurrentState == GameState.DriveOut) {
                rewardBtn.SetActive(true);
                AdsManager.Instance.Show("missiontrigger2");
                Debug.Log("missiontrigger2");
            }
            else {
                rewardBtn.SetActive(false);
            }
        }

        if (state.CurrentState == GameState.Takeoff || state.CurrentState == GameState.Landing) {
            audioSource.clip = crashClip;
            audioSource.Play();
        }
    }
    /// <summary>
    /// Water loses at once whatever the hit count: the damage bar is set full and the reward button
    /// is hidden.
    /// </summary>
    private void OnCarWaterCollision() {
        AddScore(-10);
        damageBar.Value = 1f;
        SavePlayerPrefs();
        SetPause(true);
        mainPanel.SetActive(false);
        airControlPanel.SetActive(false);
        carControlPanel.SetActive(false);
        losePanel.SetActive(true);
        losePanel.transform.GetChild(0).Find("Text").GetComponent<Text>().text = "You drown car";

        AdsManager.Instance.Show("missiontrigger2");
        Debug.Log("missiontrigger2");

        rewardBtn.SetActive(false);

        AnalyticsWizard.Instance.LoseLevel(missionId + 1);
    }

    private void OnPlaneReachedRunwayEnd() {
        state.CurrentState = GameState.Fly;
    }

    private void OnPlaneLanded() {
        state.CurrentState = GameState.Landing;
    }

    /// <summary>
    /// Pauses and shows the lose panel with the crash sound; the flight controls panel is left as
    /// it is.
    /// </summary>
    private void OnPlaneCrashed() {
        SavePlayerPrefs();
        SetPause(true);
        losePanel.SetActive(true);
        losePanel.transform.GetChild(0).Find("Text").GetComponent<Text>().text = "Airplane crashed";

        AnalyticsWizard.Instance.LoseLevel(missionId + 1);

        audioSource.clip = crashClip;
        audioSource.Play();

        rewardBtn.SetActive(false);

        AdsManager.Instance.Show("missiontrigger2");
        Debug.Log("missiontrigger2");
    }

    /// <summary>
    /// Hides the current ring and lights the next one; after the last ring the waypoint points to
    /// the finish airport's landing marker. With three rings the index goes 0, 1, 2 and then 3,
    /// which selects the landing marker.
    /// </summary>
    private void OnMissedRing() {
        currentGates[currentGateIdx].SetActive(false);
        waypoint.Deactivate();

        currentGateIdx++;
        if (currentGateIdx < currentGates.Length) {
            currentGates[currentGateIdx].SetActive(true);
            waypoint.Activate(currentGates[currentGateIdx].transform.Find("ArrowPlace"), plane.transform);
        } 
        else {
            waypoint.Activate(airports[mission.finishPointIndex].arrowPlaceLanding, plane.transform);
        }
    }

    /// <summary>
    /// A passed ring advances the chain just like a missed one and adds 1 point.
    /// </summary>
    private void OnPassedRing() {
        OnMissedRing();
        AddScore(1);
    }

    #region Callbacks

    /// <summary>
    /// A time scale of zero freezes physics and everything scaled by Time.deltaTime; 1 restores
    /// normal speed.
    /// </summary>
    public void SetPause(bool pause = true) {
        Time.timeScale = pause ? 0f : 1f;
    }

    public void PauseAdsButton() {
        AdsManager.Instance.Show("pause");
    }

    public void OnMenuButton() {
        loader.LoadLevel(0);
    }

    /// <summary>
    /// Closing the bay reveals the speed and engine sliders, and with them the throttle, then
    /// starts the takeoff hint.
    /// </summary>
    public void OnCloseCargoButton() {
        plane.CloseCargo();
        closeCargoButton.SetActive(false);
        speedSlider.gameObject.SetActive(true);
        engineSlider.gameObject.SetActive(true);

        infoPanel.SetActive(false);
        StartCoroutine(InfoTakeoff());
    }
    public void OnOpenCargoButton() {
        plane.OpenCargoInstantly();
        openCargoButton.SetActive(false);
    }
    public void OnYawButton(float yaw) {
        plane.Yaw(yaw);
    }
    /// <summary>
    /// Saves the next mission id and loads scene 1; its Start reads that id back from PlayerPrefs.
    /// </summary>
    public void OnNextLevelbutton() {
        missionId++;
        SavePlayerPrefs();
        loader.LoadLevel(1);
    }

    #endregion
}
