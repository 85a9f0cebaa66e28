/*
 * Shows and charges the price of continuing: applesPrice doubled once per continue already used,
 * recomputed on every enable. With enough apples it spends them and continues; otherwise it opens
 * the store.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveMeButton : MonoBehaviour {

	public int applesPrice;
	public Text applesLabel;

	private int currentApplesPrice;

	void OnEnable () {
		int continuesNumber = GlobalHelper.SharedInstance().gamePlay.GetContinuesNumber();
		currentApplesPrice = applesPrice;
		// For example, a price of 10 after two continues gives 40.
		for (int i = 0; i < continuesNumber; i++) {
			currentApplesPrice *= 2;
		}
		applesLabel.text = currentApplesPrice.ToString();
	}

	public void SaveMe () {
		UIController uiController = UIController.SharedInstance();

		CobraCore.CobraCore core = GlobalHelper.getCore();
		int apples = core.getApples();
		
		if(apples >= currentApplesPrice ){
			core.spendApples(currentApplesPrice);
			uiController.TappedContinue();
			
		}else{
			uiController.TappedStore();
		}
	}
}
