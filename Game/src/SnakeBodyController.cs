/*
 * Draws a tapered line that trails a target. Every physics step the stored points shift one slot
 * toward index 0, and the last slot takes the target position plus offset, so the line replays the
 * target's recent path.
 */
using UnityEngine;

public class SnakeBodyController : MonoBehaviour {
	public Transform target;
	public Vector3 offset = new Vector3(0f, 0f, 0f);
	
	public int elements = 10;
	private float lineWidth = 1f;
	private Vector3[] elPositions = new Vector3[1];

	private LineRenderer snakeBody;

	private void Start () {
		snakeBody = transform.GetComponent<LineRenderer>();
		elPositions = new Vector3[elements];
		CreateSnakeBody();
	}

	private void CreateSnakeBody() {
		snakeBody.SetVertexCount(elements);

		for (int i = 0; i < elements; i++) {
			elPositions[i] = target.position + offset;
			snakeBody.SetPosition(i, elPositions[i]);
		}

		snakeBody.SetWidth(lineWidth / 2.5f, lineWidth);
	}

	private void Update () {
	}

	void FixedUpdate() {
		SetBodyElements();
	}

	private void SetBodyElements() {
		Vector3 oldPos = Vector3.zero;

		for (int i = elements-1; i >= 0; i--) {
			Vector3 temp = elPositions[i];

			// A stored point of exactly zero is replaced by the current target position.
			if (oldPos == Vector3.zero) {
				oldPos = target.position + offset;
			}
			elPositions[i] = oldPos;
			snakeBody.SetPosition(i, elPositions[i]);
			oldPos = temp;
		}

		elPositions[elements-1] = target.position + offset;
	}

	void OnDrawGizmos() {
		for (int i = elPositions.Length-1; i >= 0; i--) {
			Gizmos.DrawWireSphere(elPositions[i], 0.05f);
		}
	}
}
