/*
 * Keeps the last instance to wake in main, with a ground height.
 */
using UnityEngine;

public class BouncyCastle : MonoBehaviour {
	public static BouncyCastle main;

	public float groundHeight;

	void Awake () {
		main = this;
	}
}
