/*
 * Central singleton MonoBehaviour that runs the game's state machine, score, camera fitting, pause
 * and back-button handling, and passes game events to the CobraCore object. Flow runs Home →
 * PlayGame (Idle, tap-to-start) → GameStart (Active) → GameOver (Stopped) → GameReStart or
 * GameContinue (Idle) → GameStart or GameContinueStart (Active); the Idle and Active checks in
 * those methods stop a tap from skipping a step. Awake sets the static instance and the screen,
 * Start fits the camera and sound and initializes ads, and Update maps the Cancel button onto the
 * current state and screen. Screens switch through UIController, and the friends' best score and
 * the TV flag arrive through asynchronous callbacks that fill fields.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using CobraCore;

public class GlobalHelper : MonoBehaviour {

  public enum GameStates {
    Idle,
    Active,
    Stopped,
    Home
  };

  /// <summary>
  /// Set in Awake, so a reader before this component wakes sees null, and with several instances
  /// the last one to wake wins.
  /// </summary>
  public static GlobalHelper instance = null;

  public MusicController musicController;
  public SoundController soundController;
  public GamePlayController gamePlay;
  [HideInInspector]
  public GameObject snakeHead;

  /// <summary>
  /// Starts at Home; the methods below check and set it to decide which transitions and Cancel
  /// actions apply.
  /// </summary>
  public GameStates gameState = GameStates.Home;
  public int targetFramerate = 60;
  public bool useVSync = true;
  public bool needsTutorial = true;

  /// <summary>
  /// Running score for the current run: cleared by ResetScore, added to by SetScore and handed to
  /// the core as the run result in GameOver.
  /// </summary>
  int score;
  /// <summary>
  /// Camera follow offset as set up in the scene, read once in Start so that each
  /// SetCameraProperties call adds its correction to this base instead of to an already corrected
  /// value.
  /// </summary>
  float initialCamOffset;

  int obstaclesPassed;

  public bool isSquareScreen = false;
  /// <summary>
  /// Stays null until the platform callback in Awake answers; HomeHelper polls it and waits while
  /// it is null.
  /// </summary>
  public bool? isTV = null;

  /* Eventsystem-related code */
  public EventSystem eventSystem {
    get { return EventSystem.current; }
  }

  void Awake ()
  {
    instance = this;

    Application.targetFrameRate = targetFramerate;

    // OUYA / Fire TV specific screen resolution
    if (SystemInfo.deviceModel.Contains("AFTM") || SystemInfo.deviceModel.Contains("OUYA")) {
      Screen.SetResolution(1280, 720, true);
    }

    Screen.fullScreen = false;

    // The callback may run after Awake returns; on TV with a long side over 1920 pixels, e.g.
    // 3840x2160, the resolution drops to 1920x1080 windowed, and Max covers either orientation.
    getCore().isPlatformTV(delegate(bool isTV) {
      this.isTV = isTV;

      if (isTV && Mathf.Max(Screen.width, Screen.height) > 1920) {
        Debug.Log(string.Format("*** Android TV supersize detected, {0}x{1} ({2})",
                                Screen.width, Screen.height, SystemInfo.deviceModel));
        Screen.SetResolution(1920, 1080, false);
      }
    });

    // Only standalone builds start the polling coroutine that keeps the resolution matched to
    // full-screen mode.
    if (getCore().isPlatformStandalone()) {
      StartCoroutine(FullScreenListener());
    }
  }

  public IEnumerator SetTimescaleDelayed (float targetScale, float duration = 0.33f)
  {
    Time.timeScale = targetScale;
    yield break;
  }

  void Start ()
  {
    // Must run before SetCameraProperties, which overwrites offsetY.
    initialCamOffset = Camera.main.GetComponent<SneikCameraFollow>().offsetY;
    SetCameraProperties();
    SoundManager();
    getCore().initAds();
  }

  void OnApplicationPause (bool paused)
  {
    // Leaving the app mid-run pauses it; in any other state nothing changes.
    if (paused == true && gameState == GameStates.Active) {
      SetPaused(true);
    }
  }

  public static CobraCore.CobraCore getCore ()
  {
    return CobraCore.CobraCore.getInstance();
  }

  public static GlobalHelper SharedInstance ()
  {
    return instance;
  }

  public Camera MainCamera ()
  {
    return Camera.main;
  }

  /// <summary>
  /// Fits the orthographic camera to a 0.5625 (9:16 portrait) reference: size becomes 20 * 0.5625 /
  /// aspect, so the visible width stays 22.5 units on any portrait aspect while taller screens see
  /// more height. E.g. aspect 0.5 gives size 22.5, offsetY -2.5 and a 22.5x45 collider.
  /// </summary>
  public void SetCameraProperties ()
  {
    var cam = MainCamera();
    cam.ResetAspect();
    cam.orthographicSize = 20.0f;
    var aspect = cam.aspect;

    var diff = (0.5625f / aspect);
    cam.orthographicSize = 20.0f * diff;
    var offsetY = 20.0f - cam.orthographicSize;

    var size = new Vector2(cam.aspect * cam.orthographicSize * 2.0f, cam.orthographicSize * 2.0f);

    // Landscape: e.g. aspect 1.778 gives size 6.33 and offsetY 13.67 above, then size returns to
    // 20 and offsetY becomes about 5.47; the collider stays 22.5 wide and becomes 40 tall.
    if (aspect > 1.0f) {
      cam.orthographicSize = 20.0f;
      offsetY /= 2.5f;

      size.y = 40.0f;

      isSquareScreen = true;
    }

    // These checks are not exclusive: an aspect in (1.0, 1.05] also passed the landscape branch,
    // so its offsetY is divided by 2.5 and then by 2.
    if (Mathf.Abs(aspect - 1.0f) <= 0.05f) {
      cam.orthographicSize = 20.0f;
      offsetY /= 2.0f;
      isSquareScreen = true;
    }

    // Near 4:3 portrait: aspect 0.75 gives size 15 and offsetY 5 above; here offsetY becomes 2.5
    // and the size 25, while the collider keeps the 22.5x30 computed earlier.
    if (Mathf.Abs(aspect - 0.75f) <= 0.05f) {
      cam.orthographicSize = 25.0f;
      offsetY /= 2.0f;
      isSquareScreen = true;
    }

    var bcol = cam.GetComponent<BoxCollider2D>();
    bcol.size = size;

    // Adding to initialCamOffset instead of the current offset keeps repeated calls, such as from
    // PlayGame, from stacking corrections.
    MainCamera().GetComponent<SneikCameraFollow>().offsetY = initialCamOffset + offsetY;
  }

  public void ShakeScreen ()
  {
    StopCoroutine(ShakeScreenCoroutine());
    StartCoroutine(ShakeScreenCoroutine());
  }

  /// <summary>
  /// Moves the camera's local x and y to random points within shakeAmount of the origin each frame
  /// for shake seconds (0.25 s at decreaseFactor 1), keeping z, then restores the position saved at
  /// the start.
  /// </summary>
  IEnumerator ShakeScreenCoroutine () {
    float shake = 0.25f;
    float shakeAmount = 1.0f;
    float decreaseFactor = 1.0f;

    var camPos = MainCamera().transform.localPosition;

    while (shake > 0) {
      var shakePos = UnityEngine.Random.insideUnitSphere * shakeAmount;
      MainCamera().transform.localPosition = new Vector3(shakePos.x, shakePos.y, MainCamera().transform.localPosition.z);
      shake -= Time.deltaTime * decreaseFactor;

      yield return null;
    }

    MainCamera().transform.localPosition = camPos;
  }

  // Get the snake head transform
  public Transform GetSnakeHead ()
  {
    // Unity's == treats a destroyed object as null, so a destroyed head is looked up again by the
    // "Player" tag; the method returns null when nothing carries that tag.
    if (snakeHead == null) {
      snakeHead = GameObject.FindWithTag("Player");
    }

    if (snakeHead != null) {
      return snakeHead.transform;
    } else {
      return null;
    }
  }

  public void ResetScore ()
  {
    score = 0;
    SetScoreLabels();

    obstaclesPassed = 0;
  }

  // --------------------------------
  // > SCORE
  // --------------------------------
  public void SetScore (int scr)
  {
    // Adds scr to the total instead of replacing it, then refreshes the label.
    score += scr;
    SetScoreLabels();

    if (score == 1) {
      obstaclesPassed++;
    }
  }

  /// <summary>
  /// The apple total is kept by the core, not here; every UIApplesCounter in the scene is refreshed
  /// afterwards.
  /// </summary>
  public void SetAppleScore (int scr)
  {
    var core = getCore();
    core.incrApples(scr);

    UpdateAppleLabels();
  }

  /// <summary>
  /// With a GameOverHelper, the run score is compared with the core's stored best before GameOver
  /// calls setScore, so score &gt; highScore marks a new record; the friends' best is 0 unless a
  /// callback reported one.
  /// </summary>
  void SetScoreLabels (GameOverHelper gameOver = null)
  {
    if (gamePlay.scoreLabel) {
      gamePlay.scoreLabel.text = string.Format("{0}", score);
    }

    if (gameOver != null) {
      var core = getCore();
      int highScore = core.getScore();
      gameOver.UpdateScreen(score, highScore, GetFriendsBestScore(), score > highScore);
    }
  }

  // --------------------------------
  // > GAME
  // --------------------------------
  public void GameStart ()
  {
    // Runs only from Idle (tap-to-start), so a tap while already playing, paused, over or on Home
    // does nothing.
    if (gameState != GameStates.Idle) {
      return;
    }

    musicController.FadeIn();
    ResetScore();
    // Clears the cached friends' score and requests a new one, which may arrive at any time before
    // the game-over screen reads it.
    CheckFriendsBestScore();

    getCore().onGameStart();
    gameState = GameStates.Active;

    UIController.SharedInstance().ToggleScreen(GameScreens.IngameUI, true);
  }

  /// <summary>
  /// Returns to Idle with a new level behind the tap-to-start screen, and GameStart then begins the
  /// run; GameContinue calls gamePlay.Continue instead and leads to GameContinueStart.
  /// </summary>
  public void GameReStart ()
  {
    getCore().onGameStart();
    gamePlay.Restart(new LevelController.CounterData());
    gameState = GameStates.Idle;

    Application.targetFrameRate = targetFramerate;

    UIController.SharedInstance().ToggleScreen(GameScreens.TapToStart, true);
  }

  public void GameContinue ()
  {
    var core = getCore();
    core.hideAds();

    gamePlay.Continue();
    gameState = GameStates.Idle;

    Application.targetFrameRate = targetFramerate;

    UIController.SharedInstance().ToggleScreen(GameScreens.TapToContinue, true);
  }

  /// <summary>
  /// Like GameStart, but it keeps the score and the friends' score, so a continued run counts on
  /// from where it ended.
  /// </summary>
  public void GameContinueStart ()
  {
    if (gameState != GameStates.Idle) {
      return;
    }

    musicController.FadeIn();
    gameState = GameStates.Active;

    UIController.SharedInstance().ToggleScreen(GameScreens.IngameUI, true);
  }

  public void GameOver (bool _override = false) {
    // Without _override only an Active run can end; with it, a caller forces the game-over
    // sequence from any state.
    if (!_override && gameState != GameStates.Active) {
      return;
    }

    ShakeScreen();
    musicController.FadeOut();
    gameState = GameStates.Stopped;

    var core = getCore();
    var ui = UIController.SharedInstance();
    var gameOver = ui.FindScreenById(GameScreens.GameOver).GetComponent<GameOverHelper>();

    SetScoreLabels(gameOver);
    // Stored after the labels so that the comparison above uses the previous best.
    core.setScore(score);

    bool interstitialShouldShow = false;

    // Handle Interstitial ad here
    if (!core.willShowInterstitial()) {
      getCore().onGameEnd();
    } else {
      interstitialShouldShow = true;
    }

    StartCoroutine(ShowGameOverScreen(interstitialShouldShow));
  }

  /// <summary>
  /// Timeline: wait 0.5 s, show the game-over screen; when delayed, wait 0.5 s, call onGameEnd,
  /// wait 0.5 s, open the modal (1.5 s in all); when not delayed, both later waits are zero seconds
  /// and the modal follows the screen.
  /// </summary>
  public IEnumerator ShowGameOverScreen (bool delayed) {
    yield return new WaitForSeconds(0.5f);

    float delay = delayed ? 0.5f : 0;

    var ui = UIController.SharedInstance();
    var gameOver = ui.FindScreenById(GameScreens.GameOver).GetComponent<GameOverHelper>();
    ui.ToggleScreen(GameScreens.GameOver, true);

    yield return new WaitForSeconds(delay);

    if (delayed) {
      getCore().onGameEnd();
    }

    yield return new WaitForSeconds(delay);

    gameOver.ToggleModal(true);
  }

  // --------------------------------
  // > TAP TO START ANIMATION
  // --------------------------------
  public void SetTapStartAnimationVisible (bool visible)
  {
    var ui = UIController.SharedInstance();
    var screen = ui.FindScreenById(GameScreens.TapToStart);
    var tap = screen.GetComponent<TapStartHelper>();
    // The Unity object test skips the call when the TapToStart screen has no TapStartHelper.
    if (tap) {
      tap.tapAnimator.gameObject.SetActive(visible);
    }
  }

  // --------------------------------
  // > PAUSE
  // --------------------------------
  public void SetPaused (bool paused)
  {
    var ui = UIController.SharedInstance();
    ui.ToggleScreen(GameScreens.Pause, paused);

    if (paused) {
      gameState = GameStates.Stopped;
      musicController.FadeOut();
    } else {
      musicController.FadeIn();
      ui.ToggleScreen(GameScreens.IngameUI, true);
      gameState = GameStates.Active;
    }
  }

  // --------------------------------
  // > RESTART
  // --------------------------------
  public void BackToHomeScreen ()
  {
    gameState = GameStates.Home;

    gamePlay.HideTraps();
    gamePlay.ClearScreen();
    UIController.SharedInstance().ToggleScreen(GameScreens.Home, true);
  }
  /// <summary>
  /// Refits the camera, returns to Idle with a new level under the tap-to-start screen, and shows
  /// the tutorial on top only on the first call while needsTutorial is true.
  /// </summary>
  public void PlayGame () {
    SetCameraProperties();
    Application.targetFrameRate = targetFramerate;
    UIController.SharedInstance().ToggleScreen(GameScreens.TapToStart, true);

    getCore().hideAds();

    gameState = GameStates.Idle;
    gamePlay.Restart(new LevelController.CounterData());

    if (needsTutorial) {
      UIController.SharedInstance().ToggleScreen(GameScreens.NewTutorial, true);
      needsTutorial = false;
    }
  }

  // --------------------------------
  // > SOUND
  // --------------------------------
  public void SoundManager ()
  {
    // Reads the stored sound setting, mutes or unmutes both music and effects to match it, and
    // writes the same value back to the core.
    var core = getCore();
    var soundEnabled = core.soundEnabled();

    if (soundEnabled) {
      musicController.Mute(false);
      soundController.Mute(false);
      core.setSoundEnabled(true);
    } else {
      musicController.Mute(true);
      soundController.Mute(true);
      core.setSoundEnabled(false);
    }
  }

  // --------------------------------
  // > SNAKE HEAD
  // --------------------------------
  void SnakeHeadCollider2D (bool status)
  {
    if (GetSnakeHead() == null) return;

    var coll = GetSnakeHead().GetComponent<CircleCollider2D>();
    if (coll != null) {
      coll.enabled = status;
    }
  }

  IEnumerator RestoreTimeScale ()
  {
    do {
      Time.timeScale = Mathf.Clamp(Time.timeScale + 0.01f, 0, 1);
      yield return null;
    } while (Time.timeScale < 1);
  }

  // --------------------------------
  // > ANIMATIONS
  // --------------------------------
  public void WiggleTongue ()
  {
    var anim = GetSnakeHead().GetComponentInChildren<Animator>();
    if (anim) {
      anim.Play(Animator.StringToHash("Snake Tongue Wiggle"), -1, 0.0f);
    }
  }

  // --------------------------------
  // > SFX
  // --------------------------------
  public void PlaySFX (string name)
  {
    soundController.PlaySFX(name);
  }

  // --------------------------------
  // > ACHIEVEMENTS
  // --------------------------------
  public void ProcessAchievements (int key)
  {
    // Keys 1 to 5 map to apple, collision and score achievements; any other key reports nothing.
    switch (key) {
      case 1: {
        getCore().reportAchievement(CobraCore.CobraCore.COREAchievementID.APPLE_1000);
        break;
      }
      case 2: {
        getCore().reportAchievement(CobraCore.CobraCore.COREAchievementID.APPLE_5000);
        break;
      }
      case 3: {
        getCore().reportAchievement(CobraCore.CobraCore.COREAchievementID.APPLE_10000);
        break;
      }
      case 4: {
        getCore().reportAchievement(CobraCore.CobraCore.COREAchievementID.COLLISION_15);
        break;
      }
      case 5: {
        getCore().reportAchievement(CobraCore.CobraCore.COREAchievementID.SCORE_100);
        break;
      }
    }
  }

  void Update ()
  {
    // Cancel is checked in this order: an Active run pauses; the Home screen quits the app in any
    // state; in the Home state the current screen closes; when Stopped, the Store closes and
    // GameOver goes back Home; the tutorial screen acts as if Play was tapped.
    if (Input.GetButtonDown("Cancel")) {
      var ui = UIController.SharedInstance();
      var currentScreen = ui.GetCurrentScreen();

      if (gameState == GameStates.Active) {
        SetPaused(true);
      } else if (currentScreen.screenId == GameScreens.Home) {
        Application.Quit();
      } else if (gameState == GameStates.Home) {
        currentScreen.Toggle(false);
      } else if (gameState == GameStates.Stopped && currentScreen.screenId == GameScreens.Store) {
        currentScreen.Toggle(false);
      } else if (gameState == GameStates.Stopped && currentScreen.screenId == GameScreens.GameOver) {
        BackToHomeScreen();
      } else if (currentScreen.screenId == GameScreens.NewTutorial) {
        ui.TappedTutorialPlay();
      }
    }
  }

  public void RefreshSkin ()
  {
    // Resets the first LevelController found, then has every ColorTintController reload its
    // colors.
    var level = (LevelController)FindObjectOfType(typeof(LevelController));
    level.Reset();

    var colorTinters = (ColorTintController[])FindObjectsOfType(typeof(ColorTintController));
    foreach (ColorTintController ctrl in colorTinters) {
      ctrl.RefreshColors();
    }
  }

  public void UpdateAppleLabels ()
  {
    var ctrs = (UIApplesCounter[])FindObjectsOfType(typeof(UIApplesCounter));
    foreach (UIApplesCounter ctr in ctrs) {
      ctr.UpdateApples();
    }
  }

  // --------------------------------
  // > FRIENDS BEST SCORE
  // --------------------------------
  bool friendsStatus = false;
  int friendsScore = 0;

  public void CheckFriendsBestScore ()
  {
    // Cleared first so that an earlier run's value is not shown if the new request has not
    // answered by game over.
    friendsStatus = false;
    friendsScore = 0;

    getCore().getFriendsBestScore(delegate(int score, bool status) {
      friendsStatus = status;
      friendsScore = score;
    });
  }

  public int GetFriendsBestScore ()
  {
    if (friendsStatus && friendsScore > 0) {
      return friendsScore;
    } else {
      return 0;
    }
  }

  /* ========== Utility methods for EventSystem navigation ========== */

  /* Sets an object as the new selected control on the current event system (if active) */
  public void SetEventSystemFirstSelectedButton(Transform button) {
    // firstSelectedGameObject is always set; the button is selected at once only when the current
    // input module is a StandaloneInputModule.
    eventSystem.firstSelectedGameObject = button.gameObject;

    if (IsEventSystemStandaloneModuleActive()) {
      eventSystem.SetSelectedGameObject(button.gameObject);
    }
  }

  public bool IsEventSystemStandaloneModuleActive() {
    return eventSystem.currentInputModule is StandaloneInputModule;
  }

  public GameObject GetEventSystemCurrentSelectedButton() {
    return eventSystem.currentSelectedGameObject;
  }

  /* ========== Fullscreen checker ========== */
  IEnumerator FullScreenListener() {
    var wasFullScreen = Screen.fullScreen;
    SetMaximumResolution(wasFullScreen);

    while (true) {
      if (wasFullScreen != Screen.fullScreen) {
        SetMaximumResolution(Screen.fullScreen);
      }
      wasFullScreen = Screen.fullScreen;

      yield return new WaitForSeconds(0.25f);
    }
  }

  /// <summary>
  /// Full screen uses the last entry of Screen.resolutions; windowed uses the one before it when
  /// more than two exist, otherwise 1280x720. With five entries, windowed picks index 3. An empty
  /// list leaves the resolution as it is.
  /// </summary>
  void SetMaximumResolution(bool fullScreen) {
    var resolutions = Screen.resolutions;
    if (resolutions.Length > 0) {
      var res = resolutions[resolutions.Length - 1];

      if (!fullScreen) {
        if (resolutions.Length > 2) {
          res = resolutions[resolutions.Length - 2];
        } else {
          res = new Resolution();
          res.width = 1280;
          res.height = 720;
        }
      }

      Screen.SetResolution(res.width, res.height, fullScreen);
    }
  }
}
