/*
 * Builds, one per frame, an inactive trigger rock for each skin sprite under the left, right and
 * middle holders. On request it enables random rocks to leave a gap of random width, then shifts
 * the whole row sideways within range. InitRock makes one gap between a left and a right rock,
 * while InitRock2x adds a middle rock and two gaps. Deactivate must run between uses, since shifts
 * are added to the current position and only the latest picks are tracked.
 */
using UnityEngine;
using System.Collections;

public class RocksController : MonoBehaviour {

	public Transform emptyObstacle;

	public Transform left;
	public Transform middle;
	public Transform right;

	private Transform[] leftRocks;
	private Transform[] middleRocks;
	private Transform[] rightRocks;

	private Transform leftRock;
	private Transform middleRock;
	private Transform rightRock;

	public Vector2 range = new Vector2(10,0);

	void Start () {
		StartCoroutine (CreateRocksBySkin ());
	}

	/// <summary>
	/// Main sprites are used twice, once for each side, and middle sprites once. Yielding after
	/// each rock spreads the instantiation over frames.
	/// </summary>
	IEnumerator CreateRocksBySkin() {

		SneikSkinManager.Skin skin = SneikSkinManager.SharedInstance ().GetCurrentSkin ();
		Sprite[] mainObstacles = skin.obstacles.main;
		Sprite[] middleObstacles = skin.obstacles.middle;

		foreach (Sprite i in mainObstacles) {
			Transform tmpRock = Instantiate(emptyObstacle, emptyObstacle.position, emptyObstacle.rotation);
			tmpRock.parent = left;
			tmpRock.name = "obstacle";
			tmpRock.GetComponent<SpriteRenderer>().sprite = i;
			
			PolygonCollider2D c = tmpRock.gameObject.AddComponent<PolygonCollider2D>();
			c.isTrigger = true;
			
			tmpRock.gameObject.SetActive(false);
			yield return null;
		}

		foreach (Sprite i in mainObstacles) {
			Transform tmpRock = Instantiate(emptyObstacle, emptyObstacle.position, emptyObstacle.rotation);
			tmpRock.parent = right;
			tmpRock.name = "obstacle";
			tmpRock.GetComponent<SpriteRenderer>().sprite = i;
			
			PolygonCollider2D c = tmpRock.gameObject.AddComponent<PolygonCollider2D>();
			c.isTrigger = true;
			
			tmpRock.gameObject.SetActive(false);
			yield return null;

		}

		foreach (Sprite i in middleObstacles) {
			Transform tmpRock = Instantiate(emptyObstacle, emptyObstacle.position, emptyObstacle.rotation);
			tmpRock.parent = middle;
			tmpRock.name = "obstacle";
			tmpRock.GetComponent<SpriteRenderer>().sprite = i;
			
			PolygonCollider2D c = tmpRock.gameObject.AddComponent<PolygonCollider2D>();
			c.isTrigger = true;
			
			tmpRock.gameObject.SetActive(false);
			yield return null;
		}
	}

	/// <summary>
	/// Caches each holder's children on first use only. GetComponentsInChildren also returns the
	/// holder itself at index 0, which is why picks start at 1. Rocks created after the first call
	/// are never picked, so CreateRocksBySkin must have finished first.
	/// </summary>
	void Init() {
		if (leftRocks == null) {
			leftRocks = left.GetComponentsInChildren<Transform> (true);
		}
		if (rightRocks == null) {
			rightRocks = right.GetComponentsInChildren<Transform> (true);
		}
		if (middleRocks == null) {
			middleRocks = middle.GetComponentsInChildren<Transform> (true);
		}
	}

