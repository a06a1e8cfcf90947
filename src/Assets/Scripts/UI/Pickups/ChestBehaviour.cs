/*
 * A pickup chest that keeps pace with the road. After the first frame it gets a forward kick. Each
 * physics step then pushes its z speed toward the game speed, and the chest is destroyed once it
 * falls 20 units behind the player. Touching an object tagged Player grants nitro, a coin or
 * health depending on type, hides the listed parts, plays the particle effect and destroys the
 * chest a second later.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
public class ChestBehaviour : MonoBehaviour
{
	public enum ChestType { gold, boost, hp };
	public ChestType type;
	public Transform[] thingsToHideUponCollecting;
	public ParticleSystem particle;

	private IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		// The kick is applied one unit above the body, so besides the 50 velocity change forward
		// it also tips the chest.
		rigidbody.AddForceAtPosition(Vector3.forward * 50f, Vector3.up + rigidbody.position, ForceMode.VelocityChange);
	}

	private void FixedUpdate()
	{
		// The push scales with the game speed minus the current z velocity, so a chest already at
		// speed gets almost none. The jitter and the raised point make it wobble.
		rigidbody.AddForceAtPosition((Vector3.forward + Random.insideUnitSphere * 0.35f)*(GameManager.instance.speed-rigidbody.velocity.z), Vector3.up + rigidbody.position, ForceMode.VelocityChange);
		if (rigidbody.position.z < GameManager.instance.playerTransform.position.z - 20)
		{
			Destroy(gameObject);
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (collision.transform.tag == "Player")
		{
			if (type == ChestType.boost)
			{
				GameManager.instance.nitro += 0.25f;
			}
			else if (type == ChestType.gold)
			{
				GameManager.instance.AddCoin();                
			}
			else if (type == ChestType.hp)
			{
				// Health rises by 0.15, capped at π, which the inline note marks as the maximum.
				GameManager.instance.playerHP = Mathf.Clamp(GameManager.instance.playerHP + 0.15f, 0, Mathf.PI); //Mathf.PI == MAX
				GUIStatsController.instance.UpdateHp();
			}
			foreach (var o in thingsToHideUponCollecting)
			{
				o.gameObject.SetActive(false);
			}
			particle.Play();
			Invoke("KillMe", 1f);
		}
	}

	private void KillMe()
	{
		Destroy(gameObject);
	}
}
