/*
 * Holds only a shared integer, lastRewardDist, readable from anywhere.
 */
using UnityEngine;

public class LevelGenerator : MonoBehaviour {
	public static int lastRewardDist;
}
