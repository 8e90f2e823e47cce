/*
 * Serializable inspector settings: an enabled flag, normal and target scales, and a time.
 */
using UnityEngine;

[System.Serializable]
public class ScaleItem{
	public bool enabled;
	public float scaleNormal = 1f;
	public float scaleTo = 1.2f;
	public float time = 0.3f;
}
