/*
 * Builds the mission-select list. On first launch it generates random airport routes and saves
 * them in PlayerPrefs. Each launch it then creates one button per stored mission and prepares its
 * text. Mission(idx) saves the chosen index, shows that text and enables Play only when the
 * previous mission has a reward. Start selects the first unfinished mission after Awake.
 */
using UnityEngine.UI;
using UnityEngine;

public class LevelController: MonoBehaviour
{
	[SerializeField]
	GameObject buttonPrefab;

	[SerializeField]
	Transform container;

	[SerializeField]
	Text info;

	[SerializeField]
	GameObject playButton;

	int currentIdx;
	int lastDone;

	string[] missionInfo;

	[SerializeField]
	int missionsNum = 5;

	void Awake()
	{
		// Stored indices are looked up in airportNames, so this count must not exceed that array's
		// length.
		Mission m = new Mission(3/*кол во аэропортов*/);

		// The "Missions" flag makes generation run once, and later launches reuse the saved
		// routes.
		if (!PlayerPrefs.HasKey("Missions"))
		{
			PlayerPrefs.SetInt("Missions", 1);
			
			for (int missionIdx = 0; missionIdx < missionsNum; ++missionIdx)
			{	
				m.GenerateMission();
				PlayerPrefs.SetInt("Mission_" + missionIdx + "_Start", m.startPointIndex);
				PlayerPrefs.SetInt("Mission_" + missionIdx + "_Finish", m.finishPointIndex);
			}
		}

		missionInfo = new string[missionsNum];

		GameObject temp = null;
		lastDone = -1;
		for (int missionIdx = 0; missionIdx < missionsNum; ++missionIdx)
		{
			if (PlayerPrefs.HasKey("Mission_" + missionIdx + "_Start"))
			{
				temp = Instantiate(buttonPrefab);
				temp.transform.SetParent(container, false);
				temp.GetComponent<LevelButton>().missionIdx = missionIdx;
				temp.GetComponent<LevelButton>().lc = this;
				// lastDone is the latest rewarded index seen so far, so rewards on missions 0 and
				// 1 leave mission 2 open and mission 3 blocked.
				temp.GetComponent<LevelButton>().blocked = (lastDone != (missionIdx - 1));

				int startIdx = PlayerPrefs.GetInt("Mission_" + missionIdx + "_Start", 0);
				int finishIdx = PlayerPrefs.GetInt("Mission_" + missionIdx + "_Finish", 0);
				missionInfo[missionIdx] = "Mission: " + (missionIdx + 1) + 
					"\nPoint of departure:\n<color=green>" + m.airportNames[startIdx] + "</color>" +
					"\nPoint of destination:\n<color=green>" + m.airportNames[finishIdx] + "</color>";
				
				if(PlayerPrefs.HasKey("Mission_" + missionIdx + "_Reward"))
				{
					lastDone = missionIdx;
					missionInfo[missionIdx] += "\nEarned: <color=green>" + PlayerPrefs.GetInt("Mission_" + missionIdx + "_Reward", 0) + "</color>";
				}
				else
				{
					// An unfinished route between airports 0 and 1, in either direction, shows 88;
					// any other route shows 87.
					int potentialReward = 87;
					if((startIdx == 0 && finishIdx == 1) || (startIdx == 1 && finishIdx == 0))
					{
						potentialReward = 88;
					}
					
					missionInfo[missionIdx] += "\nMaximum reward: <color=green>" + potentialReward + " gold </color>";
				}
			}
		}

		Debug.Log("Всего миссий: " + missionsNum + ", последняя пройденная: " + (lastDone + 1));
	}

	void Start()
	{
		// This is clamped to the last index, so with all 5 missions done it selects 4.
		Mission(Mathf.Min(lastDone + 1, missionsNum - 1));
	}

	public void Mission(int idx)
	{
		currentIdx = idx;
		PlayerPrefs.SetInt("Mission", currentIdx);
		info.text = missionInfo[idx];

		if (idx == 0 || (PlayerPrefs.HasKey("Mission_" + (idx - 1) + "_Reward")))
		{
			playButton.SetActive(true);
		}
		else
		{
			playButton.SetActive(false);
		}

		Debug.Log("Текущая миссия: " + (currentIdx + 1));
	}
}
