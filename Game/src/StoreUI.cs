/*
 * Runs the apple store panel as a set of exclusive states. It shows a loader, asks the core object
 * whether purchases are possible, fetches prices, fills the product buttons, and then shows the
 * store or an error state. A purchase also goes through the core object, and UIController's
 * purchase callback later calls PurchaseSuccess or PurchaseFail.
 */
using System;
using System.Collections.Generic;
using CobraCore;
using NativeComm.components.store;
using UnityEngine;
using UnityEngine.UI;

public class StoreUI : MonoBehaviour {
	//States
	public RectTransform loader;
	public RectTransform store;
	public RectTransform errorPurchaseDisabled;
	public RectTransform errorPriceFail;
	public RectTransform purchaseSuccess;
	public RectTransform purchaseFail;

	//Controls
	public StoreButtonController[] productButtons;

	//States visibleness
	public void ShowModalState(RectTransform state) {
		// The target is activated before the others are turned off. A state outside this list is
		// shown while every listed state is hidden.
		state.gameObject.SetActive(true);
		RectTransform[] rects = {loader, store, errorPriceFail, errorPurchaseDisabled, purchaseFail, purchaseSuccess};
		foreach (RectTransform rt in rects) {
			if (rt == state) {
				continue;
			}
			rt.gameObject.SetActive(false);
		}
	}

	public void CheckCanPurchase() {
		ShowModalState(loader);

		CobraCore.CobraCore core = GlobalHelper.getCore ();

		Action<Boolean> canPurchase = (purchasable) => {
			if (purchasable) {
				Action<Dictionary<string, StoreProduct>> handle = (productDict) => {
					if (productDict != null) {
						foreach (StoreButtonController productButton in productButtons) {
							// Each button's productId must be a key of the returned dictionary;
							// otherwise the indexer throws and the store state is never shown.
							productButton.SetProduct(productDict[productButton.productId]);
						}
						ShowModalState(store);
					} else {
						ShowModalState(errorPriceFail);
					}
				};

				core.getApplesPrices(handle);
			} else {
				ShowModalState(errorPurchaseDisabled);
			}
		};
		core.canMakePurchase(canPurchase);
	}

	//Purchases
	public void PurchaseProduct(StoreProduct product) {
		ShowModalState(loader);
		CobraCore.CobraCore core = GlobalHelper.getCore();
		core.buyApples(product);
	}

	public void PurchaseSuccess() {
		// A completed purchase closes the whole Store screen instead of showing the
		// purchaseSuccess state.
		TappedStoreClose();
	}

	public void PurchaseFail() {
		ShowModalState(purchaseFail);
	}

	//IU
	public void TappedStoreClose() {
		UIController.SharedInstance().ToggleScreen(GameScreens.Store, false);
	}
}
