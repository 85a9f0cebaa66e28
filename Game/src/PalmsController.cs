/*
 * Shifts a palm group by a random offset within range each time it is enabled and returns it to
 * the local origin on disable, so offsets don't pile up over reuse. achievementKey is cleared on
 * disable, so a positive key must be set for each use to report when the player touches it.
 */
using UnityEngine;

public class PalmsController : MonoBehaviour {

	public Transform apple;
	public bool showApple;

	public Vector2 range = new Vector2(8,0);

	public int achievementKey;
	
	void OnEnable () {
		float randX = Random.Range(-(range.x * 10), range.x * 10) * 0.1f;
		float randY = Random.Range(-(range.y * 10), range.y * 10) * 0.1f;
		transform.localPosition = new Vector3 (transform.localPosition.x + randX, transform.localPosition.y + randY, transform.localPosition.z);
		if(showApple){
			apple.gameObject.SetActive(true);
		}
	}

	void OnDisable () {
		transform.localPosition = Vector3.zero;
		apple.gameObject.SetActive (false);
		achievementKey = 0;
	}

	void OnTriggerEnter2D(Collider2D other){

		if(achievementKey > 0 && other.gameObject.tag == "Player"){
			GlobalHelper.SharedInstance().ProcessAchievements(achievementKey);
		}
	}
}
