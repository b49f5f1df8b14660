using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The game's pointer state, which scripts may set to fake a press.
/// </summary>
public class InputHandler {
	public static Vector3 mousePosition;
	public static bool mouseDown;
	public static bool mousePressed;

	/// <summary>
	/// Takes the press from the UI by clearing its selected object.
	/// </summary>
	public static void CancelUIInteraction () {
		if (EventSystem.current) {
			EventSystem.current.SetSelectedGameObject(null);
		}
	}
}
