using UnityEngine;

/// <summary>
/// One place on the home screen: the remove-ads button while ads are shown, the achievements
/// button once they are removed.
/// </summary>
public class AdsAchievementsButtonController : MonoBehaviour {
    public GameObject removeAdsButton;
    public GameObject achievementsButton;

    public void InitButton(bool adsEnabled) {
        removeAdsButton.SetActive(adsEnabled);
        achievementsButton.SetActive(!adsEnabled);
    }
}
