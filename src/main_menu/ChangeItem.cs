using UnityEngine;

public class ChangeItem :MenuButton{
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Does nothing here. A touch only plays the click sound from Touchable.
	/// </summary>
	public override void OnTouch ()
	{
	}
	
}
