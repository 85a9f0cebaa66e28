/*
 * Sets up one segment's obstacles. Rock and palms setups first turn every obstacle off and
 * re-enable the collider. The single apple and palm setups only add their object on top of
 * whatever is already active. The position setters move those objects to a given height.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class TrapController : MonoBehaviour {
	public RocksController rocksController;
	public PalmsController palms;
	public AppleController apple;
	public PalmController palm;
	public Transform collider;

	public void InitRandomRock (int minHoleSize, int maxHoleSize) {
		DeactivateAll();
		rocksController.InitRock(minHoleSize, maxHoleSize);
	}

	public void InitRandomRock2x (int minHoleSize, int maxHoleSize) {
		DeactivateAll();
		rocksController.InitRock2x(minHoleSize, maxHoleSize);
	}
	
	/// <summary>
	/// The flags are written before activation, so they are already set when the palms object's
	/// OnEnable runs.
	/// </summary>
	public void InitRandomPalms (bool apple, int achievementKey = 0) {
		DeactivateAll();
		palms.showApple = apple;
		palms.achievementKey = achievementKey;
		palms.gameObject.SetActive(true);
	}

	public void InitRandomApple () {
		apple.gameObject.SetActive(true);
		apple.SetRandomPosition ();
	}

	public void InitRandomAppleAtRange (Vector2 range) {
		apple.gameObject.SetActive(true);
		apple.SetRandomPositionAtRange(range);
	}

	public void SetApplePosition(Vector3 pos) {
		// Only y is taken from pos; x is forced to 0 and the apple keeps its own z.
		apple.transform.localPosition = new Vector3(0, pos.y, apple.transform.localPosition.z);
	}

	public void InitRandomPalm () {
		palm.gameObject.SetActive(true);
		palm.SetRandomPosition ();
	}

	public void SetPalmPosition(Vector3 pos) {
		palm.transform.localPosition = new Vector3(0, pos.y, palm.transform.localPosition.z);
	}

	private void DeactivateAll () {
		rocksController.Deactivate ();
		apple.gameObject.SetActive (false);
		palm.gameObject.SetActive (false);
		palms.gameObject.SetActive (false);
		// Re-enabling the collider here means every rock or palms setup leaves it on, whatever a
		// previous setup did.
		collider.gameObject.SetActive (true);
	}
}
