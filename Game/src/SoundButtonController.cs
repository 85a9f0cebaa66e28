/*
 * Drives a sound toggle button. On enable it shows the icon for the stored sound setting; on tap
 * it flips that setting in the core object, shows the matching icon and plays a tap sound.
 */
using UnityEngine;
using UnityEngine.UI;
using CobraCore;

public class SoundButtonController : MonoBehaviour {
	public GameObject iconOn;
	public GameObject iconOff;
	
	public Sprite spriteOn;
	public Sprite spriteOff;

	void OnEnable(){
		UpdateSoundIcon(GlobalHelper.getCore().soundEnabled());
	}
	
    /// <summary>
    /// The sprite on this object's Image is swapped only when both sprites are assigned. Otherwise
    /// the two icon objects are switched, so they must be set.
    /// </summary>
    private void UpdateSoundIcon(bool isOn) {
        if (spriteOn != null && spriteOff != null) {
            if (isOn) {
                transform.GetComponent<Image>().sprite = spriteOn;
            } else {
                transform.GetComponent<Image>().sprite = spriteOff;
            }
        } else {
            iconOn.SetActive(isOn);
            iconOff.SetActive(!isOn);
        }
    }

	public void SoundOnOff(){
        CobraCore.CobraCore core = GlobalHelper.getCore();
        bool soundEnabled = core.soundEnabled();
        soundEnabled = !soundEnabled;
        core.setSoundEnabled(soundEnabled);
        GlobalHelper.SharedInstance().SoundManager();
        UpdateSoundIcon(soundEnabled);
        GlobalHelper.SharedInstance().PlaySFX("TapButton");
	}
}
