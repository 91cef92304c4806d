using System;
using UnityEngine;

/// <summary>
/// Loads the player's saved data in the menu scene, then tells its listeners that loading has ended.
/// </summary>
public class RoadData : MonoBehaviour
{
    private static event Action<bool> onLoad;
    private static bool loaded;

    public static void AddOnLoadListener(Action<bool> listener)
    {
        onLoad += listener;

        // Unity sets no order among one scene's Starts, so a late listener is told at once.
        if (loaded)
            listener(true);
    }

    public static void RemoveOnLoadListener(Action<bool> listener)
    {
        onLoad -= listener;
    }

    void Awake()
    {
        loaded = false;
    }

    void Start()
    {
        ShopController.LoadScore();

        loaded = true;
        if (onLoad != null)
            onLoad(true);
    }
}
