/*
 * Plays crash sounds from the player's position: Start reparents it to the player transform, and
 * each call picks a random source. A final crash stops all normal crashes first.
 */
using UnityEngine;

public class CarSounds : SingletonBehaviour<CarSounds>
{
    public AudioSource[] crashes;
    public AudioSource[] finalCrashes;

    // Use this for initialization
    void Start()
    {
        transform.parent = SingletonBehaviour<GameManager>.instance.playerTransform;
        transform.localPosition = Vector3.zero;
    }

    public void PlayCrash()
    {
        var crash = crashes[GnatMisc.random.Next(crashes.Length)];
        // Pitch varies by up to 10% so repeated crashes sound different.
        crash.pitch = Random.Range(0.9f, 1.1f);
        crash.Play();
    }

    public void PlayFinalCrash()
    {
        foreach (var crash in crashes)
            crash.Stop();
        finalCrashes[GnatMisc.random.Next(finalCrashes.Length)].Play();
    }
}