	public void InitRock(int minHoleSize, int maxHoleSize) {
		
		Init ();

		// Both bounds are ints, so Random.Range excludes the max: sizes 2 and 5 give 2.0 to 4.9 in
		// steps of 0.1.
		float holeSize = Random.Range(minHoleSize*10, maxHoleSize*10) * 0.1f;

		leftRock = leftRocks[Random.Range (1, leftRocks.Length)];
		leftRock.gameObject.SetActive (true);
		float leftRockSizeX = leftRock.GetComponent<SpriteRenderer> ().bounds.size.x;
		// Placing each rock half its width beyond half the hole puts its inner edge at the hole's
		// edge. For a centred, unscaled sprite with hole 3 and width 4, the left rock sits at -3.5
		// with its inner edge at -1.5.
		leftRock.localPosition = new Vector3 (-(holeSize + leftRockSizeX)/2, leftRock.localPosition.y, leftRock.localPosition.z);

		rightRock = rightRocks[Random.Range (1, rightRocks.Length)];
		rightRock.gameObject.SetActive (true);
		float rightRockSizeX = rightRock.GetComponent<SpriteRenderer> ().bounds.size.x;
		rightRock.localPosition = new Vector3 ((holeSize + rightRockSizeX)/2, rightRock.localPosition.y, rightRock.localPosition.z);

		Positioning (holeSize);
	}

	public void InitRock2x(int minHoleSize, int maxHoleSize) {

		Init ();

		float holeSize = Random.Range(minHoleSize*10, maxHoleSize*10) * 0.1f;

		// The middle rock keeps its own position, which is the origin after Deactivate, so both
		// gaps are measured from its edges.
		middleRock = middleRocks[Random.Range (1, middleRocks.Length)];
		middleRock.gameObject.SetActive (true);
		float middleRockSizeX = middleRock.GetComponent<SpriteRenderer> ().bounds.size.x;

		leftRock = leftRocks[Random.Range (1, leftRocks.Length)];
		leftRock.gameObject.SetActive (true);
		float leftRockSizeX = leftRock.GetComponent<SpriteRenderer> ().bounds.size.x;
		// With hole 2, middle width 4 and left width 4, the left rock sits at -6. Its inner edge
		// is at -4 and the middle's edge at -2, leaving a gap of 2.
		leftRock.localPosition = new Vector3 (-(holeSize + (leftRockSizeX + middleRockSizeX)/2), leftRock.localPosition.y, leftRock.localPosition.z);
		
		rightRock = rightRocks[Random.Range (1, rightRocks.Length)];
		rightRock.gameObject.SetActive (true);
		float rightRockSizeX = rightRock.GetComponent<SpriteRenderer> ().bounds.size.x;
		rightRock.localPosition = new Vector3 (holeSize + (rightRockSizeX + middleRockSizeX)/2, rightRock.localPosition.y, rightRock.localPosition.z);
		
		Positioning (holeSize + middleRockSizeX);
	}

	/// <summary>
	/// Shifts the row by at most range.x minus half the whole gap, clamped at 0, so wider gaps move
	/// less. With range.x 10 and a gap of 4, the shift lies within ±8, and a gap over 20 gets no
	/// shift. Here the float overload of Random.Range is used.
	/// </summary>
	void Positioning(float wholeHoleSize) {
		wholeHoleSize /= 2f;
		
		float maxPositionX = range.x - wholeHoleSize;
		maxPositionX = Mathf.Clamp(maxPositionX, 0, range.x);
		
		float maxPositionY = range.y; 
		
		float randX = Random.Range(-(maxPositionX*100), maxPositionX*100) * 0.01f;
		float randY = Random.Range(-(maxPositionY*100 ), maxPositionY*100) * 0.01f;
		
		// The shift is added to the current position, which Deactivate resets to zero.
		transform.localPosition = new Vector3 (transform.localPosition.x + randX, transform.localPosition.y + randY, transform.localPosition.z);
	}

	/// <summary>
	/// Only the latest left, middle and right picks are reset, so calling InitRock twice without
	/// this leaves the earlier rocks enabled.
	/// </summary>
	public void Deactivate() {
		if (leftRock != null) {
			leftRock.localPosition = Vector3.zero;
			leftRock.gameObject.SetActive (false);
		}
		if (middleRock != null) {
			middleRock.localPosition = Vector3.zero;
			middleRock.gameObject.SetActive (false);
		}
		if (rightRock != null) {
			rightRock.localPosition = Vector3.zero;
			rightRock.gameObject.SetActive (false);
		}
		transform.localPosition = Vector3.zero;
	}
}
