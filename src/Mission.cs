/*
 * Picks random distinct start and finish airport indices. Both stay -1 when fewer than two
 * airports exist.
 */
using System;
using UnityEngine;

public class Mission
{
	int airportsCount;
	public string[] airportNames = {"Freedom Island", "Green Island", "Long Island"};

	public Mission(int airportsCount)
	{
		this.airportsCount = airportsCount;
		startPointIndex = -1;
		finishPointIndex = -1;

		if (airportsCount < 2)
		{
			Debug.LogError("Аэропортов должно быть больше одного!");
			return;
		}
	}

	public int startPointIndex { get; set; }
	public int finishPointIndex { get; set; }

	public void GenerateMission()
	{
		if(airportsCount < 2) return;
		
		startPointIndex = UnityEngine.Random.Range(0, airportsCount);

		// The guard above stops this redraw loop from spinning forever.
		do
		{
			finishPointIndex = UnityEngine.Random.Range(0, airportsCount);
		}
		while (finishPointIndex == startPointIndex);
	}
}
