using UnityEngine;

/// <summary>
/// A character moved by its velocity; the first one to wake is the main player.
/// </summary>
public class Player : MonoBehaviour {
	public static Player mainPlayer;

	public Transform pivotNode;
	public float targetX;
	public bool dead;
	public float lastCollisionTime;
	public Vector3 velocity;
	public Vector3 slamDir;
	public bool slamming;

	void Awake () {
		if (mainPlayer == null) {
			mainPlayer = this;
		}
	}

	void Update () {
		transform.position += velocity * Time.deltaTime;
	}

	public void StartSlam () {
		slamming = true;
	}

	public void ResetSlam () {
		slamming = false;
	}

	public void Reset () {
		dead = false;
	}

	public void ResetPosition () {
		pivotNode.localPosition = Vector3.zero;
	}
}
