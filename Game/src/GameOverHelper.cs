using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game over screen: this run's score, the best score with a new-record badge, the best
/// score among friends when there is one, and the continue modal.
/// </summary>
public class GameOverHelper : MonoBehaviour {
    public Text scoreLabel;
    public Text bestLabel;
    public Text friendsBestLabel;
    public GameObject newRecord;
    public GameObject modal;

    public void UpdateScreen(int score, int best, int friendsBest, bool isNewRecord) {
        scoreLabel.text = score.ToString();
        bestLabel.text = Mathf.Max(score, best).ToString();
        newRecord.SetActive(isNewRecord);
        friendsBestLabel.text = friendsBest.ToString();
        friendsBestLabel.gameObject.SetActive(friendsBest > 0);
    }

    public void ToggleModal(bool visible) {
        modal.SetActive(visible);
    }
}
