using UnityEngine;

/// <summary>
/// Offers two movement modes chosen by ifKUR: rigidbody velocity, or moving points directly.
/// </summary>
public class SnakeController_old : MonoBehaviour {
	public Transform snakeHead;
	public LineRenderer snakeBody;

	public int elements = 10;
	private float lineWidth = 0.75f;
	private float elHeight = 0.1f;
	private Vector3[] elPositions = new Vector3[1];
	public float speed = 10f;
	private float freeRunSpeed;

	public bool ifKUR;
	public Rigidbody2D headRigidbody;

    private int dirVal = 1;
    private float maxMoveSpeed = 50f;
	private float xMoveSpeed;
	private bool speedMax;
	private Vector3 movez;

    private GlobalHelper globalHelper;
	private Camera mainCamera;

	private bool isSnakeMoving;

	void Start () {
		// Free-run speed is fixed to the forward speed at start; later changes to speed do not
		// affect it.
		freeRunSpeed = speed;
		globalHelper = GlobalHelper.SharedInstance();

		// init
		mainCamera = globalHelper.MainCamera();

		elPositions = new Vector3[elements];
		createSnake();

		// The camera needs a SliderJoint2D; its connected body is the head, so the joint ties the
		// camera to the head.
		mainCamera.gameObject.GetComponent<SliderJoint2D>().connectedBody = headRigidbody;
    }

	private void Update () {
		actionController();
	}

		/// <summary>
		/// The whole step runs on the physics tick.
		/// </summary>
		private void FixedUpdate () {
		harlemSnake();
	}

	void createSnake() {
		snakeBody.SetWidth(lineWidth / 2.5f, lineWidth);
		snakeBody.SetVertexCount(elements);

		for (int i = 0; i < elements; i++) {
			elPositions[i] = new Vector3(0f, (i * elHeight), 0f);
			snakeBody.SetPosition(i, elPositions[i]);
		}

		isSnakeMoving = true;
	}

	private void actionController() {
		// game is not active, play or manual pause
		if (globalHelper.gameState != GlobalHelper.GameStates.Active && globalHelper.gameState != GlobalHelper.GameStates.Idle){
			return;
		}

    	// touch input
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began || Input.GetMouseButtonDown(0)) {
			
			// play mode
			if (globalHelper.gameState == GlobalHelper.GameStates.Idle) {
				globalHelper.gameState = GlobalHelper.GameStates.Active;
				dirVal = 1;
			}else{
				// revert direction
				dirVal *= -1;
			}

			// curve reset, friction
			speedMax = false;
		}
    }

	public void ResumeSnakeMovements() {
		if(!isSnakeMoving) {
			isSnakeMoving = true;
		}
	}

	private void harlemSnake () {
		// not moving or stopped
		if (!isSnakeMoving || globalHelper.gameState == GlobalHelper.GameStates.Stopped) {
			return;
		}
		
		// elements pos from ltr, last is head
		for (int i = 0; i < elements-1; i++){
			elPositions[i] = elPositions[i+1];
			snakeBody.SetPosition(i, elPositions[i]);
		}

        if (!speedMax && Mathf.Abs(xMoveSpeed) > maxMoveSpeed) {
            xMoveSpeed = maxMoveSpeed * dirVal;
			speedMax = true;
		}else if (!speedMax) {
            // Adds dirVal without an xSpeed factor, so sideways speed changes by 1 per tick.
            xMoveSpeed = Mathf.Clamp(xMoveSpeed + dirVal, -maxMoveSpeed, maxMoveSpeed);
        }

        // free push
		if (globalHelper.gameState == GlobalHelper.GameStates.Idle) {
			// The free swing threshold here is ±0.5, wider than in the other controllers.
			if ((dirVal > 0 && snakeHead.position.x >= 0.5f) || (dirVal < 0 && snakeHead.position.x <= -0.5f)) {
				if (Mathf.Abs(xMoveSpeed) >= freeRunSpeed) {
					xMoveSpeed = freeRunSpeed * dirVal;
					dirVal *= -1;
					speedMax = false;
				}
			}
		}

        // move by x & y
		Vector3 move = new Vector3(xMoveSpeed * Time.fixedDeltaTime, speed * Time.fixedDeltaTime, 0f);

		if (ifKUR) {
			Debug.Log("ifKUR");

        	// elements set in the head
			int _elements = elements-1;
			// Here the rigidbody moves the head and the line point is read back from it
			// afterwards.
			headRigidbody.velocity = new Vector2(xMoveSpeed, speed);
			elPositions[_elements] = snakeHead.position + new Vector3(0f, 0f, 1f);
			snakeBody.SetPosition(_elements, elPositions[_elements]);
	
			// claculate look ahead position in the look dir
			movez = elPositions[_elements] + (new Vector3(xMoveSpeed, speed, 0f) * 5f);
	
			// calculate look dir
			Vector3 diff = movez - snakeHead.position;
			diff.Normalize();
	
			// angle from quaternion
			float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
			
			// rotate snake head
			snakeHead.rotation = Quaternion.Euler(0f, 0f, rot_z - 90f);

		}else {
			
			// move elements set in the head
			int _elements = elements-1;

			// calculated move dir
			movez = elPositions[_elements] + (move * 5f); // 5 px look aheap for head
			elPositions[_elements] += move;
			snakeBody.SetPosition(_elements, elPositions[_elements]);

			// rotate to calculated move dir
			Vector3 diff = movez - snakeHead.position;
			diff.Normalize();
			float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

			// set calculated rotation and position of snake head
			snakeHead.rotation = Quaternion.Euler(0f, 0f, rot_z - 90f);
			// Keeps the head's own z and copies only x and y from the point.
			snakeHead.position = new Vector3(elPositions[_elements].x, elPositions[_elements].y, snakeHead.position.z);


		}
	}
}
