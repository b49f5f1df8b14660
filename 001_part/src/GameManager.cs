using UnityEngine;

/// <summary>
/// Holds the game's time scale; setting it also sets Time.timeScale. Initialises the ads at game start.
/// </summary>
public class GameManager : MonoBehaviour {

	static float _timeScale = 1f;

	public static float timeScale {
		get {
			return _timeScale;
		}
		set {
			_timeScale = value;
			Time.timeScale = value;
		}
	}

	void Start () {
		Advert.Init();
	}
}
