/*
 * Carries a boost speed and duration as data only, with no behavior.
 */
using UnityEngine;

public class TrackBoost : MonoBehaviour {

	public float boostSpeed = 16.0f;
	public float boostTime = 10.0f;
}
