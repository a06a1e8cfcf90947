using UnityEngine;
using System.Collections;

/// <summary>
/// The frame shown briefly over the screen when the player's car is hit.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class HitFrame : SingletonBehaviour<HitFrame>
{
	public float showTime = 0.3f;

	void Start()
	{
		renderer.enabled = false;
	}

	public void ShowHitFrame()
	{
		StopCoroutine("HideHitFrame");
		renderer.enabled = true;
		StartCoroutine("HideHitFrame");
	}

	IEnumerator HideHitFrame()
	{
		yield return new WaitForSeconds(showTime);
		renderer.enabled = false;
	}
}
