using UnityEngine;

public class InputManager : MonoBehaviour 
{
	// Update is called once per frame
	void Update () {
	
	}
}
