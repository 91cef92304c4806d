/*
 * Plays the host's scenes end to end through its text commands: tests seed PlayerPrefs, load a
 * level by index, feed lines such as frames, enter, click, slide, hit and velocity to Host.Run,
 * then check UI text, active objects and stored prefs. SceneTest resets shared state before each
 * test and wraps the common steps, with ToFly built on ToTakeoff.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the host's own scenes and plays them with the host's commands.
/// </summary>
public abstract class SceneTest
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every one; resetting timeScale
    /// matters because a lost game leaves it at 0, as SixCarHitsLoseAndContinuingLeavesThree
    /// asserts.
    /// </summary>
    protected SceneTest()
    {
        Scenes.Register();
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Keys are Mission_{n}_Start and Mission_{n}_Finish; Route(0, 0, 1) stores 0 and 1 for mission
    /// 0, which the first test reads as indexes into Mission.airportNames.
    /// </summary>
    protected static void Route(int mission, int start, int finish)
    {
        PlayerPrefs.SetInt("Mission_" + mission + "_Start", start);
        PlayerPrefs.SetInt("Mission_" + mission + "_Finish", finish);
    }

    protected static void Load(int level)
    {
        Application.LoadLevel(level);
        Run("frames 1");
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
            Host.Run(line);
    }

    protected static string Text(string path)
    {
        return Host.Get<Text>(path).text;
    }

    /// <summary>
    /// GameObject.Find skips inactive objects, so a panel that is deactivated counts as not shown
    /// even though it still exists.
    /// </summary>
    protected static bool Shown(string path)
    {
        return GameObject.Find(path) != null;
    }

    protected static AirPlaneController Plane
    {
        get { return Object.FindObjectOfType<AirPlaneController>(); }
    }

    // Route 0 to 1; the car drives into the open cargo bay and stands.
    protected static void ToTakeoff()
    {
        Route(0, 0, 1);
        Load(1);
        Run("enter Plane(Clone) CarCollider", "enter Car(Clone) CargoPoint", "frames 1");
    }

    /// <summary>
    /// MissionIsWonFromStartToEnd asserts that these same steps end in flight; at the 0.02 s per
    /// frame the rotor check assumes, 300 frames are six seconds of full throttle.
    /// </summary>
    protected static void ToFly()
    {
        ToTakeoff();
        Run("click CloseCargo", "slide EngineSlider 1", "frames 300");
    }
}

public class Jobs : SceneTest
{
    [Fact]
    public void FirstRunMenuMakesFiveRoutesAndOpensMissionOne()
    {
        Load(0);

        string[] names = new Mission(3).airportNames;
        for (int i = 0; i < 5; i++)
        {
            int start = PlayerPrefs.GetInt("Mission_" + i + "_Start", -1);
            int finish = PlayerPrefs.GetInt("Mission_" + i + "_Finish", -1);
            Assert.InRange(start, 0, 2);
            Assert.InRange(finish, 0, 2);
            Assert.NotEqual(start, finish);
            Assert.Equal(i > 0, Host.Find("Levels/" + i).transform.Find("Blocked").gameObject.activeSelf);
            if (i == 0)
            {
                // Start and finish differ and lie in 0 to 2, so their sum is 1 only for the pair 0
                // and 1: route 1 to 0 expects 88 gold, while 0 to 2 or 2 to 1 expects 87.
                int reward = start + finish == 1 ? 88 : 87;
                Assert.Contains(names[start] + "</color>\nPoint of destination:\n<color=green>" + names[finish], Text("Info"));
                Assert.Contains("Maximum reward: <color=green>" + reward + " gold", Text("Info"));
            }
        }
        Assert.Equal(5, GameObject.Find("Levels").transform.childCount);
        Assert.True(Shown("Play"));
    }

    [Fact]
    public void MenuOpensTheMissionAfterTheLastOneDone()
    {
        // One mission done and mission 0's reward stored as 81; the menu should offer mission 2
        // and show that stored reward when level 0 is clicked.
        PlayerPrefs.SetInt("Missions", 1);
        for (int i = 0; i < 5; i++)
            Route(i, 1, 2);
        PlayerPrefs.SetInt("Mission_0_Reward", 81);
        Load(0);

        Assert.StartsWith("Mission: 2", Text("Info"));
        Assert.True(Shown("Play"));
        Run("click Levels/0");
        Assert.Contains("Earned: <color=green>81</color>", Text("Info"));
        Run("click Levels/3");
        Assert.False(Shown("Play"));
        Assert.Equal(3, PlayerPrefs.GetInt("Mission", 0));
    }

    [Fact]
    public void MissionIsWonFromStartToEnd()
    {
        Route(0, 0, 1);
        Route(1, 2, 0);
        Load(1);
        // Stretching the plane and turning and moving the car before it boards makes the later
        // pose checks cover scale and rotation, not only the identity case.
        Plane.transform.localScale = new Vector3(1, 1, 2);
        GameObject.Find("Car(Clone)").transform.rotation = Quaternion.Euler(0, 30, 0);
        Run("velocity Car(Clone) 5 0 0", "frames 1", "enter Plane(Clone) CarCollider", "enter Car(Clone) CargoPoint", "frames 2");
        Assert.Equal("Now stop the car", Text("InfoPanel/Text"));
        // The car's pose in the plane's frame is recorded here and compared, within 0.01, after
        // landing and moving the plane.
        Vector3 carInPlane = Plane.transform.InverseTransformPoint(GameObject.Find("Car(Clone)").transform.position);
        Vector3 headingInPlane = Plane.transform.InverseTransformDirection(GameObject.Find("Car(Clone)").transform.forward);
        Assert.False(Shown("CloseCargo"));

        Run("velocity Car(Clone) 0 0 0", "frames 2");
        // Scores run 0, then 10 after stopping, 11 after the two enters below, 71 after landing
        // and 81 on delivery, which is the reward then stored.
        Assert.Equal("10", Text("Scores"));
        Assert.Equal("Close the cargo bay", Text("InfoPanel/Text"));

        Run("click CloseCargo", "slide EngineSlider 1", "frames 300");
        Assert.True(Shown("AltSlider"));
        Assert.True(Plane.speed >= Scenes.TakeoffSpeed);

        Run("enter Plane(Clone) Bingo", "enter Plane(Clone) Rim");
        Assert.Equal("11", Text("Scores"));
        Assert.Equal(GameObject.Find("GreenIsland/ArrowPlaceLanding").transform.position, GameObject.Find("Waypoint").transform.position);

        Run("enter Plane(Clone) LandZone", "frames 300");
        Assert.Equal("71", Text("Scores"));
        Assert.Equal(0f, Plane.speed);
        Assert.Equal("Open the cargo bay", Text("InfoPanel/Text"));

        Run("click OpenCargo", "frames 2");
        Assert.Equal(GameObject.Find("GreenIsland/PlaneSpawn").transform.position, Plane.transform.position);
        Vector3 carNow = Plane.transform.InverseTransformPoint(GameObject.Find("Car(Clone)").transform.position);
        Assert.True(Vector3.Distance(carInPlane, carNow) < 0.01f);
        Vector3 headingNow = Plane.transform.InverseTransformDirection(GameObject.Find("Car(Clone)").transform.forward);
        Assert.True(Vector3.Distance(headingInPlane, headingNow) < 0.01f);

        Run("enter Car(Clone) CarDestination", "frames 2");
        Assert.Equal("81", Text("WinPanel/RewardText"));
        Assert.Equal(81, PlayerPrefs.GetInt("Mission_0_Reward", 0));
        Assert.Equal(81, PlayerPrefs.GetInt("Scores", 0));

        Run("click Next", "frames 1");
        Assert.Equal(1, PlayerPrefs.GetInt("Mission", 0));
        Assert.True(Shown("FreedomIsland/LandZone"));
    }

    [Fact]
    public void SixCarHitsLoseAndContinuingLeavesThree()
    {
        Load(1);
        for (int i = 0; i < 5; i++)
            Run("hit Car(Clone) 3000");
        Assert.False(Shown("LosePanel"));
        Run("hit Car(Clone) 3000");
        Assert.Equal("You damaged car", Text("LosePanel/Window/Text"));
        Assert.Equal(0f, Time.timeScale);

        // After the continue, two more hits give a fill of 5/6 (about 0.833, checked to three
        // places), so three of the six stay counted; one more hit reaches six and the continue
        // offer shows again.
        Run("click RewardButton", "hit Car(Clone) 3000", "hit Car(Clone) 3000");
        Assert.False(Shown("LosePanel"));
        Assert.Equal(5f / 6, Host.Get<Image>("DamageBar/Fill").fillAmount, 3);
        Run("hit Car(Clone) 3000");
        Assert.True(Shown("LosePanel/RewardButton"));
    }

    [Fact]
    public void CarInWaterLosesWithoutContinue()
    {
        Load(1);
        Run("enter Car(Clone) Water");
        Assert.Equal("You drown car", Text("LosePanel/Window/Text"));
        Assert.False(Shown("LosePanel/RewardButton"));
    }

    [Fact]
    public void PlaneCrashesOnlyAfterItsGracePeriod()
    {
        ToFly();
        // A terrain touch right after ToFly is ignored; the same touch 160 frames later loses with
        // no continue.
        Run("enter Plane(Clone) Terrain");
        Assert.False(Shown("LosePanel"));
        Run("frames 160", "enter Plane(Clone) Terrain");
        Assert.Equal("Airplane crashed", Text("LosePanel/Window/Text"));
        Assert.False(Shown("LosePanel/RewardButton"));
    }

    [Fact]
    public void PlaneHitDuringTakeoffCountsAsDamage()
    {
        ToTakeoff();
        // A hit of strength 0 still counts as one of six damage steps, a fill of about 0.167.
        Run("hit Plane(Clone) 0");
        Assert.Equal("0", Text("Scores"));
        Assert.Equal(1f / 6, Host.Get<Image>("DamageBar/Fill").fillAmount, 3);
        Assert.Equal("Crash", GameObject.Find("Audio").GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void PlaneHoldsWithOpenCargoAndTakesOffAtRunwayEdge()
    {
        ToTakeoff();
        Vector3 start = Plane.transform.position;
        Run("frames 50");
        // Exact Vector3 equality: with the cargo open the plane must not move at all.
        Assert.Equal(start, Plane.transform.position);

        Run("click CloseCargo", "slide EngineSlider 1", "frames 20");
        Assert.NotEqual(start, Plane.transform.position);
        Assert.True(Plane.speed < Scenes.TakeoffSpeed);
        Run("enter Plane(Clone) RunwayEdge", "frames 1");
        Assert.True(Shown("AltSlider"));
        Assert.True(Plane.speed >= Scenes.TakeoffSpeed);
    }

    [Fact]
    public void PauseHoldsTimeAndHints()
    {
        Load(1);
        Run("click Pause", "frames 400");
        Assert.True(Shown("PausePanel"));
        Assert.True(Shown("InfoPanel"));
        // InfoPanel outlasts 400 paused frames but not 400 running ones, so its timer advances
        // only while time runs.
        Run("click Resume", "frames 400");
        Assert.False(Shown("PausePanel"));
        Assert.False(Shown("InfoPanel"));
    }

    [Fact]
    public void ShopUpgradesSetThePlaneAndGoldOutlivesTheScene()
    {
        PlayerPrefs.SetInt("Plane_0_Speed", 3);
        PlayerPrefs.SetInt("Plane_0_Fuel", 2);
        PlayerPrefs.SetInt("Scores", 50);
        ToTakeoff();
        // Speed level 3 and fuel level 2 give 130 and 120; ToTakeoff raises the stored 50 gold to
        // 60, and a reload keeps 60.
        Assert.Equal(130f, Plane.maxSpeed);
        Assert.Equal(120f, Plane.maxFuel);
        Assert.Equal("60", Text("Scores"));
        Assert.Equal(60, PlayerPrefs.GetInt("Scores", 0));

        Load(1);
        Assert.Equal("60", Text("Scores"));
    }

    [Fact]
    public void CheatsClearToNewMissionsAndWin()
    {
        Route(0, 2, 1);
        PlayerPrefs.SetInt("Scores", 50);
        Load(1);
        Run("click WinLevel");
        Assert.Equal("0", Text("WinPanel/RewardText"));
        // The default of -1 tells a stored 0 apart from a missing key.
        Assert.Equal(0, PlayerPrefs.GetInt("Mission_0_Reward", -1));

        Run("click ClearPrefs");
        Assert.True(Shown("LevelController"));
        Assert.True(PlayerPrefs.HasKey("Mission_4_Finish"));
        Assert.False(PlayerPrefs.HasKey("Mission_0_Reward"));
    }

    [Fact]
    public void MenuCameraDriftsAndLoadingCloses()
    {
        Load(0);
        Vector3 start = GameObject.Find("MenuCamera").transform.position;
        Assert.False(Shown("Loading"));
        Run("frames 100");
        float drift = Vector3.Distance(start, GameObject.Find("MenuCamera").transform.position);
        Assert.InRange(drift, 0.001f, 0.5f);

        Load(1);
        // A static field survives scene loads, so onLoad is read by reflection to show nothing is
        // left in it after leaving the menu.
        Assert.Null(typeof(RoadData).GetField("onLoad", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
    }

    [Fact]
    public void FlightViewsFollowThePlane()
    {
        ToFly();
        Assert.NotNull(GameObject.Find("Island(Clone)"));
        Transform plane = Plane.transform;
        Vector3 behind = plane.InverseTransformPoint(GameObject.Find("AirCamera").transform.position);
        Assert.InRange(behind.z, -11f, -9f);

        Transform arrow = GameObject.Find("Waypoint").transform;
        // The expected arrow scale is 1 + 0.1 × distance, within 1: at 200 units that is 21,
        // accepted from 20 to 22.
        float scale = 1f + 0.1f * Vector3.Distance(plane.position, arrow.position);
        Assert.InRange(arrow.localScale.x, scale - 1, scale + 1);
        Assert.InRange(Host.Get<Image>("FuelBar/Fill").fillAmount, 0.9f, 0.99f);

        Transform rotor = plane.Find("Rotor0");
        Run("slide EngineSlider 0.5");
        Quaternion before = rotor.localRotation;
        Run("frames 1");
        // At slider 0.5 one frame turns Rotor0 by 350 × 0.02 = 7 degrees about its z; eulerAngles
        // wraps into 0 to 360, so a turn the other way would read about 353 and fail.
        Assert.Equal(350f * 0.02f, (Quaternion.Inverse(before) * rotor.localRotation).eulerAngles.z, 2);
    }
}
