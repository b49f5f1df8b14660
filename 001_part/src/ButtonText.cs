/*
 * Nudges a child transform by offset while a button is held and moves it back on release.
 */
using UnityEngine;

public class ButtonText : MonoBehaviour {

	public Transform subTransform;

	public void OnPressUp() {
		// The isDown guard keeps repeated or unpaired events from shifting the position more than
		// once.
		if (isDown) {
			subTransform.localPosition -= offset;
			isDown = false;
		}
	}

	public void OnPressDown() {
		if (!isDown) {
			subTransform.localPosition += offset;
			isDown = true;
		}
	}

	private bool isDown;

	public Vector3 offset = new Vector3(0, -0.1f, 0);

}
