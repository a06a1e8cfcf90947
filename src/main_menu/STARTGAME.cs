using UnityEngine;

public class STARTGAME : MenuButton {
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public override void OnTouch ()
	{
		// Resets the static loop value before the start-game menu opens.
		LoopedEnviroment.loop = 0.0f;
		MainMenuManager.instance.ChangeMenu(MainMenuManager.instance.startGameId);
	}
}
