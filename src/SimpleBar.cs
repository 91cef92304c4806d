/*
 * Exposes two optional images' fill amounts, which read 0 and ignore writes when unassigned; Start
 * empties both.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleBar : MonoBehaviour 
{
	[SerializeField]
	Image fill;

	[SerializeField]
	Image fill2;

	public float Value
	{
		get
		{
			if (fill != null)
				return fill.fillAmount;
			else
				return 0;
		}
		set
		{
			if (fill != null)
				fill.fillAmount = value;
		}
	}

	public float Value2
	{
		get
		{
			if (fill2 != null)
				return fill2.fillAmount;
			else
				return 0;
		}
		set
		{
			if (fill2 != null)
				fill2.fillAmount = value;
		}
	}

	private void Start () 
	{
		if (fill != null)
			fill.fillAmount = 0;

		if (fill2 != null)
			fill2.fillAmount = 0;
	}
}
