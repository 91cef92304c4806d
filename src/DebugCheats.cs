using System;
using UnityEngine;

/// <summary>
/// The cheat buttons. GameController listens while its scene runs.
/// </summary>
public class DebugCheats : MonoBehaviour
{
    public static event Action OnClearPrefs;
    public static event Action OnWinLevel;

    public void ClearPrefs()
    {
        PlayerPrefs.DeleteAll();

        if (OnClearPrefs != null)
            OnClearPrefs();
    }

    public void WinLevel()
    {
        if (OnWinLevel != null)
            OnWinLevel();
    }
}
