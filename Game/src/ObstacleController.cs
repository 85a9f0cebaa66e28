/*
 * Gives the object a trigger PolygonCollider2D on enable if it has none, so re-enabling never adds
 * a second.
 */
using UnityEngine;

public class ObstacleController : MonoBehaviour {

	void OnEnable () {
		if(!transform.GetComponent<PolygonCollider2D>()){
			PolygonCollider2D c = transform.gameObject.AddComponent<PolygonCollider2D>();
			c.isTrigger = true;
		}
	}
}
