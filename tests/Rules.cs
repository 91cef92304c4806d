/*
 * Drives loaded scenes through the SceneTest helpers (Route, Load, Run scripts of trigger entries,
 * frame steps, clicks, slider moves and hits), then checks component fields, UI text and
 * transforms. The plane, car and airport rules need a scene; the mission rule builds a Mission
 * directly. The empty-folder test changes private static state of Resources and Airport through
 * reflection and restores it in finally, so later tests see the Cars folder again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlaneRules : SceneTest
{
    [Fact]
    public void CargoOpensOnlyWhileClosedTo32DegreesAndClosesToZero()
    {
        Route(0, 0, 1);
        Load(1);
        Transform gate = Plane.transform.Find("CargoGate");
        Run("enter Plane(Clone) CarCollider", "frames 200");
        Assert.False(Plane.cargoClosed);
        Assert.False(Shown("Plane(Clone)/CargoCollider"));
        // 328 is 360 minus 32, because eulerAngles reports a 32 degree upward tilt as 328.
        Assert.Equal(328f, gate.localRotation.eulerAngles.x, 3);

        // Entering the trigger again while the gate is open leaves the angle at 328.
        Run("enter Plane(Clone) CarCollider", "frames 1");
        Assert.Equal(328f, gate.localRotation.eulerAngles.x, 3);

        Run("enter Car(Clone) CargoPoint", "frames 1", "click CloseCargo", "frames 200");
        Assert.True(Plane.cargoClosed);
        Assert.Equal(0f, gate.localRotation.eulerAngles.x);
    }

    [Fact]
    public void DestinationLandsOnlyInFlightAndBoundsAlwaysCrash()
    {
        ToTakeoff();
        Run("enter Plane(Clone) LandZone", "frames 1");
        // A landing during flight scores "10" and shows no lose panel.
        Assert.Equal("10", Text("Scores"));
        Assert.False(Shown("LosePanel"));

        Run("enter Plane(Clone) Bounds");
        Assert.Equal("Airplane crashed", Text("LosePanel/Window/Text"));
    }

    [Fact]
    public void SpeedFloorsAtAQuarterUnderPowerAndCoastsToZero()
    {
        ToTakeoff();
        Run("click CloseCargo", "slide EngineSlider 0.3", "frames 1");
        // After one frame at slider 0.3, speed must sit in the 25 to 25.2 window.
        Assert.InRange(Plane.speed, 25f, 25.2f);
        // Fuel drops by the slider value times 0.02 per frame: 0.3 times 0.02 is 0.006.
        Assert.Equal(Plane.maxFuel - 0.3f * 0.02f, Plane.fuel, 4);

        Run("slide EngineSlider 0", "frames 200");
        Assert.Equal(0f, Plane.speed);
    }
}

public class CarRules : SceneTest
{
    [Fact]
    public void OnlyAnImpulseAboveTheLimitCounts()
    {
        Load(1);
        // An impulse of exactly 2000 leaves the bar empty, while 2001 fills one sixth (about
        // 0.167), so the limit is exclusive.
        Run("hit Car(Clone) 2000");
        Assert.Equal(0f, Host.Get<Image>("DamageBar/Fill").fillAmount);
        Run("hit Car(Clone) 2001");
        Assert.Equal(1f / 6, Host.Get<Image>("DamageBar/Fill").fillAmount, 3);
    }
}

public class AirportRules : SceneTest
{
    /// <summary>
    /// Counts only direct children named CarDummy(Clone); deeper descendants are not seen.
    /// </summary>
    private static int Placeholders(Airport airport)
    {
        int count = 0;
        for (int i = 0; i < airport.transform.childCount; i++)
        {
            if (airport.transform.GetChild(i).name == "CarDummy(Clone)")
                count++;
        }
        return count;
    }

    [Fact]
    public void SwapsPlaceholdersForCarsAtTheirPoseAndRefills()
    {
        Route(0, 0, 1);
        Load(1);
        Airport airport = GameObject.Find("FreedomIsland").GetComponent<Airport>();
        Assert.Equal(1, Placeholders(airport));

        GameObject first = GameObject.Find("Car(Clone)");
        GameObject second = airport.GetRandomCar();
        Assert.Equal(0, Placeholders(airport));
        foreach (GameObject car in new[] { first, second })
        {
            // A car with z above 5 must sit on CarPlace1; any other car must sit on CarPlace0.
            Transform place = GameObject.Find("FreedomIsland/CarPlace" + (car.transform.position.z > 5 ? 1 : 0)).transform;
            Assert.Equal(place.position, car.transform.position);
            Assert.Equal(place.rotation.eulerAngles.y, car.transform.rotation.eulerAngles.y, 3);
        }
        Assert.NotEqual(first.transform.position, second.transform.position);

        // A third call still returns a Car, and the placeholder count goes back to 1.
        Assert.NotNull(airport.GetRandomCar().GetComponent<Car>());
        Assert.Equal(1, Placeholders(airport));
    }

    [Fact]
    public void ReportsAnEmptyCarsFolderOnlyOnTheFirstFill()
    {
        Load(1);
        Airport airport = GameObject.Find("FreedomIsland").GetComponent<Airport>();
        airport.GetRandomCar();
        // Removing "Cars" from this private dictionary and nulling the cached carPrefabs makes the
        // next GetRandomCar load from an empty folder.
        var folders = (Dictionary<string, List<UnityEngine.Object>>)typeof(Resources).GetField("folders", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        FieldInfo cached = typeof(Airport).GetField("carPrefabs", BindingFlags.NonPublic | BindingFlags.Static);
        List<UnityEngine.Object> cars = folders["Cars"];
        TextWriter console = Console.Out;
        var log = new StringWriter();
        folders.Remove("Cars");
        cached.SetValue(null, null);
        Console.SetOut(log);
        try
        {
            Assert.ThrowsAny<Exception>(() => airport.GetRandomCar());
            Assert.Contains("Resources/Cars", log.ToString());
            log.GetStringBuilder().Clear();
            // The second call must still throw, but must not log the folder message again.
            Assert.ThrowsAny<Exception>(() => airport.GetRandomCar());
            Assert.DoesNotContain("Resources/Cars", log.ToString());
        }
        finally
        {
            Console.SetOut(console);
            folders["Cars"] = cars;
            // Nulling the cache again makes the next fill reload from the restored folder.
            cached.SetValue(null, null);
        }
    }
}

public class MissionRules
{
    [Fact]
    public void FewerThanTwoAirportsMakeNoRoute()
    {
        // With one airport there is no route, which both indices report as -1.
        var mission = new Mission(1);
        mission.GenerateMission();
        Assert.Equal(-1, mission.startPointIndex);
        Assert.Equal(-1, mission.finishPointIndex);
    }
}
