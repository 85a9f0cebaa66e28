/*
 * Shows the core object's apple count in this object's Text, refreshed on enable and whenever
 * UpdateApples is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIApplesCounter : MonoBehaviour {
	private void OnEnable(){
		AppleManager();
	}
	
	public void UpdateApples(){
		AppleManager();
	}
	
	private void AppleManager(){
        CobraCore.CobraCore core = GlobalHelper.getCore();
        int apples = core.getApples();
        transform.GetComponent<Text>().text = String.Format("{0}", apples);
	}
}
