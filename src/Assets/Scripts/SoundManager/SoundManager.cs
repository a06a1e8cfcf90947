using UnityEngine;


public class SoundManager : SingletonBehaviour<SoundManager>
{
    /// <summary>
    /// Public so other scripts can read it from this single manager.
    /// </summary>
    public float volume;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
