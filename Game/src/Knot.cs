/*
 * Stores one spline knot: its position, a cached distance from the start where -1 means not yet
 * computed, and eleven subknots.
 */
using UnityEngine;

[System.Serializable]
public class Knot {
	public Vector3 position;
	public float distanceFromStart = -1f;
	public CatmullRomSpline.SubKnot[] subKnots = new CatmullRomSpline.SubKnot[11];

	public Knot (Vector3 position) {
		this.position = position;
	}
	
	public void Invalidate ()
	{
		distanceFromStart = -1f;
	}
}
