/*
 * Keeps the first instance across scene loads and starts its audio once, destroys later copies,
 * and resets the time scale to 1 after each level load.
 */
using UnityEngine;

public class DontDestroy : SingletonBehaviour<DontDestroy> {
		
	static bool isPlaying = false;
	
	static bool objCreated = false;    
	void Awake () {
		if (!objCreated) {
			DontDestroyOnLoad(transform.gameObject);
			objCreated = true;
		} else {
			DestroyImmediate(gameObject);
		}
		
		if(!isPlaying)
		{
			audio.Play();
			isPlaying = true;
		}
	}
	
	void OnLevelWasLoaded(){
				Time.timeScale = 1;
	}
}
