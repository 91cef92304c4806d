/*
 * Instantiates each listed prefab on Awake and static-batches the new copy.
 */
using UnityEngine;

public class WorldInit : MonoBehaviour 
{
	[SerializeField]
	GameObject[] staticObjectsToInit;

	void Awake () 
	{
		foreach (GameObject g in staticObjectsToInit) 
		{
			StaticBatchingUtility.Combine(Instantiate(g));
		}
	}
}
