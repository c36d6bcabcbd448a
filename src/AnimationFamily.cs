/*
 * Serializable record linking a clip to the clips allowed to follow it.
 */
using UnityEngine;

[System.Serializable]
public class AnimationFamily
{
	[HideInInspector]
	public string name;
	public AnimationClip thisAnim;

	public AnimationClip[] nextAnim;

	[HideInInspector]
	public bool random;
}
