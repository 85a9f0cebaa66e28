/*
 * Entering the trigger plays a sound and wiggles the tongue. Leaving it scores one point and sends
 * CountTraps to ancestors such as LevelController.
 */
using UnityEngine;

public class ScoreCount : MonoBehaviour {

	private GlobalHelper globalHelper;

	void Start () {
		globalHelper = GlobalHelper.SharedInstance ();
	}
	
	void OnTriggerEnter2D(Collider2D other){
		if(other.gameObject.tag == "Player"){

			globalHelper.PlaySFX("AddScore");
			globalHelper.WiggleTongue();
		}
	}

	void OnTriggerExit2D(Collider2D other) {
		if(other.gameObject.tag == "Player"){
			globalHelper.SetScore(1);

			transform.SendMessageUpwards("CountTraps");
		}
	}
}
