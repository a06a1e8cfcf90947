/*
 * In Start, resets this object's local position and rotation, and its scale if asked, but only
 * when the loaded scene is the menu scene named in menuName.
 */
using UnityEngine;

public class ResetTransformInMenu : MonoBehaviour {
	static string menuName = "menju";
	public bool scale = false;
	public bool position = true;
	public bool rotation = true;
	
	
	// Use this for initialization
	void Start () {
		if(Application.loadedLevelName == menuName)
		{
			if(position)
				gameObject.transform.localPosition = Vector3.zero;  
			if(rotation)
				gameObject.transform.localRotation = Quaternion.identity;
			if(scale)
				gameObject.transform.localScale = Vector3.one;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
