/*
 * Runs one animated menu screen. Toggle sets the visible flag and the animator's "visible"
 * parameter. Update then watches the animator until it settles in the Visible or Hidden state, and
 * either makes the screen interactable or deactivates it. Showing a screen runs setup for the
 * store, tutorial and tap screens. Both showing and hiding pass key-navigation selection to the
 * right screen. UIController decides which screens to show and calls Toggle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIScreen : MonoBehaviour {
    public GameScreens screenId;
    /// <summary>
    /// Lists the screens that may stay visible when this one is shown; UIController.ToggleScreen
    /// skips them when hiding the others.
    /// </summary>
    public List<GameScreens> overdub;

	public Transform firstSelected;
	public Transform[] firstSelectedAlternatives;

    private bool visible;

    private Animator animator;
    private CanvasGroup alphaGroup;
    /// <summary>
    /// Hash of the last settled state seen. Starting at Hidden keeps the initial hidden state from
    /// triggering a callback.
    /// </summary>
    private int prevStateHash;

	// Use this for initialization
	void Start () {
        animator = GetComponent<Animator>();
        alphaGroup = GetComponent<CanvasGroup>();
        prevStateHash = Animator.StringToHash("Base Layer.Hidden");
	}
	
	// Update is called once per frame
	void Update () {
        // States seen mid-transition are ignored, so the callback fires only once the animator has
        // settled.
        if (animator.IsInTransition(0)) {
            return;
        }
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

        bool isVisible = stateInfo.IsName("Base Layer.Visible");
        bool isHidden = stateInfo.IsName("Base Layer.Hidden");
        if (isVisible || isHidden) {
            // Fires once per change of settled state, not on every frame the state lasts.
            if (stateInfo.fullPathHash != prevStateHash) {
                prevStateHash = stateInfo.fullPathHash;
                DidEndTransitionToState(stateInfo.IsName("Visible"));
            }
        }
	}

    private void UpdateAnimator() {
        animator.SetBool("visible", visible);
    }

    private void DidEndTransitionToState(bool visible) {
        if (visible) {
            SetInteractable(true);
        } else {
			if (screenId == GameScreens.GameOver) {
				var controller = GetComponent<GameOverHelper> ();
				controller.ToggleModal (false);
			}
            // Deactivating here stops Update until Toggle(true) reactivates the object.
            this.gameObject.SetActive(false);
        }
    }

    public bool IsVisible() {
        return visible;
    }

    public void Toggle(bool visible) {
        if (visible) {
            // The object is activated first so that its Update and animator run during the show
            // animation.
            this.gameObject.SetActive(true);
            if (screenId == GameScreens.RemoveAds) {
				var handler = GetComponent<InAppHelper>();
				handler.CheckCanPurchase();
            }
		    if (screenId == GameScreens.Store) {
			    var handler = GetComponent<StoreUI>();
			    handler.CheckCanPurchase();
		    }
            if (screenId == GameScreens.NewTutorial) {
                // On TV, the tutorial uses its TV sprite and swaps the touch dots for the remote
                // image. TapStartHelper must hold at least two dots.
                if (GlobalHelper.SharedInstance().isTV == true) {
                    var handler = GetComponent<TutorialHelper>(); 
                    var tapHandler = GetComponent<TapStartHelper>();
                    //cambiar diagramacion de tutorial
                    handler.spriteTarget.sprite = handler.tutorialTVSprite;
                    //apagar toques
                    tapHandler.dots[0].enabled = false;
                    tapHandler.dots[1].enabled = false;
                    //encender remote
                    tapHandler.remote.enabled = true;
                }
            }
            if(screenId == GameScreens.TapToContinue || screenId == GameScreens.TapToStart){
                if (GlobalHelper.SharedInstance().isTV == true) {
                    var tapHandler = GetComponent<TapStartHelper>();
                    //apagar toques
                    tapHandler.dots[0].enabled = false;
                    tapHandler.dots[1].enabled = false;
                    //encender remote
                    tapHandler.remote.enabled = true;
                }
            }
        } else {
            // Hiding removes interaction at once, while showing restores it only when the Visible
            // state is reached.
            SetInteractable(false);
        }
        this.visible = visible;
        UpdateAnimator();

        if (visible) {
            SetFirstSelectedButton();
        } else {
            // The visible flag is already false, so GetCurrentScreen skips this screen and
            // selection moves to the top screen still visible.
            UIScreen activeScreen = UIController.SharedInstance().GetCurrentScreen();
            if (activeScreen != null) {
                activeScreen.SetFirstSelectedButton();
            }
        }

    }

    public void SetInteractable(bool canInteract) {
        alphaGroup.interactable = canInteract;
    }

    //FIRST SELECTED
    public void SetFirstSelectedButton() {
        // Alternatives are tried in array order only when firstSelected is set but inactive. When
        // firstSelected is null, nothing is selected.
        if (firstSelected != null) {
            if (firstSelected.gameObject.activeInHierarchy) {
                GlobalHelper.SharedInstance().SetEventSystemFirstSelectedButton(firstSelected);
            } else {
                foreach (var firstSelectedAlternative in firstSelectedAlternatives) {
                    if (firstSelectedAlternative.gameObject.activeInHierarchy) {
                        GlobalHelper.SharedInstance().SetEventSystemFirstSelectedButton(firstSelectedAlternative);
                        break;
                    }
                }
            }
        }
    }
}
