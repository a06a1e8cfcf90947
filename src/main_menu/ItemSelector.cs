/*
 * Steps through one kind of item for the current menu car and writes that item's price to the
 * static price field, which BuPanel reads to choose between a buy button and an owned label. The
 * direction comes from next, which arrow buttons may set just before calling OnTouch. After each
 * step the addons for the new selector are reset and the current menu is told to refresh.
 */
using UnityEngine;

public class ItemSelector : MenuButton {
	/// <summary>
	/// Shared by all selectors, so the last step sets it; zero is read as already owned.
	/// </summary>
	public static int price=0;
	
	public ItemType type;
	
	public BuPanel buyPanel;
	
	public bool next;
	
	bool startNext;
	
	public static void ResetPrice()
	{
		price = 0;	
	}
	// Use this for initialization
	protected override void Start () {
		base.Start();
		startNext = next;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public override void OnTouch ()
	{
		if(type!=ItemType.CAR)
		{
			// Parts can only be browsed on an unlocked car; on a locked car the touch is ignored.
			if (!PlayerPreferences.unlockedCars[CarInMainMenu.instance.currenCar])
				return;
		}
		switch (type)
		{
		
		case ItemType.SPOILER:
			CarInMainMenu.instance.carAddonsForCurrentCar.SetSpoilerIter( next);
			price = CarInMainMenu.instance.carAddonsForCurrentCar.GetSpoilerPrice(CarInMainMenu.instance.carAddonsForCurrentCar.currentSpoiler);
			buyPanel.type = type;
			break;
		
			case ItemType.BUMPER:				
			CarInMainMenu.instance.carAddonsForCurrentCar.SetBumperIter( next);
			price = CarInMainMenu.instance.carAddonsForCurrentCar.GetBumperPrice(CarInMainMenu.instance.carAddonsForCurrentCar.currentBumper);
			buyPanel.type = type;
			break;
			
				case ItemType.NEON:
				CarInMainMenu.instance.carAddonsForCurrentCar.SetNeonIter( next);
				price = CarInMainMenu.instance.carAddonsForCurrentCar.GetNeonPrice(CarInMainMenu.instance.carAddonsForCurrentCar.currentNeon);
				buyPanel.type = type;
				break;
			
				case ItemType.CAR:
				CarInMainMenu.instance.NextCar(next);
				price = CarInMainMenu.instance.GetPrice();	
				buyPanel.type = type;
				break;
				
				case ItemType.CARPAINT:
				CarInMainMenu.instance.carAddonsForCurrentCar.SetCarPaintIter( next);
				price = CarInMainMenu.instance.carAddonsForCurrentCar.GetCarPaintPrice(CarInMainMenu.instance.carAddonsForCurrentCar.currentCarpaint);
				buyPanel.type = type;
				break;
				
				case ItemType.RIMS:				
				CarInMainMenu.instance.carAddonsForCurrentCar.SetRimsIter( next);
				price = CarInMainMenu.instance.carAddonsForCurrentCar.GetRimsPrice(CarInMainMenu.instance.carAddonsForCurrentCar.currentRims);
				buyPanel.type = type;
				break;
		}
		CarInMainMenu.instance.carAddonsForCurrentCar.ResetAddonsForNewSelector(type);
		// Restores the direction set in the Inspector, since a next or prev button overwrites it
		// before each touch.
		next = startNext;
		
		EventDispatcherMainMenu.OnUpdate(MainMenuManager.instance.currentId);
	}
}
