// Plain stand-ins for the ad and analytics services: they log what they are asked and show or send
// nothing.
using UnityEngine;

public class AdsManager
{
    public static readonly AdsManager Instance = new AdsManager();

    public void Show(string placement)
    {
        Debug.Log("Ads: " + placement);
    }
}

public class AnalyticsWizard
{
    public static readonly AnalyticsWizard Instance = new AnalyticsWizard();

    public void StartLevel(int world, int level)
    {
        Debug.Log("Analytics: start " + world + ", " + level);
    }

    public void WinLevel(int level)
    {
        Debug.Log("Analytics: win " + level);
    }

    public void LoseLevel(int level)
    {
        Debug.Log("Analytics: lose " + level);
    }
}
