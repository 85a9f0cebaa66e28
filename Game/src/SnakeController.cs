using UnityEngine;

/// <summary>
/// Drives the head through Rigidbody2D velocity and makes the line body trail behind it.
/// </summary>
public class SnakeController : MonoBehaviour {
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
	private Vector3 camOffset = Vector3.zero;
	
	private float xMoveSpeed;
	private bool speedMax;
	private Vector3 movez;

	private Camera mainCamera;
	private GlobalHelper globalHelper;
	private Rigidbody2D rigidbody2d;
	private bool isSnakeMoving;

	void Start () {
		globalHelper = GlobalHelper.SharedInstance();

		rigidbody2d = snakeHead.GetComponent<Rigidbody2D>();
		mainCamera = globalHelper.MainCamera();
		
		elPositions = new Vector3[elements];
		CreateSnake();
    }

	private void Update () {
		ActionController();
	}

	private void CreateSnake() {
		snakeBody.SetWidth(lineWidth / 2.5f, lineWidth);
		snakeBody.SetVertexCount(elements);

		for (int i = 0; i < elements; i++) {
			// Laid out top-down: index 0 is highest, e.g. with 10 elements at 0.1 spacing the
			// points run from y=1.0 down to 0.1.
			elPositions[i] = new Vector3(0, ((elements-i) * elHeight), 0f);
			snakeBody.SetPosition(i, elPositions[i]);
		}

		isSnakeMoving = true;
	}
	
    private void ActionController() {
		// game is not active, play or manual pause
		if (globalHelper.gameState != GlobalHelper.GameStates.Active && globalHelper.gameState != GlobalHelper.GameStates.Idle){
			return;
		}

    	// touch input
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began || Input.GetMouseButtonDown(0)) {
			
			// play mode
			if (globalHelper.gameState == GlobalHelper.GameStates.Idle) {
				// The first tap only starts the run and always heads right; it does not flip
				// direction.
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

	void FixedUpdate () {
		// not moving or stopped
		if (!isSnakeMoving || globalHelper.gameState == GlobalHelper.GameStates.Stopped) {
			if (rigidbody2d != null) {
				// Zeroed on every stopped tick so no leftover velocity keeps moving the head.
				rigidbody2d.velocity = Vector2.zero;
			}
			return;
		}

		// only last pos was calculated and save so its propergate to every body element
		Vector3 oldPos = Vector3.zero;

		for (int i = elements-1; i >= 0; i--) {
			Vector3 temp = elPositions[i];

			// Same Vector3.zero sentinel as the body controller; z=1 keeps the body behind the
			// head.
			if (oldPos == Vector3.zero) {
				oldPos = snakeHead.position + new Vector3(0f, 0f, 1f);
			}
			elPositions[i] = oldPos;
			snakeBody.SetPosition(i, elPositions[i]);
			oldPos = temp;
		}

		// Once the speed has been capped, speedMax freezes xMoveSpeed until the next tap clears
		// it.
		if (!speedMax && Mathf.Abs(xMoveSpeed) > maxMoveSpeed) {
			xMoveSpeed = maxMoveSpeed * dirVal;
			speedMax = true;
		}else if (!speedMax) {
			xMoveSpeed = Mathf.Clamp(xMoveSpeed + dirVal * xSpeed, -maxMoveSpeed, maxMoveSpeed);
		}
		
        // free push
		if (globalHelper.gameState == GlobalHelper.GameStates.Idle) {
			// While Idle the head swings back and forth past x=±0.1 on its own, flipping
			// whenever it is at least freeRunSpeed fast.
			if ((dirVal > 0 && snakeHead.position.x >= 0.1f) || (dirVal < 0 && snakeHead.position.x <= -0.1f)) {
				if (Mathf.Abs(xMoveSpeed) >= freeRunSpeed) {
					xMoveSpeed = freeRunSpeed * dirVal;
					dirVal *= -1;
					speedMax = false;
				}
			}
		}

		int _elements = elements-1;
		rigidbody2d.velocity = new Vector2(xMoveSpeed, speed);

		// set snake element (last) to position of head
		elPositions[_elements] = snakeHead.position + new Vector3(0f, 0f, 1f);

		// claculate look ahead position in the look dir
		movez = elPositions[_elements] + new Vector3(xMoveSpeed, speed, 0f) * 5f;

		// calculate look dir
		Vector3 diff = movez - snakeHead.position;
		diff.Normalize();

		// angle from quaternion
		float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
		
		// rotate snake head
		snakeHead.rotation = Quaternion.Euler(0f, 0f, rot_z - 90f);

		// camera follow
		mainCamera.transform.position = new Vector3(mainCamera.transform.position.x, snakeHead.position.y, mainCamera.transform.position.z) + camOffset;
	}
}
