using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The menu scene's controller: which menu (camera id) is on, changes between menus,
/// goes back, opens the coin shop and starts a run.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
	private static MainMenuManager _instance;

	public static MainMenuManager instance
	{
		get { return _instance; }
	}

	// Set when a run is started, so the menu opens on the summary screen after it.
	private static bool runStarted;

	public int currentId;
	public int storeId = 2;
	public int startGameId = 4;
	public string gameLevel = "game";
	public SfpSetPrices storePrices;

	private Stack<int> cameFrom = new Stack<int>();

	void Awake()
	{
		_instance = this;
	}

	IEnumerator Start()
	{
		// after every panel's own Start
		yield return null;
		if (runStarted)
		{
			runStarted = false;
			currentId = CameraManager.instance.summaryScreenId;
			CameraManager.instance.SetupForSummaryScreen();
		}
		else
		{
			currentId = 0;
			CameraManager.instance.SetupForMainMenu();
		}
		EventDispatcherMainMenu.OnUpdate(currentId);
	}

	public void ChangeMenu(int id)
	{
		if (id == startGameId)
		{
			runStarted = true;
			Application.LoadLevel(gameLevel);
			return;
		}
		cameFrom.Push(currentId);
		Open(id);
	}

	public void Back()
	{
		Open(cameFrom.Count > 0 ? cameFrom.Pop() : 0);
	}

	public void GoToStore()
	{
		ChangeMenu(storeId);
	}

	void Open(int id)
	{
		EventDispatcherMainMenu.OnHide(currentId);
		currentId = id;
		CameraManager.instance.ChangeCamera(id);
		EventDispatcherMainMenu.OnShow(id);
		EventDispatcherMainMenu.OnUpdate(id);

		Sparrow sparrow = Sparrow.GetInstance();
		if (id == storeId && storePrices != null && sparrow != null && sparrow.IsBillerReady())
			storePrices.SetPrices();
	}
}
