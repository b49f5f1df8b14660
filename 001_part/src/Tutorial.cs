/*
 * Runs the in-game tutorial as a state machine driven by the static state counter, checked once
 * per frame in Update. Each prompt step pauses the game through GameManager.timeScale or
 * Time.timeScale, shows tapUI with an instruction, and advances when the player slams or swipes.
 * Wait steps advance on the player's x or y position. States 8, 9, 10 and 13 have no branch, so
 * the machine idles until OnTrigger or ResetFromDeath sets a later state. The end states disable
 * the component.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour {
	public static Tutorial main;
	/// <summary>
	/// Set to 1 once the quest step (state 7) is completed.
	/// </summary>
	public static int TutorialState = 0;

	public GameObject simpleKid;
	public GameObject piston;
	public GameObject ball;
	public RectTransform tapUI;
	public RectTransform dontTouchUI;
	public Text tutorialText;
	public GameObject[] finalGameObjects;
	public GameObject tapTutorial;
	public GameObject tutorialSlamAngle;
	public WaveSpawner waveSpawner;
	public Spawner balloonSpawner;

	public LineRenderer trajectoryArrow;

	public float swipeXDist = 105f;

	private float timer = 0;

	public static int state;

	public GameObject currentEntity;
	public static bool finished;

	public static int tapType = 0;
	/// <summary>
	/// Tracks the slam-baby prompt: 1 while waiting, 2 once SlamBaby is called, then 3 if the
	/// success animation played or 4 if the prompt was not showing.
	/// </summary>
	static int tutorialUIState = 1;
	float lastFailDist;
	public static float lastSwipeRound;

	public Animator slamBabyUI;

	GameObject duplicateChar;

	float resetPosX = -1;

	public static void SlamBaby() {
		if(tutorialUIState == 1) {
			tutorialUIState = 2;
		}
	}

	void Start () {
		TutorialState = 0;
		main = this;
		finished = false;
		state = 0;
		timer = Time.time + 0.7f;
	}
	
	public void NextState(bool force = false) {
		if (Player.mainPlayer) {
			// Forced advances skip the slam simulation unless the current prompt is a tap (type
			// 0).
			if (tapType == 0 || force) {
				state++;
				if(tapType == 0) {
					// For a tap prompt the current pointer is fed to InputHandler as a held press,
					// so the slam starts from that position.
					InputHandler.mousePosition = Input.mousePosition;
					Player.mainPlayer.StartSlam();
					InputHandler.CancelUIInteraction();
					InputHandler.mouseDown = true;
					InputHandler.mousePressed = true;
				}
			}
		}
	}

	void ShowTapUI(int type = 0, bool setPos = true) {
		tapType = type;
		Vector3 worldTextPos = currentEntity.transform.position;
		// Tap prompts sit at ground height under the entity; swipe prompts sit one unit below it.
		if (type == 0) {
			tutorialText.text = "Tap where to Slam";
			worldTextPos.y = BouncyCastle.main.groundHeight;
		}
		else if (type == 1) {
			tutorialText.text = "Swipe to Double Jump";
			worldTextPos.y--;
		}
		else if (type == 2) {
			tutorialText.text = "Swipe then tap";
		}

		Vector2 canvasPos = UIManager.WorldToCanvasPos(worldTextPos);
		tapUI.GetComponent<CanvasGroup>().interactable = false;
		tapUI.GetComponent<CanvasGroup>().blocksRaycasts = false;
		if (setPos) { 
			tapUI.anchoredPosition = canvasPos;
		}
		tapUI.gameObject.SetActive(true);
		tutorialText.gameObject.SetActive(true);
	}

	void ResumePlay() {
		HideTapUI();
		// Ramps time back from the pause toward UIManager.initialTimeScale using unscaled time,
		// snapping and advancing the state once within 0.02 of it.
		GameManager.timeScale = Mathf.Lerp(Time.timeScale, UIManager.initialTimeScale, Time.unscaledDeltaTime * 2.25f);
		GameManager.timeScale = Mathf.MoveTowards(Time.timeScale, UIManager.initialTimeScale, Time.unscaledDeltaTime * 1.3f);
		if(GameManager.timeScale >= UIManager.initialTimeScale - 0.02f) {
			GameManager.timeScale = UIManager.initialTimeScale;
			state++;
		}
	}

	void HideTapUI () {
		tutorialText.gameObject.SetActive(false);
		tapUI.gameObject.SetActive(false);
		if (trajectoryArrow != null) { 
			trajectoryArrow.gameObject.SetActive(false);
		}
		if (tutorialSlamAngle != null) {
			tutorialSlamAngle.gameObject.SetActive(false);
		}
	}

	public void CloseTapTutorial()
	{
		if (tapTutorial)
		{
			tapTutorial.SetActive(false);
		}
		finished = true;
		state++;
	}

	void DuplicateCharacter() {
		duplicateChar = Instantiate(Player.mainPlayer.pivotNode.gameObject);
		duplicateChar.GetComponentInChildren<Animation>().enabled = true;
		duplicateChar.GetComponentInChildren<Animation>().Play("sideSlamRight");
	}

	public static void Failed() {
		if(main != null) { 
			main.lastFailDist = Player.mainPlayer.transform.position.x;
		}
	}

	public static void OnTrigger(int targetState) {
		// Only moves the state forward, so a trigger for an earlier step never rewinds the
		// tutorial.
		if(state < targetState) {
			state = targetState;
		}
		UIManager.main.gameRoot.GetComponent<Tutorial>().enabled = true;
	}

	public static void ResetFromDeath()
	{
		// When no respawn point is set, the current x becomes one; the player is placed 0.8 to its
		// right and at height 5.5.
		if (main.resetPosX <= 0)
			main.resetPosX = Player.mainPlayer.transform.position.x;

		Player.mainPlayer.transform.position = new Vector3(main.resetPosX + 0.8f, 5.5f, Player.mainPlayer.transform.position.z);
		Player.mainPlayer.ResetSlam();
		Player.mainPlayer.Reset();

		Player.mainPlayer.pivotNode.transform.localScale = Vector3.one;
		Player.mainPlayer.velocity = Vector3.zero;
		Player.mainPlayer.slamDir = Vector3.zero;
		Player.mainPlayer.ResetPosition();
		// Deaths from state 12 onward return to the swipe-then-tap prompt at 14; earlier ones
		// return to the "Tap between blocks" prompt at 5.
		if (state >= 12)
		{
			state = 14;
		}
		else
		{
			state = 5;
		}

		main.enabled = true;
	}

	void Update() {

		if(tutorialUIState == 2) {
			if(slamBabyUI && slamBabyUI.gameObject.activeSelf) { 
				slamBabyUI.Play("TargetBabySuccess");
				tutorialUIState = 3;
			}
			else {
				tutorialUIState = 4;
			}
		}
		if (state == 0 && Time.time > timer) {
			timer = Time.time + 0.4f;
			state++;
			if(currentEntity == null) { 
				currentEntity = Instantiate(simpleKid);
				float xPos = Player.mainPlayer.targetX;
				// Moves the kid 1.7 units toward x = 0 from the player's target, e.g. a target of
				// 2 puts it at 0.3 and -3 puts it at -1.3.
				if(xPos < 0) {
					xPos += 1.7f;
				}
				else {
					xPos -= 1.7f;
				}
				currentEntity.transform.position = new Vector3(xPos, -2f, -8.5f);
			}
		}
		else if (state == 1 && Time.time > timer) {
			// If the kid is already dead the state advances twice, skipping the tap prompt.
			if(currentEntity.GetComponent<Player>().dead) {
				state++;
			}
			finished = true;
			state++;
			GameManager.timeScale = 0;
			Player.mainPlayer.lastCollisionTime = -2;
		}
		else if (state == 2) {
			if(currentEntity.GetComponent<Player>().dead) {
				state++;
			}
			Player.mainPlayer.lastCollisionTime = -2;
			// Reapplied every frame because the prompt stays up until a slam begins.
			Time.timeScale = 0.0f;
			ShowTapUI(0, true);
			tutorialUIState = 1;
			if(slamBabyUI) {
				slamBabyUI.gameObject.SetActive(true);
			}
			Vector3 pos = currentEntity.transform.position;
			pos.y = BouncyCastle.main.groundHeight;
			if(slamBabyUI) { 
				slamBabyUI.transform.localPosition = UIManager.WorldToCanvasPos(pos) + new Vector3(-15f, 38f, 0);
			}
			if (Player.mainPlayer.slamming) {
				state++;
			}
		}
		else if(state == 3 && Time.time > timer){ 
			if(Mathf.Abs(Player.mainPlayer.velocity.x) > 0.2f) {
				Player.mainPlayer.velocity.x = Mathf.Sign(Player.mainPlayer.velocity.x) * 0.2f;
			}
			ResumePlay();
			lastFailDist = Player.mainPlayer.transform.position.x;
		}

		else if (state == 4) {
			// Once x reaches 61, that position becomes the respawn point used by ResetFromDeath.
			if(Player.mainPlayer.transform.position.x >= 61f) {
				resetPosX = Player.mainPlayer.transform.position.x;
				state++;
			}
		}


		else if (state == 5) {
			currentEntity = Player.mainPlayer.gameObject;
			finished = true;
			Player.mainPlayer.lastCollisionTime = -2;
			Time.timeScale = 0.0f;
			ShowTapUI(0, true);
			tutorialText.text = "Tap between blocks";
			tapUI.anchoredPosition = UIManager.WorldToCanvasPos(new Vector3(63f, 0, Player.mainPlayer.transform.position.z));
			if (Player.mainPlayer.slamming) { 
				lastFailDist = Player.mainPlayer.transform.position.x;
				HideTapUI();
				GameManager.timeScale = 1f;
				state++;
			}
		}

		else if (state == 6) {
			// Waits for 31 units of progress past the slam point before starting the tutorial
			// quest 0.1 s later.
			if(Player.mainPlayer.transform.position.x - lastFailDist >= 32f - 1f) {
				resetPosX = -1;
				lastFailDist = Player.mainPlayer.transform.position.x;
				UIManager.main.Invoke("EnableTutorialQuest", 0.1f);
				state++;
			}
		}

		else if (state == 7) {
			// Each 14 units past lastFailDist is one of three quest steps, e.g. 30 units gives
			// (int)(30 / 42 * 3) = 2; at 42 units the quest is done.
			int questProgress = (int)((Player.mainPlayer.transform.position.x - lastFailDist) / 42f * 3);
			if(Quest.CurrentProgress != questProgress) { 
				Quest.SetQuestProgress(questProgress);
			}
			if(questProgress >= 3) {
				LevelGenerator.lastRewardDist = (int)(Player.mainPlayer.transform.position.x - 200f);

				TutorialState = 1;
				// State 10 has no branch, so progress continues only when OnTrigger moves it on.
				state = 10;
			}
		}

		else if (state == 11) {
			if(Player.mainPlayer.transform.position.y > 3f) {
				finished = true;
				currentEntity = Player.mainPlayer.gameObject;
				ShowTapUI(1, true);
				tapUI.GetComponent<Animator>().Play("SwipeUI-Right");
				Player.mainPlayer.lastCollisionTime = -2;
				GameManager.timeScale = 0f;
				state = 12;
			}
		}
		else if (state == 12) {
			if (Player.mainPlayer.slamDir.magnitude > 0) {
				// With tapType 1 the forced NextState only bumps the state to 13, which waits for
				// the next trigger.
				NextState(true);
				HideTapUI();
				GameManager.timeScale = 1f;
			}
		}

		else if (state == 14) {
			// Keeps the first position seen here as the respawn point for deaths in this section.
			if (resetPosX <= 0)
			{
				resetPosX = Player.mainPlayer.transform.position.x;
			}
			if (Player.mainPlayer.transform.position.y > 3f)
			{
				finished = true;
				currentEntity = Player.mainPlayer.gameObject;
				// Keeps the prompt's previous placement when it was already the swipe-then-tap
				// prompt, as after a respawn.
				ShowTapUI(2, tapType != 2);
				tapUI.GetComponent<Animator>().Play("SwipeThenTap2");
				Player.mainPlayer.lastCollisionTime = -2;
				GameManager.timeScale = 0f;
				state = 15;
			}
		}
		else if (state == 15)
		{
			if (Player.mainPlayer.slamDir.magnitude > 0)
			{
				HideTapUI();
				state = 18;
				GameManager.timeScale = 1f;
			}
		}

		else if (state == 16) {
			// The swipe reminder appears only if more than two sessions have passed since
			// lastSwipeRound; otherwise the tutorial ends at once.
			if (UIManager.SessionPlays - lastSwipeRound > 2) {
				finished = true;
				currentEntity = Player.mainPlayer.gameObject;
				ShowTapUI(1, true);
				tapUI.GetComponent<Animator>().Play("SwipeUI-Right");
				Player.mainPlayer.lastCollisionTime = -2;
				GameManager.timeScale = 0f;
				state++;
			}
			else {
				state = 20;
				finished = true;
				enabled = false;
				GameManager.timeScale = 1f;
				Player.mainPlayer.lastCollisionTime = -2;
			}
		}
		else if (state == 17) {
			if (Player.mainPlayer.slamDir.magnitude > 0) {
				state = 20;
				finished = true;
				enabled = false;
				HideTapUI();
				GameManager.timeScale = 1f;
			}
		}

		else if (state == 18) {
			finished = true;
			state++;
		}

		else if (state == 19) {
			// The last step resets the score before the component disables itself.
			UIManager.main.ResetScore();
			finished = true;
			state++;
			enabled = false;
		}

	}

}
