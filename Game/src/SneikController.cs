/*
 * Flies the snake head by integrating its own velocity each frame and steers it by flipping the
 * sideways acceleration on a tap, click or Submit. It ends the game on hitting a Rock or Palm or
 * on leaving the camera trigger. Start hands this transform to the camera follower, applies the
 * current skin to the head, trail and extras, and scales the trail length to the frame rate.
 * Update zeroes the sideways acceleration while Idle and clears the velocity when Stopped; the
 * debug path only fills predicted points for the gizmos.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;

public class SneikController : MonoBehaviour {
	public Vector2 speed;
	public float maxSpeedX = 40f;
	
	private GlobalHelper globalHelper;
	private bool isCollide;
	private int direction = 1;
    public float xSpeedPercent;

	private Vector3 velocity = Vector3.zero;

	private bool preRun = false;

	public bool debugGizmos;
	private Vector3[] futurePositions;

	public Transform SmashEffect;
	public Trail snakeBody;
	public Transform snakeExtras;

	private void Start() {
        globalHelper = GlobalHelper.SharedInstance();

        InitSkin();
            
        // set camera target
        SneikCameraFollow cameraFollow = Camera.main.GetComponent<SneikCameraFollow>();
        if (cameraFollow) {
            cameraFollow.followTarget = transform;
        }

        if (snakeBody){
            // Scales the trail length by the target frame rate: 100 points at 30 fps become 50,
            // and at 120 fps they become 200.
            snakeBody.MaxNumberOfPoints = Mathf.FloorToInt(snakeBody.MaxNumberOfPoints * (Application.targetFrameRate / 60f));
            snakeBody.ClearSystem(true);
        }
	}

	private void InitSkin() {
		SneikSkinManager.Skin currentSneikSkin = SneikSkinManager.SharedInstance().GetCurrentSkin();

		// set head sprite
		transform.GetComponent<SpriteRenderer>().sprite = currentSneikSkin.sprite;
		// set body texture
		snakeBody.TrailData.TrailMaterial.mainTexture = currentSneikSkin.texture;

		//  extras
		foreach (Transform child in snakeExtras) {
			// Switches on each extra whose name equals the skin ide; no extras are switched off
			// here.
			if (child.name == currentSneikSkin.ide){
				child.gameObject.SetActive(true);
			}
		}
	}

	private void Update () {
		// game state
		if (globalHelper.gameState == GlobalHelper.GameStates.Stopped) {
			// Because velocity is cleared, the sideways speed starts again from zero if the state
			// leaves Stopped.
			velocity = Vector3.zero;
			return;
		}

		Vector3 currentSpeed = speed;

		// not active, play mode
		if (globalHelper.gameState == GlobalHelper.GameStates.Idle) {
			// While Idle the snake climbs straight and side input is ignored.
			currentSpeed.x = 0;
		}
		
		ActionController();
		UpdateMovement(currentSpeed);

		// load some positions into collection to draw them
		if (debugGizmos)
			PredictMovement(currentSpeed, 5f);
	}

	/// <summary>
	/// The vertical speed is set outright, while the sideways speed accumulates with no cap. With
	/// speed.x 0.5 at 60 fps, velocity.x changes by 0.5 each frame and keeps growing until the
	/// direction flips. xSpeedPercent rises above 1 once |velocity.x| passes maxSpeedX.
	/// </summary>
	private void UpdateMovement(Vector3 _speed) {
		// Move forward
		velocity.y = _speed.y;
		
		// Move sideways
		velocity.x += direction * _speed.x * 60f * Time.deltaTime;
		
		// Apply motion
		transform.position += (velocity * Time.deltaTime);
		
		// Snake smooth rotation
		transform.rotation = Quaternion.AngleAxis((Mathf.Atan2 (velocity.y, velocity.x) * Mathf.Rad2Deg) - 90f, Vector3.forward);

		// calcualte max speedX move to dim up/down (deep sea) background hue
        xSpeedPercent = Mathf.Abs(velocity.x) / maxSpeedX;
	}
	
	private void PredictMovement(Vector3 _speed, float timeFwd) {

		// A fixed step of about 1/30 s, independent of the real frame time.
		float timeStep = (0.016666668f * 2); // 2 times of Time.fixedDeltaTime (1 / 60)

		// saved values
		float passedTime = 0.0f;
		Vector3 futureVelocity = velocity;
		Vector3 futurePosition = transform.position;
		// The prediction starts by steering opposite the current direction and works on copies, so
		// the real velocity and position are not touched.
		int predDirection = -direction;
		
		// The array is sized only on first use, so later calls with another timeFwd keep the first
		// length.
		if (futurePositions == null)
			futurePositions = new Vector3[Mathf.FloorToInt(timeFwd / timeStep)];
		
		int index = 0;
		while (passedTime < timeFwd) {

			// Move forward
			futureVelocity.y = _speed.y;
			
			// Move sideways
			futureVelocity.x += predDirection * _speed.x * 60f * timeStep;
			
			// change direction of movement each 45 steps
			index = Mathf.FloorToInt((passedTime / timeFwd) * futurePositions.Length);	
			// index stays below the array length because passedTime is below timeFwd inside the
			// loop.
			if (index > 0 && index % 45 == 0) {
				predDirection *= -1;
			}

			// Apply motion
			futurePosition += (futureVelocity * timeStep);
			futurePositions[index] = futurePosition;

			passedTime += timeStep;
		}
	}

	/// <summary>
	/// isCollide lets only the first hit call GameOver; later rocks, palms or camera exits are
	/// ignored.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D other) {
 		if (other.gameObject.tag == "Rock" && !isCollide){
            
			SmashEffect.gameObject.SetActive(true);
			globalHelper.PlaySFX("HitWall");

 			// screen crushing
			globalHelper.GameOver(false);
			isCollide = true;
		}

 		if (other.gameObject.tag == "Palm" && !isCollide){
            
			SmashEffect.gameObject.SetActive(true);
			globalHelper.PlaySFX("HitPalm");

 			// palm crushing
			globalHelper.GameOver(false);
			isCollide = true;
		}
 	}

	private void OnTriggerExit2D(Collider2D other) {
 		if (other.gameObject.tag == "MainCamera" && !isCollide){
            
			SmashEffect.gameObject.SetActive(true);
			globalHelper.PlaySFX("HitWall");

 			// screen crushing
			globalHelper.GameOver(false);
			isCollide = true;
		}
 	}

	private void ActionController() {
    	// Taps steer only while the state is Active, so they are ignored while Idle.
    	if (globalHelper.gameState != GlobalHelper.GameStates.Active || preRun){
			return;
		}
	   		
		bool screenTouch = Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Began);
		bool singleTap = Input.GetMouseButtonDown(0);
		bool spaceTap = Input.GetButtonDown("Submit");
		
		if ( screenTouch || singleTap || spaceTap ) {
			ChangeDirection();
		}
    }

    public void ChangeDirection() {
		// toggle X dir value
		direction *= -1;
    }
	
	void OnDrawGizmos() {
		if (!debugGizmos)
		return;
		
		// is point collection empty
		if (futurePositions == null)
		return;
		
		Gizmos.color = new Color (1f, 1f, 1f, 0.5f);
		
		foreach(var pos in futurePositions) {
			Gizmos.DrawWireSphere(pos, 0.1f);
		}
	}
}
