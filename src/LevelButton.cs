/*
 * Numbered button for one mission in a list: shows its 1-based number and a lock image, and on
 * click passes its index to the controller set by other code.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
    [HideInInspector]
    public LevelController lc;
    [HideInInspector]
    public int missionIdx;
    [HideInInspector]
    public bool blocked = false;
    [SerializeField]
    private Text text;
    [SerializeField]
    private GameObject blockedImage;

    void Start () {
        text.text = (missionIdx + 1).ToString();
        blockedImage.SetActive(blocked);
    }
	
    public void OnButtonClicked() {
        lc.Mission(missionIdx);
    }
}
