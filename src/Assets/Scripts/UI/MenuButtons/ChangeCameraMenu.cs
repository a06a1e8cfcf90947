/*
 * Menu button that switches the main menu to the screen numbered id when touched; if a menu object
 * is assigned, its id replaces the inspector value in Awake.
 */
using UnityEngine;

public class ChangeCameraMenu : MenuButton
{
	public bool FireAds = false;
	public int id;
	public CameraMenuParametrs menu;

	private void Awake ()
	{
		if (menu)
		{
			id = menu.id;
		}
	}

	protected override void Start ()
	{
		base.Start();
	}

	private void Update ()
	{
	
	}

	public override void OnTouch ()
	{
		MainMenuManager.instance.ChangeMenu (id);
	}
}
