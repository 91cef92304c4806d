/*
 * Activate places and shows this marker, which then scales uniformly with distance to an optional
 * player.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour 
{
	float originalScale;
	private Transform player;

	[SerializeField]
	float scaleFactor = 0.1f;

	void Start() 
	{
		originalScale = transform.localScale.x;
	}

	void Update()
	{
		if (player != null) 
		{
			float distance = Vector3.Distance(player.position, transform.position);
			// For example, a start scale of 1 at distance 50 with factor 0.1 gives 1 + 5 = 6.
			float newScale = originalScale + distance * scaleFactor;
			transform.localScale = new Vector3(newScale, newScale, newScale);
		}
	}

	public void Activate(Transform pos, Transform player = null)
	{
		if (pos != null)
		{
			this.player = player;
			transform.position = pos.position;
			gameObject.SetActive(true);
		}
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}
}
