/*
 * Moves a snake drawn by a line renderer from a coroutine that runs once per physics step until
 * the game state is Stopped. Each step shifts the points toward index 0, ramps the sideways speed
 * toward dirVal, advances the last point, then turns and places the head on that point. It also
 * eases the camera toward the tail's height. Space or a tap flips dirVal only while the state is
 * Active.
 */
using System.Collections;
using UnityEngine;

public class SnakeController_new : MonoBehaviour {
	public Transform snakeHead;
	public LineRenderer snakeBody;

	public int elements = 10;
	private float lineWidth = 0.75f;
	private float elHeight = 0.1f;
	private Vector3[] elPositions = new Vector3[1];

	public float speed = 10f;
    private float maxMoveSpeed = 50f;
    private float xSpeed = 1f;

	private int dirVal = 1;

    private float freeRunSpeed = 10f;
	private Vector3 camOffset = new Vector3(0f, 10f, 0f);

	private float dampTime = 0.15f;
	private Vector3 velocity = Vector3.zero;

	private float xMoveSpeed;
	private bool speedMax;
	private Vector3 movez;

	void Start () {
		elPositions = new Vector3[elements];
		createSnake();

		// start snake
		StartCoroutine("harlemSnake");
    }

	void Update () {
		actionController();
	}

	void createSnake() {
		snakeBody.SetWidth(lineWidth / 2.5f, lineWidth);
		snakeBody.SetVertexCount(elements);

		for (int i = 0; i < elements; i++) {
			// Points start stacked upward from the origin at elHeight spacing, so the last index,
			// which is the head, is the highest.
			elPositions[i] = new Vector3(0f, (i * elHeight), 0f);
			snakeBody.SetPosition(i, elPositions[i]);			
		}
	}

	private void actionController() {
     	// game is not active
		if (GlobalHelper.SharedInstance().gameState != GlobalHelper.GameStates.Active) {
			return;
		}

     	// keyboard input
		if (Input.GetKeyDown("space")) {
			dirVal *= -1;
			speedMax = false;
		}
		
     	// touch input
		if (Input.touchCount > 0) {
			if (Input.GetTouch(0).phase == TouchPhase.Began) {
				dirVal *= -1;
				speedMax = false;
			} 
		}
	}

	private IEnumerator harlemSnake() {
		do {
			// elements pos from ltr, last is head
			for (int i = 0; i < elements-1; i++){
				elPositions[i] = elPositions[i+1];
				snakeBody.SetPosition(i, elPositions[i]);
			}

	        if (!speedMax && Mathf.Abs(xMoveSpeed) > maxMoveSpeed) {
	            xMoveSpeed = maxMoveSpeed * dirVal;
				speedMax = true;
			}else if (!speedMax) {
	            // xMoveSpeed moves by xSpeed per step toward dirVal, clamped to ±maxMoveSpeed.
	            // From 0 with dirVal 1 it reaches 50 after 50 steps, and after a flip it takes 100
	            // steps to reach -50.
	            xMoveSpeed = Mathf.Clamp(xMoveSpeed + dirVal * xSpeed, -maxMoveSpeed, maxMoveSpeed);
	        }

	        // free push
			if (GlobalHelper.SharedInstance().gameState == GlobalHelper.GameStates.Idle) {
				if ((dirVal > 0 && snakeHead.position.x >= 0.1f) || (dirVal < 0 && snakeHead.position.x <= -0.1f)) {
					if (Mathf.Abs(xMoveSpeed) >= freeRunSpeed) {
						xMoveSpeed = freeRunSpeed * dirVal;
						dirVal *= -1;
						speedMax = false;
					}
				}
			}

	        // move by x & y
			Vector3 move = new Vector3(xMoveSpeed * Time.fixedDeltaTime, speed * Time.fixedDeltaTime, 0f);

	        // set last element of snakehead
			int _elements = elements-1;

			// calculated move dir
			movez = elPositions[_elements] + (move * 5f); // 5 px look aheap for head
			// Example: with speed 10 and a 0.02 s fixed step the head rises 0.2 per step, and
			// movez lies 1.0 above the point it had before this step.
			elPositions[_elements] += move;
			snakeBody.SetPosition(_elements, elPositions[_elements]);

			// rotate to calculated move dir
			Vector3 diff = movez - snakeHead.position;
			diff.Normalize();
			float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

			// set calculated rotation and position of snake head
			snakeHead.rotation = Quaternion.Euler(0f, 0f, rot_z - 90f);
			snakeHead.position = elPositions[_elements] + new Vector3(0f, 0f, -1f);

            // camera follow
			Vector3 camTargetPos = new Vector3(
				Camera.main.transform.position.x,
				elPositions[0].y,
				Camera.main.transform.position.z);

			// The camera eases toward the tail point's height plus camOffset, 10 units higher.
			// velocity holds SmoothDamp's state between steps, and dampTime sets roughly how long
			// the camera lags.
			Camera.main.transform.position = Vector3.SmoothDamp(
				Camera.main.transform.position,
				camTargetPos + camOffset,
				ref velocity, dampTime);
    
			yield return new WaitForFixedUpdate();
		} while(GlobalHelper.SharedInstance().gameState != GlobalHelper.GameStates.Stopped);
	}
}
