/*
 * Ends the game once when the head enters a Rock or Palm trigger or leaves the MainCamera trigger;
 * isCollide stops repeated GameOver calls.
 */
using UnityEngine;

public class SnakeHead : MonoBehaviour {
	private bool isCollide;

	private void OnTriggerEnter2D(Collider2D other) {
 		if (other.gameObject.tag == "Rock" || other.gameObject.tag == "Palm"){
			if (!isCollide) {
				GlobalHelper.SharedInstance().GameOver(false);
				isCollide = true;
			}
		}
 	}

	private void OnTriggerExit2D(Collider2D other) {
 		if (other.gameObject.tag == "MainCamera"){
			if (!isCollide) {
				GlobalHelper.SharedInstance().GameOver(false);
				isCollide = true;
			}
		}
 	}
}
