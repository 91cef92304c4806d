using UnityEngine;

/// <summary>
/// The player's gold and plane choice, kept in PlayerPrefs.
/// </summary>
public class ShopController
{
    private static int scores;

    /// <summary>
    /// Every change is stored under "Scores", so gold earned in a mission outlives the scene.
    /// </summary>
    public static int Scores
    {
        get
        {
            return scores;
        }
        set
        {
            scores = value;
            PlayerPrefs.SetInt("Scores", scores);
        }
    }

    public static void LoadScore()
    {
        scores = PlayerPrefs.GetInt("Scores", 0);
    }

    public static int LoadCurrentPlaneIdx()
    {
        return PlayerPrefs.GetInt("CurrentPlane", 0);
    }

    /// <summary>
    /// The plane's upgrade levels; 0 for a plane never upgraded.
    /// </summary>
    public static void LoadPlaneParameters(int idx, out float speed, out float fuel, out float acceleration)
    {
        speed = PlayerPrefs.GetInt("Plane_" + idx + "_Speed", 0);
        fuel = PlayerPrefs.GetInt("Plane_" + idx + "_Fuel", 0);
        acceleration = PlayerPrefs.GetInt("Plane_" + idx + "_Acceleration", 0);
    }
}
