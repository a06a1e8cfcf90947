/*
 * While freezeTime is set, holds game time at zero for as long as the object exists: Update
 * remembers the last non-zero timeScale, and OnDestroy restores it. The trigger methods broadcast
 * a confirm or cancel message through every root object's hierarchy, then destroy the dialog.
 */
using UnityEngine;

public class SfDialog : MonoBehaviour
{
	float currentTimescale;
	public bool freezeTime = true;

	void Awake ()
	{
		currentTimescale = Time.timeScale;
	}

	void OnDestroy ()
	{
		if (freezeTime)
		{
			Time.timeScale = currentTimescale;
		}
	}

	void Update ()
	{
		if (freezeTime)
		{
			// Skipping zero keeps this component's own pause from overwriting the saved scale.
			if (Time.timeScale != 0f)
			{
				currentTimescale = Time.timeScale;
			}

			Time.timeScale = 0f;
		}
	}

	void BroadcastMessage (string msg)
	{
		Object[] gameObjects = FindObjectsOfType(typeof(GameObject)) ;
		
		foreach(Object go in gameObjects)
		{
			if(go) 
			{
				if((go as GameObject).transform.parent == null)
				{
					(go as GameObject).BroadcastMessage(msg, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	public virtual void triggerOnSfDialogConfirm ()
	{
		Debug.Log ("triggerOnSfDialogConfirm");
		BroadcastMessage ("OnSfDialogConfirm");
		Destroy (gameObject);
	}
	
	public virtual void triggerOnSfDialogCancel ()
	{
		Debug.Log ("triggerOnSfDialogCancel");
		BroadcastMessage ("OnSfDialogCancel");
		Destroy (gameObject);
	}
}
