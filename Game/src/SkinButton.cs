/*
 * Shows one skin in the store and handles its buttons. On enable it fills in the thumbnail, name
 * and price, and enables a marker for the current, purchased or buyable state. Buying a skin also
 * activates it, and both actions ask ancestors to refresh the store.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinButton : MonoBehaviour {

	[HideInInspector]
	public SneikSkinManager.Skin skin;

	public Text skinText;
	public Text skinPrice;

	public Transform Buy;
	public Transform Active;
	public Transform Purchsed;

	public int order;
	
	void OnEnable () {
		InitButtonUI ();
	}

	void InitButtonUI() {
		transform.GetComponent<Image> ().sprite = skin.thumb;
		// Capitalises the first letter of the id for display; an empty id shows as it is.
		skinText.text = skin.ide == string.Empty ? skin.ide : skin.ide.Substring (0, 1).ToUpper () + skin.ide.Substring (1);
		skinPrice.text = skin.price.ToString();
		// Checks run in priority order, so the current skin shows only Active. An empty id that is
		// neither current nor purchased shows no marker.
		if (SneikSkinManager.SharedInstance ().GetCurrentSkin ().ide == skin.ide) {
			Active.gameObject.SetActive (true);
		} else if(SneikSkinManager.SharedInstance ().CheckIsSkinPurchasedByIde (skin.ide)) {
			Purchsed.gameObject.SetActive (true);
		} else if (skin.ide != string.Empty) {
			Buy.gameObject.SetActive (true);
		}
	}
	
	public void PurchaseSkin() {
		GlobalHelper.SharedInstance ().PlaySFX ("TapButton");
		// On success ActivateSkin runs too, so the tap sound and RefreshSkinStore each happen
		// twice. A false result opens the store screen instead.
		if (SneikSkinManager.SharedInstance ().PurchaseSkin (skin)) {
			GlobalHelper.SharedInstance ().UpdateAppleLabels ();
			ActivateSkin();
			SendMessageUpwards("RefreshSkinStore");
		} else {
			UIController.SharedInstance().ToggleScreen(GameScreens.Store, true);
		}
	}

	public void ActivateSkin() {
		GlobalHelper.SharedInstance ().PlaySFX ("TapButton");
		SneikSkinManager.SharedInstance().SetCurrentSkinByIde(skin.ide);
		GlobalHelper.SharedInstance ().RefreshSkin ();
		SendMessageUpwards ("RefreshSkinStore");
	}
}
