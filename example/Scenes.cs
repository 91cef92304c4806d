using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part of what Unity loads from the project: the prefabs and the two scenes, built in
/// code from blank placeholder objects, with the serialized fields set as the inspector would.
/// </summary>
public static class Scenes
{
    public const float TakeoffSpeed = 80f;

    private static GameObject levelButton, plane, island;

    /// <summary>
    /// The scene that was loaded last, for the host's show command.
    /// </summary>
    public static GameObject Current { get; private set; }

    public static void Register()
    {
        // plane is set by BuildAssets, so a repeated call neither rebuilds the prefabs nor adds
        // the levels again.
        if (plane != null)
            return;
        BuildAssets();
        // Level 0 is the menu and level 1 the game, which the menu's Play button loads.
        Application.AddLevel(0, BuildMenu);
        Application.AddLevel(1, BuildGame);
    }

    private static GameObject Node(string name, GameObject parent, string tag = "Untagged")
    {
        var g = new GameObject(name);
        g.tag = tag;
        // Local values are kept, so a child built at the origin sits at its parent's position.
        if (parent != null)
            g.transform.SetParent(parent.transform, false);
        return g;
    }

    private static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        return Node(name, parent).AddComponent<T>();
    }

    private static GameObject Trigger(string name, GameObject parent, string tag)
    {
        GameObject g = Node(name, parent, tag);
        // Every trigger is a box collider flagged isTrigger; the host's enter and exit commands
        // pass it as the collider.
        g.AddComponent<BoxCollider>().isTrigger = true;
        return g;
    }

    private static GameObject Clickable(string name, GameObject parent, UnityAction click)
    {
        GameObject g = Node(name, parent);
        g.AddComponent<Button>().onClick.AddListener(click);
        return g;
    }

    private static GameObject Hidden(GameObject g)
    {
        g.SetActive(false);
        return g;
    }

    // What Unity's deserializer does for a [SerializeField] private field.
    private static void Set(object target, string field, object value)
    {
        // The field must be declared on the target's type or a base type; the nearest declaration
        // is the one set.
        for (Type t = target.GetType(); ; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
    }

    private static void BuildAssets()
    {
        // The holder is hidden, so prefabs are never awoken, and it survives level loads. Its
        // children keep activeSelf true, so their copies come out active.
        GameObject assets = Hidden(new GameObject("Assets"));
        Object.DontDestroyOnLoad(assets);

        levelButton = Node("LevelButton", assets);
        LevelButton button = levelButton.AddComponent<LevelButton>();
        Set(button, "text", Add<Text>("Text", levelButton));
        Set(button, "blockedImage", Add<Image>("Blocked", levelButton).gameObject);
        // Bound to this LevelButton; Instantiate rebinds the listener to the copy's own
        // LevelButton.
        levelButton.AddComponent<Button>().onClick.AddListener(button.OnButtonClicked);

        plane = Node("Plane", assets);
        AirPlaneController controller = plane.AddComponent<AirPlaneController>();
        plane.AddComponent<Rigidbody>();
        plane.AddComponent<Animation>();
        plane.AddComponent<BoxCollider>();
        plane.AddComponent<MeshCollider>();
        controller.cargoPoint = Trigger("CargoPoint", plane, "Destination");
        controller.cameraPivot = Node("CameraPivot", plane).transform;
        controller.waypointHolder = Node("WaypointHolder", plane).transform;
        GameObject cargoCollider = Node("CargoCollider", plane);
        cargoCollider.AddComponent<BoxCollider>();
        Set(controller, "cargoCollider", cargoCollider);
        Set(controller, "cargoGate", Node("CargoGate", plane).transform);
        Set(controller, "rotors", new[] { Add<RotorRotator>("Rotor0", plane), Add<RotorRotator>("Rotor1", plane) });

        GameObject car = Node("Car", assets);
        car.AddComponent<Rigidbody>();
        car.AddComponent<RCCCarControllerV2>();
        car.AddComponent<Car>();
        Trigger("CarCollider", car, "CarCollider");
        Resources.Add("Cars", car);
        Resources.Add("CarsDummy", Node("CarDummy", assets));

        island = Node("Island", assets);
    }

    private static void BuildMenu()
    {
        // AddComponent calls Awake only on an active object, so nothing under this hidden root is
        // awoken before its fields are set.
        GameObject root = Current = Hidden(new GameObject("Menu"));

        LevelLoader loader = Add<LevelLoader>("Loader", root);
        LevelController levels = Add<LevelController>("LevelController", root);
        Set(levels, "buttonPrefab", levelButton);
        Set(levels, "container", Node("Levels", root).transform);
        Set(levels, "info", Add<Text>("Info", root));
        Set(levels, "playButton", Clickable("Play", root, () => loader.LoadLevel(1)));

        GameObject camera = Node("MenuCamera", root);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraShake>().windowLoading = Add<Image>("Loading", root).gameObject;
        Add<RoadData>("RoadData", root);

        // Activated only once every field in the scene is set.
        root.SetActive(true);
    }

    private static SimpleBar Bar(string name, GameObject parent)
    {
        SimpleBar bar = Add<SimpleBar>(name, parent);
        Set(bar, "fill", Add<Image>("Fill", bar.gameObject));
        return bar;
    }

    private static void BuildGame()
    {
        // Hidden while built, for the same reason as the menu.
        GameObject root = Current = Hidden(new GameObject("Game"));
        GameController game = Add<GameController>("GameController", root);

        GameObject main = Node("MainPanel", root);
        Set(game, "mainPanel", main);
        Set(game, "scoresText", Add<Text>("Scores", main));
        Set(game, "fuelBar", Bar("FuelBar", main));
        Set(game, "damageBar", Bar("DamageBar", main));
        GameObject info = Hidden(Node("InfoPanel", root));
        Add<Text>("Text", info);
        Set(game, "infoPanel", info);
        Set(game, "airHelpPanel", Hidden(Node("AirHelpPanel", root)));
        Set(game, "carControlPanel", Node("CarControlPanel", main));

        GameObject air = Node("AirControlPanel", main);
        Set(game, "airControlPanel", air);
        Set(game, "engineSlider", Add<Slider>("EngineSlider", air));
        Set(game, "joystick", Node("Joystick", air));
        Slider speed = Add<Slider>("SpeedSlider", air);
        Set(game, "speedSlider", speed);
        Set(game, "takeoffSpeedFill", Add<Image>("TakeoffSpeedFill", speed.gameObject));
        Set(game, "speedText", Add<Text>("SpeedText", air));
        Set(game, "altSlider", Add<Slider>("AltSlider", air));
        Set(game, "altText", Add<Text>("AltText", air));
        Set(game, "openCargoButton", Clickable("OpenCargo", air, game.OnOpenCargoButton));
        Set(game, "closeCargoButton", Clickable("CloseCargo", air, game.OnCloseCargoButton));
        Clickable("YawLeft", air, () => game.OnYawButton(-30));
        Clickable("YawRight", air, () => game.OnYawButton(30));

        GameObject pause = game.pausePanel = Hidden(Node("PausePanel", root));
        Clickable("Pause", main, () => { pause.SetActive(true); game.SetPause(true); });
        Clickable("Resume", pause, () => { game.PauseBtn(); game.SetPause(false); });
        Clickable("PauseAd", pause, game.PauseAdsButton);
        Clickable("Menu", pause, game.OnMenuButton);
        GameObject win = Hidden(Node("WinPanel", root));
        Set(game, "winPanel", win);
        Add<Text>("RewardText", win);
        Clickable("Next", win, game.OnNextLevelbutton);
        Clickable("Menu", win, game.OnMenuButton);
        GameObject lose = Hidden(Node("LosePanel", root));
        Set(game, "losePanel", lose);
        Add<Text>("Text", Node("Window", lose));
        Set(game, "rewardBtn", Clickable("RewardButton", lose, game.ResetCollisions));
        Clickable("Menu", lose, game.OnMenuButton);
        DebugCheats cheats = Add<DebugCheats>("Cheats", root);
        Clickable("ClearPrefs", cheats.gameObject, cheats.ClearPrefs);
        Clickable("WinLevel", cheats.gameObject, cheats.WinLevel);
        Set(game, "loader", Add<LevelLoader>("Loader", root));

        Set(game, "airPlanePrefabs", new[] { plane });
        // One airport per name from Mission(3). Object names drop the spaces, so host paths use
        // the name without spaces, while Name keeps them.
        string[] names = new Mission(3).airportNames;
        var airports = new Airport[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            GameObject a = Node(names[i].Replace(" ", ""), root);
            // Airports lie 3000 apart on x: the third sits at (6000, 0, 0).
            a.transform.position = new Vector3(i * 3000, 0, 0);
            Airport airport = airports[i] = a.AddComponent<Airport>();
            airport.Name = names[i];
            airport.planeSpawn = Node("PlaneSpawn", a);
            airport.runwayEdge = Trigger("RunwayEdge", a, "RunwayEdge");
            airport.landZone = Trigger("LandZone", a, "Destination");
            airport.arrowPlaceLanding = Node("ArrowPlaceLanding", a).transform;
            airport.arrowPlaceCarParking = Node("ArrowPlaceCarParking", a).transform;
            Transform[] places = { Node("CarPlace0", a).transform, Node("CarPlace1", a).transform };
            // The second car place is 10 along the airport's local z and turned 90 degrees.
            places[1].localPosition = new Vector3(0, 0, 10);
            places[1].localRotation = Quaternion.Euler(0, 90, 0);
            Set(airport, "carPlaces", places);
            airport.carDestination = Trigger("CarDestination", a, "Destination");
        }
        Set(game, "airports", airports);

        Set(game, "waypoint", Hidden(Node("Waypoint", root)).AddComponent<Waypoint>());
        // Each route name must match a GameObject[] field on GameController; every route gets two
        // hidden rings.
        foreach (string route in new[] { "way01", "way10", "way02", "way20", "way12", "way21" })
        {
            var rings = new GameObject[2];
            for (int i = 0; i < rings.Length; i++)
            {
                rings[i] = Hidden(Node(route + "_" + i, root));
                // Ring 0 sits at (0, 500, 1000) and ring 1 at (0, 500, 2000), the same for every
                // route.
                rings[i].transform.position = new Vector3(0, 500, 1000 * (i + 1));
                Node("ArrowPlace", rings[i]);
                Trigger("Bingo", rings[i], "WaypointBingo");
                Trigger("Rim", rings[i], "Waypoint");
            }
            Set(game, route, rings);
        }

        Set(game, "carCamera", Add<RCCCarCamera>("CarCamera", root));
        Camera airCamera = Add<Camera>("AirCamera", root);
        airCamera.gameObject.AddComponent<SmoothFollowCSharp>();
        Set(game, "airCamera", airCamera);
        Set(game, "takeoffSpeed", TakeoffSpeed);

        Set(game, "audioSource", Add<AudioSource>("Audio", root));
        Set(game, "checkPointClip", new AudioClip("CheckPoint"));
        Set(game, "crashClip", new AudioClip("Crash"));
        Set(game, "airplaneDamage", new AudioClip("AirplaneDamage"));

        Set(Add<WorldInit>("WorldInit", root), "staticObjectsToInit", new[] { island });
        // These three are told apart by tag alone; Terrain keeps the default tag.
        Trigger("Terrain", root, "Untagged");
        Trigger("Water", root, "water");
        Trigger("Bounds", root, "Enemy");

        // Activated only once every field in the scene is set.
        root.SetActive(true);
    }
}
