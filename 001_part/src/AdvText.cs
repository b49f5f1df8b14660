/*
 * Drives a UI Text with three independent effects updated each frame: typewriter-style printing of
 * a target string, a scale-and-colour pulse, and an alpha fade-out. Callers set text through
 * SetText or ReplaceText, or through the text property, which uses the non-clearing path. Update
 * then advances the printing cursor charNum through targetText, while currentText holds what has
 * been printed so far. Bulge and DoFade only arm state (bulgeAmt, fadeStartTime) that Update
 * consumes. Init runs lazily from Start and from the public text methods, so those work before
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdvText : MonoBehaviour {

	public bool incrementalPrinting = false;
	public float printInterval = 0.05f;
	public float maxBulge = 0.4f;
	public float bulgeSpeed = 3;
	public Color bulgeColor = Color.white;
	public float fadeSpeed = 1;

	string currentText = string.Empty;
	string targetText = string.Empty;
	Color baseColor;
	int charNum;
	float lastPrintTime;
	bool textNeedsUpdate;
	float bulgeAmt;
	float bulgeScale = 1;
	public Transform bulgeTransform;
	public float fadeAfter;
	float fadeStartTime;
	
	Vector3 defaultScale;

	public string text {
		get {
			return textComponent.text;
		}
		set {
			SetText(value, false);
		}
	}

	public Color color {
		get {
			return textComponent.color;
		}
		set {
			textComponent.color = value;
		}
	}

	Text textComponent;
	bool initialized = false;

	void Init () {
		if (!initialized) {
			textComponent = GetComponent<Text>();
			if(bulgeTransform == null) {
				bulgeTransform = transform;
			}
			defaultScale = bulgeTransform.localScale;
			baseColor = color;
			initialized = true;
			currentText = textComponent.text;
			targetText = currentText;
			// One past the end keeps the printing loop in Update from appending anything to text
			// that was already on screen.
			charNum = targetText.Length + 1;
		}
	}

	void Start () {
		Init();
	}

	void OnEnable() {
		lastPrintTime = Time.time;
	}

	public void Bulge(bool forceStart = false, float scale = 1f) {
		if(forceStart) {
			// Starting at 2 makes the pulse grow in first: amt = 1 - |1 - bulgeAmt| is 0 at 2,
			// peaks when bulgeAmt is 1, and is 0 again at 0. Otherwise it jumps straight to the
			// peak without restarting a pulse already past it.
			bulgeAmt = 2;
		}
		else {
			bulgeAmt = Mathf.Max(1, bulgeAmt);
		}
		bulgeScale = scale;
	}
	
	void Update() {
		// Drops the white highlighting set by the non-clearing SetText path after one print
		// interval.
		if(textNeedsUpdate && Time.time - lastPrintTime > printInterval) {
			textComponent.text = targetText;
			textNeedsUpdate = false;
		}
		if (bulgeAmt > 0) {
			// With a scale above 1 bulgeAmt is not reduced here, so the pulse holds at its current
			// size.
			if(bulgeScale <= 1f) {
				if(bulgeAmt > 1) {
					// The growing half runs five times faster: with bulgeSpeed 3 at 50 fps
					// bulgeAmt drops 0.3 per frame from 2 to 1 (about 4 frames), then 0.06 per
					// frame back to 0 (about 17 frames).
					bulgeAmt -= Time.deltaTime * bulgeSpeed / bulgeScale * 5f;
				}
				else {
					bulgeAmt -= Time.deltaTime * bulgeSpeed / bulgeScale;
				}
			}
			if (bulgeAmt > 0) { 
				float amt = 1 - Mathf.Abs(1 - bulgeAmt);
				color = Color.Lerp(baseColor, bulgeColor, amt);
				// At the peak, with maxBulge 0.4 and scale 1, the transform is 1.4 times its
				// default scale.
				float localScale = 1 + amt * maxBulge * bulgeScale;
				bulgeTransform.localScale = defaultScale * localScale;
			}
			else {
				color = baseColor;
				bulgeTransform.localScale = defaultScale;
			}
		}
		while (incrementalPrinting && targetText.Length > 0 && Time.time - lastPrintTime > printInterval) {
			// Advancing by whole intervals rather than resetting to Time.time lets a long frame
			// print several characters at once; once every character is printed the loop just
			// catches the clock up.
			lastPrintTime += printInterval;
			if (targetText.Length > charNum) {
				currentText += targetText[charNum];
				charNum++;
				textComponent.text = currentText;
				if (charNum < targetText.Length) {
					// The next unprinted character is shown in opaque white as a preview.
					textComponent.text += "<color=#ffffffff>" + targetText[charNum] + "</color>";
				}
			}
		}
		// A nonzero fadeStartTime marks a fade in progress; after fadeAfter seconds alpha falls by
		// fadeSpeed per second and the fade ends at 0.
		if(fadeStartTime > 0 && Time.time - fadeStartTime > fadeAfter) {
			Color c = textComponent.color;
			c.a -= Time.deltaTime * fadeSpeed;
			if(c.a <= 0) {
				c.a = 0;
				fadeStartTime = 0;
				textComponent.color = c;
			}
			else {
				textComponent.color = c;
			}
		}
	}

	public void DoFade() {
		Init();
		fadeStartTime = Time.time;
		Color c = textComponent.color;
		c.a = 1;
		textComponent.color = c;
	}

	public void ReplaceText(string text) {
		Init();
		currentText = text;
		targetText = text;
		// Setting the cursor to the full length marks the text as already printed.
		charNum = currentText.Length;
		if(textComponent) {
			textComponent.text = text;
		}
	}

	public void SetText(string text, bool clear = true) {
		// Without incremental printing, ReplaceText makes targetText equal text, so the block
		// below is skipped.
		if (!incrementalPrinting) {
			ReplaceText(text);
		}
		Init();
		if (targetText != text) {
			lastPrintTime = Time.time;
			// Clearing restarts printing from the first character; otherwise the new text appears
			// at once with every character that differs from the previous text at the same index
			// tinted white, e.g. "cat" to "car" highlights only the r.
			if (clear) {
				charNum = 0;
				currentText = string.Empty;
				textComponent.text = currentText;
			}
			else {
				string lastText = currentText;
				ReplaceText(text);
				string soFar = string.Empty;
				for (int i = 0; i < currentText.Length; i++) {
					if (i < lastText.Length && currentText[i] == lastText[i]) {
						soFar += currentText[i];
					}
					else {
						soFar += "<color=#ffffffff>" + currentText[i] + "</color>";
					}
				}
				textComponent.text = soFar;
				textNeedsUpdate = true;

			}
			targetText = text;
		}
	}

}
