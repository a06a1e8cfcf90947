/*
 * Single shared explosion effect. PlayHere moves it, plays the final crash sound and starts
 * Update's manual particle simulation. The simulation advances by real time, so it keeps moving
 * under slow motion, at 0.35 × real speed and slowing by 5% each frame.
 */
using UnityEngine;

public class DeadlyExplosion : SingletonBehaviour<DeadlyExplosion>
{
	private bool playing;
	private float t0, dt;
	private float spd = 1;

	public void PlayHere (Vector3 position)
	{
		t0 = Time.realtimeSinceStartup;
		transform.position = position;
		playing = true;
		CarSounds.instance.PlayFinalCrash();
	}

	private void Update ()
	{
		if (!playing) return;
		dt = Time.realtimeSinceStartup - t0;
		t0 = Time.realtimeSinceStartup;
		spd *= 0.95f;
		particleSystem.Simulate (dt * 0.35f * spd, true, false);
	}
}
