/*
 * Makes every child Rigidbody kinematic, inactive ones included, so physics does not move the
 * character.
 */
using UnityEngine;

public class CharSelectPlayer : MonoBehaviour {

	void Awake() {
		Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>(true);
		foreach(Rigidbody body in rigidbodies) {
			body.isKinematic = true;
		}
	}
}
