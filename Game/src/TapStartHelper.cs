/*
 * Holds references to a tap prompt's animator, its dot images and a remote image.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapStartHelper : MonoBehaviour {
	//States
	public Animator tapAnimator;
	
	public Image[] dots;
	
	public Image remote;
}
