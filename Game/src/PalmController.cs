/*
 * Sets a palm's sprite from the current skin. For non-garden palms it enables only the collider
 * child named after the skin id, and SetRandomPosition scatters the palm away from obj.
 */
using UnityEngine;

public class PalmController : MonoBehaviour {

	public Transform obj;

	public bool isGarden;

	public Transform[] colliders;

	public float minDistance = 3f;
	public Vector2 range = new Vector2(8,3);

	void Start () {

		SneikSkinManager.Skin skin = SneikSkinManager.SharedInstance().GetCurrentSkin();
		if (isGarden) {
			transform.GetComponent<SpriteRenderer> ().sprite = skin.obstacles.garden;
		} else {
			transform.GetComponent<SpriteRenderer> ().sprite = skin.obstacles.extra;
			ActivateColliderBySkinIde(skin.ide);
		}
	}
	
	/// <summary>
	/// The range values are floats, so x is uniform over ±range.x, while y is an offset from the
	/// current y, so repeated calls drift. Tries repeat until the spot is minDistance from obj, but
	/// an inactive obj accepts the first try.
	/// </summary>
	public void SetRandomPosition() {

		float randX,randY;
		Vector3 newPos;
		float distance = 0f;
		do {
			randX = Random.Range(-(range.x * 10), range.x * 10) * 0.1f;
			randY = Random.Range(-(range.y * 10), range.y * 10) * 0.1f;
			newPos = new Vector3 (randX, transform.localPosition.y + randY, transform.localPosition.z);

			distance = Vector3.Distance(newPos, obj.localPosition);
		} while(distance < minDistance  && obj.gameObject.activeSelf);

		transform.localPosition = newPos;
	}

	void ActivateColliderBySkinIde(string skinIde) {
		DeactivateAllColliders ();
		foreach (Transform t in colliders) {
			if (t.name == skinIde) {
				t.gameObject.SetActive(true);
			}
		}
	}

	void DeactivateAllColliders() {
		foreach (Transform t in colliders) {
			t.gameObject.SetActive(false);
		}
	}
}
