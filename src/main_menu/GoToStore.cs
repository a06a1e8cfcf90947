using UnityEngine;

public class GoToStore: MenuButton {
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public override void OnTouch ()
	{
		CarInMainMenu.instance.ResetAllCars();
		
		CarInMainMenu.instance.Reset ();
		ItemSelector.ResetPrice();
		// Steps back from any menu but id 0 before the store opens.
		if (MainMenuManager.instance.currentId != 0)
			MainMenuManager.instance.Back ();
		MainMenuManager.instance.ChangeMenu(MainMenuManager.instance.storeId);
	}
}
