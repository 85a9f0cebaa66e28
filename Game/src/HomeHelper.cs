/*
 * Sets up the home screen each time it is enabled: it schedules a one-off rating prompt, sets the
 * ads/achievements button from whether ads will show, and hides the share button on TV once
 * GlobalHelper's platform check has answered.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HomeHelper : MonoBehaviour {
  public Animator noAdsAnimator;
  public AdsAchievementsButtonController adsAchievementsController;

  public Image shareButtonImage;
  public Sprite shareIOSSprite;

  bool canHasPurchase = false;
  bool needsRateReminder = true;

  /// <summary>
  /// The flag clears after the 0.5 s wait, and the prompt shows only if the home screen is still
  /// visible at that point.
  /// </summary>
  IEnumerator RateReminderDelayed ()
  {
    yield return new WaitForSeconds(0.5f);

    needsRateReminder = false;

    var homeScreen = GetComponent<UIScreen>();
    var core = GlobalHelper.getCore();

    if (homeScreen && homeScreen.IsVisible()) {
      core.rate();
    }
  }

  void OnEnable ()
  {
    if (needsRateReminder) {
      StartCoroutine(RateReminderDelayed());
    }

    var core = GlobalHelper.getCore();
    canHasPurchase = core.willShowAds();
    UpdateButtonStates(canHasPurchase);

    StopCoroutine(UpdateShareButtonDelayed());
    StartCoroutine(UpdateShareButtonDelayed());
  }

  /// <summary>
  /// Polls every frame until GlobalHelper.isTV is set, then shows the share button only when not on
  /// TV.
  /// </summary>
  IEnumerator UpdateShareButtonDelayed () {
    while (true) {
      var isTV = GlobalHelper.SharedInstance().isTV;

      if (isTV == null) {
        yield return null;
        continue;
      }

      shareButtonImage.gameObject.SetActive(!isTV.Value);

      yield break;
    }
  }

  public void UpdateButtonStates (bool enabled)
  {
    adsAchievementsController.InitButton(enabled);
  }
}
