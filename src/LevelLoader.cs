using UnityEngine;

public class LevelLoader : MonoBehaviour
{
    /// <summary>
    /// 0 is the mission menu, 1 the game.
    /// </summary>
    public void LoadLevel(int index)
    {
        Application.LoadLevel(index);
    }
}
