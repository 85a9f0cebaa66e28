/*
 * Holds the TV tutorial sprite and the Image that UIScreen swaps it into.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialHelper : MonoBehaviour {
	//States
	public Sprite tutorialTVSprite;

	public Image spriteTarget;
}
