/*
 * On enable, moves this object by a random local offset within plus or minus range on x and y; on
 * disable, puts it back at the local origin.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class WholeController : MonoBehaviour {
	public Vector2 range = new Vector2(8, 0);

	void OnEnable () {
		// The float range is scaled by 10 and the result by 0.1. For example, range.x of 8 picks
		// from -80 to 80 and gives an x offset between -8 and 8.
		float rangeX = Random.Range (-range.x * 10, range.x * 10) * 0.1f;
		float rangeY = Random.Range (-range.y * 10, range.y * 10) * 0.1f;
		transform.localPosition = new Vector3 (transform.localPosition.x + rangeX, transform.localPosition.y + rangeY, transform.localPosition.z);
	}

	void OnDisable () {
		transform.localPosition = Vector3.zero;
	}
}
