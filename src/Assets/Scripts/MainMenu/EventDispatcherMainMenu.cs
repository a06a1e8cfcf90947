/// <summary>
/// Menu events by menu id: panels listen for Show, Hide and EventUpdate of their menu.
/// </summary>
public static class EventDispatcherMainMenu
{
	public delegate void MenuEvent(int id);

	public static event MenuEvent Show;
	public static event MenuEvent Hide;
	public static event MenuEvent EventUpdate;

	public static void OnShow(int id)
	{
		// With no listeners the event is null, so raising it then does nothing.
		if (Show != null)
			Show(id);
	}

	public static void OnHide(int id)
	{
		if (Hide != null)
			Hide(id);
	}

	public static void OnUpdate(int id)
	{
		if (EventUpdate != null)
			EventUpdate(id);
	}
}
