/*
 * Builds a scrollable list of skin buttons from the skin manager's array, optionally sorted by
 * price, and keeps the scroll view following the selected button. Start builds the list once, and
 * RefreshSkinStore destroys every child and builds it again. OnEnable starts a coroutine that
 * waits a frame, selects the button marked active and then, every frame, turns the selected
 * button's order into a normalized scroll position. Building and scrolling share lastActiveBtnNum,
 * which is set while building, and lastSelBtnNum, which is set while scrolling and read on the
 * next rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SkinStoreUI : MonoBehaviour {
    public RectTransform skinButton;
    public bool orderByPrice;
    public Button firstSelected;

    /// <summary>
    /// Order of the last skin button seen selected by ScrollPos. It stays -1 until then, so the
    /// highlight colour is only applied on rebuilds that come after a selection.
    /// </summary>
    private int lastSelBtnNum = -1;
	/// <summary>
	/// Child index of the button named ButtonActive, found while building; it stays -1 if no button
	/// has that name.
	/// </summary>
	private int lastActiveBtnNum = -1;

	private void OnEnable() {
		// On the first enable OnEnable runs before Start, so ScrollPos waits one frame before
		// reading the buttons that Start builds.
		StartCoroutine(ScrollPos());
	}
	
	private void Start() {
		InitSkinStoreUI();
	}

	private void SelectActiveSkinButton() {
		// lastActiveBtnNum is used as a child index here, which matches the build order because
		// the buttons are parented in sequence before the spacer.
		GlobalHelper.SharedInstance().SetEventSystemFirstSelectedButton(transform.GetChild(lastActiveBtnNum).transform.GetComponentInChildren<Button>().transform);
	}

	private void InitSkinStoreUI() {
		SneikSkinManager.Skin[] sneikSkins = SneikSkinManager.SharedInstance().skins;

		// order by price or not
		if (orderByPrice) {
			sneikSkins = orderSkinsByPrice(sneikSkins);
		}

		// build menu
		Button[] buttonsList = new Button[sneikSkins.Length];
		int index = 0;
		foreach (var _skin in sneikSkins) {
			RectTransform _skinBtn = Object.Instantiate(skinButton, skinButton.position, skinButton.rotation);
			_skinBtn.SetParent(transform, false);     
			// order is the button's position in the list, after any sorting; ScrollPos reads it
			// back to compute the scroll position.
			_skinBtn.GetComponent<SkinButton>().order = index;
			_skinBtn.GetComponent<SkinButton>().skin = _skin;
			_skinBtn.gameObject.SetActive(true);
			
			// fill buttons list
			buttonsList[index] = _skinBtn.GetComponentInChildren<Button>();

			// last active btn
			if(buttonsList[index].name == "ButtonActive"){
				// If several buttons carry this name, the last one wins.
				lastActiveBtnNum = index;
			}
			index++;
		}

		// set color of highlighted buttons
		if (lastSelBtnNum >= 0) {
			// lastSelBtnNum is only set by ScrollPos, so this is skipped on the first build and
			// runs on later refreshes.
			UIController.SharedInstance().SetButtonsHighlightedColor(buttonsList);
		}

		// add spacer
		GameObject _spacer = new GameObject("_Spacer", typeof(RectTransform));
		// Added after the buttons, so it sits last in the layout and the buttons keep child
		// indices 0 to n-1.
		_spacer.transform.SetParent(transform, false);

		// set vertical navigation
		for (int i = 0; i < buttonsList.Length; i++) {
			if (i > 0) {
            	// Links each button and its predecessor both ways, so up and down walk the list in
            	// order. Navigation is a struct, so it is copied, changed and assigned back.
            	var buttonItemNav = buttonsList[i-1].navigation;
            	buttonItemNav.selectOnDown = buttonsList[i];
            	buttonsList[i-1].navigation = buttonItemNav;

	            var Nav = buttonsList[i].navigation;
		        Nav.selectOnUp = buttonsList[i-1];
	            buttonsList[i].navigation = Nav;
        	}
			else{
                // first point to last
	            var btnFirstSelNav = firstSelected.navigation;
	            // Moving up from the first skin button returns to firstSelected, and moving down
	            // from firstSelected enters the list.
	            btnFirstSelNav.selectOnDown = buttonsList[i];
	            firstSelected.navigation = btnFirstSelNav;

                var Nav = buttonsList[i].navigation;
                Nav.selectOnUp = firstSelected;
                buttonsList[i].navigation = Nav;
			}

			if(lastActiveBtnNum == i){
        		GlobalHelper.SharedInstance().SetEventSystemFirstSelectedButton(buttonsList[i].transform);
			}
       	}
	}

	private IEnumerator ScrollPos() {
		// wait one frame
		yield return null;

		// select active skin button
		SelectActiveSkinButton();

		// get btns count
		float allBtnsCount = (SneikSkinManager.SharedInstance().skins.Length - 1);

		// check if btn is selected
		while(true){
			// Polls once per frame; it stops only when the object is disabled, and OnEnable starts
			// it again.
			yield return null;

			// active module
			if(!GlobalHelper.SharedInstance().IsEventSystemStandaloneModuleActive()){
				continue;
			}
			
			// selected object
			GameObject curSelGameObj = GlobalHelper.SharedInstance().eventSystem.currentSelectedGameObject;

			// object is not the nav button
			if(curSelGameObj == null){
				continue;
			}
			
			// cast to trans
			Transform curSelObj = curSelGameObj.transform;
			
			// skin buttons
			if (curSelObj.parent.name == "Button Skin(Clone)") {
                // Matches by parent name, so firstSelected and any other selection leave the
                // scroll position alone.
                int order = curSelObj.parent.GetComponent<SkinButton>().order;
				// Example: with 5 skins allBtnsCount is 4, so order 0 gives 1 (top), order 2 gives
				// 0.5 and order 4 gives 0 (bottom).
				float perc = 1.0f - (order / allBtnsCount);

				// set position
				transform.GetComponentInParent<ScrollRect>().verticalNormalizedPosition = perc;
				// fill last selected btn
				lastSelBtnNum = order;
			}
		}
	}

	public void TappedSkinStoreClose() {
    	UIController.SharedInstance().ToggleScreen(GameScreens.SkinStore, false);
	}
	
	public void RefreshSkinStore() {
		foreach (Transform child in transform) {
			// Destroy takes effect at the end of the frame, so the old children still exist while
			// InitSkinStoreUI adds the new ones.
			Destroy(child.gameObject);
		}
		InitSkinStoreUI();
	}

	private SneikSkinManager.Skin[] orderSkinsByPrice(SneikSkinManager.Skin[] sneikSkins) {
		// Insertion sort into a new array in which a slot with a null ide counts as empty. Each
		// skin goes before the first placed skin whose price is greater or equal, and the later
		// ones shift right. The shift drops the last slot, which is still empty while the array
		// fills. Equal prices come out in reverse input order. Example prices 30, 10, 20 give
		// [30], then [10,30], then [10,20,30].
		SneikSkinManager.Skin[] orderedSneikSkins = new SneikSkinManager.Skin[sneikSkins.Length];
		foreach(SneikSkinManager.Skin _item in sneikSkins) {
			for (int i = 0; i < orderedSneikSkins.Length; i++) {
				if (orderedSneikSkins[i].ide == null) {
					orderedSneikSkins[i] = _item;
					break;
				}
				if(_item.price <= orderedSneikSkins[i].price) {
					for (int j = orderedSneikSkins.Length-1; j > i;j--) {
						orderedSneikSkins[j] = orderedSneikSkins[j-1];
					}
					orderedSneikSkins[i] = _item;
					break;
				}
			}
		}
		return orderedSneikSkins;
	}
}
