/*
 * Controls the menu screens under this object. Start collects the UIScreen children once, hides
 * them, shows Home and registers activity and purchase callbacks with the core object.
 * ToggleScreen is the path for showing or hiding a screen: showing one hides the other visible
 * screens, except those in the target's overdub list. Each frame, CheckKeysInput tracks whether
 * the player uses keys or a joystick, or else a mouse or touch. In key mode it keeps highlight
 * colours and the event system's selection valid. Tap handlers forward to GlobalHelper or the core
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so SharedInstance returns null until this object's Awake has run.
    /// </summary>
    public static UIController instance = null;
    public static UIController SharedInstance() {
        return instance;
    }

    /// <summary>
    /// Filled once in Start, in hierarchy order. Screens added later are never found by
    /// FindScreenById or GetCurrentScreen.
    /// </summary>
    private UIScreen[] screens;
    private GlobalHelper globalHelper;
    
    public Color buttonHighlightedColor;
    /// <summary>
    /// True while the player navigates with keys or a joystick. CheckKeysInput switches it, and
    /// SetButtonsHighlightedColor reads it.
    /// </summary>
    [HideInInspector] public bool keysInput = false;

    void Awake() {
        instance = this;
    }

    //OBTENER PANTALLA VISIBLE ACTUAL
    public UIScreen GetCurrentScreen() {
        // The scan runs from the end, so the visible screen latest in hierarchy order counts as
        // the top one. For example, with Home and Store both visible and Store later, Store is
        // returned.
        for (int i = screens.Length - 1; i >= 0; i--) {
            UIScreen s = screens[i];
            if (s.IsVisible()) {
                return s;
            }
        }
        return null;
    }

    public void ResetAllButtonsHighlightedColor() {
        // Passing true includes inactive buttons, so buttons on hidden screens are reset too.
        Button[] buttons = transform.GetComponentsInChildren<Button>(true);
        foreach (Button buttonController in buttons) {
            // ColorBlock is a struct, so the copy is edited and then assigned back; only the
            // assignment changes the button.
            ColorBlock colors = buttonController.colors;
            colors.highlightedColor = Color.white;
            buttonController.colors = colors;
        }
    }

    public void SetAllButtonsHighlightedColor() {
        Button[] buttons = transform.GetComponentsInChildren<Button>(true);
        foreach (Button buttonController in buttons) {
            ColorBlock colors = buttonController.colors;
            colors.highlightedColor = buttonHighlightedColor;
            buttonController.colors = colors;
        }
    }

    public void SetButtonsHighlightedColor(Button[] buttons) {
        // Skipped in pointer mode, so mouse and touch users keep their current highlight colour.
        if (!keysInput) {
            return;
        }
        foreach (Button buttonController in buttons) {
            ColorBlock colors = buttonController.colors;
            colors.highlightedColor = buttonHighlightedColor;
            buttonController.colors = colors;
        }
    }

    void Start() {
        globalHelper = GlobalHelper.SharedInstance();

        //OBTENER CANVAS
        screens = GetComponentsInChildren<UIScreen>();
        // Key-style highlight colours are applied at launch; CheckKeysInput resets them to white
        // once a mouse or touch is used.
        SetAllButtonsHighlightedColor();

        //APAGAR TODAS LAS PANTALLAS
        foreach (UIScreen screen in screens) {
            // Every screen starts inactive, so the Home toggle below leaves Home as the only shown
            // screen. UIScreen.Toggle reactivates a screen when it is shown.
            screen.gameObject.SetActive(false);
        }

        //ENCENDER PANTALLA INICIAL
        ToggleScreen(GameScreens.Home, true);

        // Get core
        var core = GlobalHelper.getCore ();

        // Activity listener
        Action<bool> activityCallback = delegate (bool hasActivity) {
            if (hasActivity) {
                // While the core object reports activity, the frame rate drops to 10. It returns
                // to GlobalHelper's targetFramerate when the activity ends.
                Application.targetFrameRate = 10;
            } else {
                Application.targetFrameRate = globalHelper.targetFramerate;
            }
        };
        
        core.setActivityCallback(activityCallback);

        // Purchase listener
        var ui = UIController.SharedInstance ();
        // Handles the result of the remove-ads purchase. The RemoveAds screen closes either way;
        // then the Home buttons are updated on success, or an alert is shown on failure.
        Action<bool> purchaseCB = delegate (bool success) {
            ui.ToggleScreen (GameScreens.RemoveAds, false);
            if (success) {
                var homeScreen = ui.FindScreenById (GameScreens.Home);
                var controller = homeScreen.GetComponent<HomeHelper> ();
                controller.UpdateButtonStates (false);
            } else {
                core.showAlert("Error", "Could not complete purchase. Please try again later.", "OK", null, delegate (bool ok) {});
            }
        };
		// Handles the result of an apple purchase from the Store screen. On success the apple
		// labels are refreshed before StoreUI closes the store; on failure StoreUI shows its
		// failure state.
		Action<bool> purchaseOther = delegate (bool success) {
			UIScreen screen = ui.FindScreenById (GameScreens.Store);
			if(success) {
				GlobalHelper.SharedInstance().UpdateAppleLabels();
				screen.GetComponent<StoreUI>().PurchaseSuccess();
			} else {
				screen.GetComponent<StoreUI>().PurchaseFail();
			}
		};

		core.setPurchaseCallback (purchaseCB, purchaseOther);
    }
    
    void Update() {
        CheckKeysInput();
    }

    public UIScreen FindScreenById(GameScreens screenId) {
        foreach (UIScreen screen in screens) {
            if (screen.screenId == screenId) {
                return screen;
            }
        }
        return null;
    }

    //INTERACCIONES
    public void ToggleScreen(GameScreens screenId, bool visible) {
        UIScreen target = FindScreenById(screenId);
        if (target == null) {
            Debug.LogError("Can't find screen with id = " + screenId);
            return;
        }

        // Asking for the state a screen already has does nothing, so no animation replays and no
        // other screen is hidden.
        if (target.IsVisible() == visible) {
            return;
        }

        if (visible) {
            // Only showing hides other screens; hiding one leaves the rest as they are.
            HideVisibleScreens(target.overdub);
        }
        target.Toggle(visible);
    }

    private void HideVisibleScreens(List<GameScreens> except = null) {
        foreach (UIScreen screen in screens) {
            if (screen.IsVisible()) {
                if (except != null && except.Contains(screen.screenId)) {
                    continue;
                }
                screen.Toggle(false);
            }
        }
    }
    
    //principal
    public void TappedPlay() {
        globalHelper.PlaySFX("TapButton");
        globalHelper.PlayGame();
    }

    public void TappedStart() {
        Time.timeScale = 1f;
        globalHelper.GameStart();
    }

    public void TappedTutorialPlay() {
        // Does nothing if no NewTutorial screen exists. Otherwise it hides that screen through
        // Toggle directly, bypassing ToggleScreen, and reports the tutorial finished.
        UIScreen tutorialScreen = FindScreenById(GameScreens.NewTutorial);
        if (tutorialScreen != null) {
            tutorialScreen.Toggle(false);
            GlobalHelper.getCore().tutorialFinished();
        }
    }

    //pause
    public void TappedPause() {
        globalHelper.PlaySFX("TapButton");
        globalHelper.SetPaused(true);
    }

    public void TappedResume() {
        globalHelper.PlaySFX("TapButton");
        // Invoke calls Resume by name 0.1 seconds later, so renaming Resume would silently stop
        // unpausing.
        Invoke("Resume", 0.1f);
    }

    void Resume() {
        globalHelper.SetPaused(false);
    }

    //gameover
    public void TappedRestart() {
        globalHelper.PlaySFX("TapButton");
        globalHelper.GameReStart();
    }

    public void TappedContinue() {
        globalHelper.PlaySFX("TapButton");
        globalHelper.GameContinue();
    }
    
    public void TappedContinueStart() {
        globalHelper.GameContinueStart();
    }

    public void TappedHome() {
        globalHelper.PlaySFX("TapButton");
        globalHelper.BackToHomeScreen();
    }
    
    //botones del home
    public void TappedScores() {
        globalHelper.PlaySFX("TapButton");
        GlobalHelper.getCore().showScores();
    }

    public void TappedAchievements() {
        globalHelper.PlaySFX("TapButton");
        GlobalHelper.getCore().showAchievements(delegate (bool shown) {});
    }

    public void TappedRemoveAds() {
        globalHelper.PlaySFX("TapButton");
        ToggleScreen(GameScreens.RemoveAds, true);
    }
    
    public void TappedSkinStore() {
        globalHelper.PlaySFX("TapButton");
        ToggleScreen(GameScreens.SkinStore, true);
    }
    
    public void TappedStore() {
        globalHelper.PlaySFX("TapButton");
        ToggleScreen(GameScreens.Store, true);
    }

    public void TappedShare() {
        globalHelper.PlaySFX("TapButton");
        GlobalHelper.getCore().share();
    }

    public void TappedMore() {
        globalHelper.PlaySFX("TapButton");
        ToggleScreen(GameScreens.MoreGames, true);
    }
    
    public void TappedMoreClose() {
        SharedInstance().ToggleScreen(GameScreens.MoreGames, false);
    }
    
    public void TappedOpenCosmoRun(){
        GlobalHelper.getCore().openCosmoRun();
    }
    
    public float GetScaleFactor(){
        return transform.localScale.x;
    }
    
    //INTERACCIONES DE TECLAS
	void CheckKeysInput() {
        if (!keysInput) {
            //DETECTAR CUANDO SE USE ALGUNA TECLA
            bool joystickInput = Mathf.Abs(Input.GetAxis("Horizontal")) + Mathf.Abs(Input.GetAxis("Vertical")) > 0;
            if (Input.anyKeyDown || joystickInput) {
                // Key mode starts only when no mouse button is held and the press was not Cancel.
                // On entry, highlights are set and the top screen's first button is selected.
                if (!MouseInput() && !Input.GetButtonDown("Cancel")) {
                    keysInput = true;
                    SetAllButtonsHighlightedColor();
                    if (GetCurrentScreen() != null) {
                        GetCurrentScreen().SetFirstSelectedButton();
                    }
                }
            }
        } else {
            //DETECTAR CUANDO SE USE EL MOUSE O TOQUES
            if (Input.touchCount > 0 || MouseInput()) {
                ResetAllButtonsHighlightedColor();
                keysInput = false;
            }

            //ACTUALIZACION DE UI SELECCIONADO CADA FRAME
            GameObject currentSelectedButton = GlobalHelper.instance.GetEventSystemCurrentSelectedButton();
            // keysInput is checked again because the block above may have just cleared it. If the
            // selected button has become inactive, selection moves to the top screen's first
            // button so keys keep a target.
            if (keysInput && (GetCurrentScreen() != null) && (currentSelectedButton != null) && !currentSelectedButton.activeInHierarchy) {
                GetCurrentScreen().SetFirstSelectedButton();
            }
        }
    }

    bool MouseInput() {
        // True on every frame that any of the three mouse buttons is held, not only on the frame
        // it is pressed.
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2)) {
            return true;
        }
        return false;
    }
}
