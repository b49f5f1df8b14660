/*
 * Makes the Escape key, which Unity also reports for the Android back button, fire the pointer-up
 * handlers of this object's EventTrigger.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BackButton : MonoBehaviour {

	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			PointerEventData pointerEvent = new PointerEventData(EventSystem.current);           
			GetComponent<EventTrigger>().OnPointerUp(pointerEvent);
		}
	}
}
