using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's canvas: maps world positions onto it and holds the score and the tutorial quest.
/// </summary>
public class UIManager : MonoBehaviour {
	public static UIManager main;
	public static float initialTimeScale = 1f;
	public static int SessionPlays;

	public RectTransform canvasRect;
	public GameObject gameRoot;
	public GameObject tutorialQuest;
	public Text scoreText;

	void Awake () {
		main = this;
		initialTimeScale = Time.timeScale;
	}

	void Start () {
		SessionPlays++;
	}

	/// <summary>
	/// Canvas position with the canvas centre at 0, 0.
	/// </summary>
	public static Vector3 WorldToCanvasPos (Vector3 worldPos) {
		Vector3 viewport = Camera.main.WorldToViewportPoint(worldPos);
		Vector2 size = main.canvasRect.sizeDelta;
		return new Vector3((viewport.x - 0.5f) * size.x, (viewport.y - 0.5f) * size.y, 0);
	}

	public void EnableTutorialQuest () {
		tutorialQuest.SetActive(true);
	}

	public void ResetScore () {
		scoreText.text = "0";
	}
}
