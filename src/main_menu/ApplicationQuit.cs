using UnityEngine;

public class ApplicationQuit : MenuButton {

	private bool iphone=false;
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
		if(iphone == true)
			gameObject.SetActiveRecursively(false);
	}
	
	public override void OnTouch ()
	{
		// Has no effect in the editor, only in a built player.
		Application.Quit();	
	}
}
