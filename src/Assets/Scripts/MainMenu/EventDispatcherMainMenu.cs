using System;

/// <summary>
/// Menu events by menu id: panels listen for Show, Hide and EventUpdate of their menu.
/// Listeners of a scene that is gone are skipped and dropped.
/// </summary>
public static class EventDispatcherMainMenu
{
	public delegate void MenuEvent(int id);

	public static event MenuEvent Show;
	public static event MenuEvent Hide;
	public static event MenuEvent EventUpdate;

	public static void OnShow(int id)
	{
		Raise(ref Show, id);
	}

	public static void OnHide(int id)
	{
		Raise(ref Hide, id);
	}

	public static void OnUpdate(int id)
	{
		Raise(ref EventUpdate, id);
	}

	static void Raise(ref MenuEvent menuEvent, int id)
	{
		if (menuEvent == null)
			return;
		foreach (MenuEvent listener in menuEvent.GetInvocationList())
		{
			UnityEngine.Object target = listener.Target as UnityEngine.Object;
			if (listener.Target is UnityEngine.Object && target == null)
				menuEvent -= listener;
			else
				listener(id);
		}
	}
}
