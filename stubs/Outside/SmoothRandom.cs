// Stands in for Unity Standard Assets' SmoothRandom: a vector that drifts smoothly with time.
using System;
using UnityEngine;

public class SmoothRandom
{
	// Each axis is a sum of sines of unrelated periods, so it wanders in [-1, 1] without jumps.
	public static Vector3 GetVector3(int speed)
	{
		double t = Time.time * speed;
		return new Vector3(Wave(t, 0.0), Wave(t, 2.1), Wave(t, 4.3));
	}

	static float Wave(double t, double phase)
	{
		return (float)(0.5 * Math.Sin(t + phase) + 0.3 * Math.Sin(2.3 * t + 1.7 * phase) + 0.2 * Math.Sin(4.1 * t + 2.9 * phase));
	}
}
