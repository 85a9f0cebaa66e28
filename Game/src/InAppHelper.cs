/*
 * Drives the remove-ads purchase modal: each action shows the loader first, and the core's
 * asynchronous answers switch it to the purchase buttons with a price or to one of two error
 * states.
 */
using UnityEngine;
using UnityEngine.UI;

public class InAppHelper : MonoBehaviour {

  public RectTransform loader;
  public RectTransform purchaseButtons;
  public RectTransform errorPurchaseDisabled;
  public RectTransform errorPriceFail;

  public Text priceLabel;

  /// <summary>
  /// Shows the given state and hides the other three; a transform outside this set leaves all four
  /// hidden.
  /// </summary>
  public void ShowModalState (RectTransform state)
  {
    state.gameObject.SetActive(true);
    // Set the rest as inactive
    foreach (var otherState in new RectTransform[]{loader, purchaseButtons, errorPriceFail, errorPurchaseDisabled}) {
      if (otherState == state) {
        continue;
      }
      otherState.gameObject.SetActive(false);
    }
  }

  public void CheckCanPurchase ()
  {
    ShowModalState(loader);

    var core = GlobalHelper.getCore();

    // Flow: purchases disabled gives errorPurchaseDisabled, a null price gives errorPriceFail, and
    // otherwise the price fills priceLabel and the buttons show.
    core.canMakePurchase(delegate(bool canPurchase) {
      if (canPurchase) {
        core.getPurchasePrice(delegate(string priceString) {
          if (priceString != null) {
            priceLabel.text = priceString;
            ShowModalState(purchaseButtons);
          } else {
            ShowModalState(errorPriceFail);
          }
        });
      } else {
        ShowModalState(errorPurchaseDisabled);
      }
    });
  }

  public void TappedRemoveAdsClose ()
  {
    var ui = UIController.SharedInstance();
    ui.ToggleScreen(GameScreens.RemoveAds, false);
  }

  /// <summary>
  /// The loader stays up, since nothing here changes the modal state after the purchase call.
  /// </summary>
  public void TappedPurchaseRemoveAds ()
  {
    ShowModalState(loader);

    var core = GlobalHelper.getCore();
    core.makePurchase();
  }

  public void TappedPurchaseRestore ()
  {
    ShowModalState(loader);

    var core = GlobalHelper.getCore();
    core.restorePurchase();
  }

}
