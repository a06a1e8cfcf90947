/*
 * Buy panel for the item chosen by an ItemSelector. It shows a price and buy button when the
 * shared ItemSelector.price is above zero and an owned message when it is zero, and it reacts only
 * to menu events carrying its parent camera's id. A purchase spends coins, unlocks the item on the
 * current car, then refreshes the menu and hides the panel.
 */
using UnityEngine;

public class BuPanel : MenuButton {
	
	Sparrow _sparrow;
	/// <summary>
	/// Set by ItemSelector on each step; picks which unlock and which owned message apply.
	/// </summary>
	public ItemType type;
	public TextMesh price;
	public GameObject buy;
	public TextMesh have;
	private int id;
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	void GetIdFromCamera()
	{
		if (transform.parent &&
		    transform.parent.GetComponent<CameraMenuParametrs>())
			id = transform.parent.GetComponent<CameraMenuParametrs>().id;
	}
	void Buy ()
	{
		if(_sparrow == null)
			_sparrow = Sparrow.GetInstance();
		if(_sparrow != null)
		{
			switch(type)
			{
				case ItemType.SPOILER:
				_sparrow.VcSpendAmount(ItemSelector.price);
				// The unlock call's return value is logged as the bought item, together with the
				// price.
				SfpAPI.TrackItemBuy(CarInMainMenu.instance.carAddonsForCurrentCar.UnlockSpoiler(), 1, ItemSelector.price);
			break;
				case ItemType.BUMPER:
				_sparrow.VcSpendAmount(ItemSelector.price);
				SfpAPI.TrackItemBuy(CarInMainMenu.instance.carAddonsForCurrentCar.UnlockBumper(), 1, ItemSelector.price);
			break;
				case ItemType.NEON:
				_sparrow.VcSpendAmount(ItemSelector.price);
				SfpAPI.TrackItemBuy(CarInMainMenu.instance.carAddonsForCurrentCar.UnlockNeon(), 1, ItemSelector.price);
			break;
				// Cars are unlocked through CarInMainMenu, which also saves the selection, and no
				// item purchase is tracked for them.
				case ItemType.CAR:
				_sparrow.VcSpendAmount(ItemSelector.price);
				CarInMainMenu.instance.UnlockCar();
			break;
				case ItemType.CARPAINT:
				_sparrow.VcSpendAmount(ItemSelector.price);
				SfpAPI.TrackItemBuy(CarInMainMenu.instance.carAddonsForCurrentCar.UnlockCarPaint(), 1, ItemSelector.price);
			break;
				case ItemType.RIMS:
				_sparrow.VcSpendAmount(ItemSelector.price);
				SfpAPI.TrackItemBuy(CarInMainMenu.instance.carAddonsForCurrentCar.UnlockRims(), 1, ItemSelector.price);
			break;
			}
		}
		gameObject.SetActive(false);
		// The refresh lets other views redraw; OnUpdate reactivates this panel, so the Hide that
		// follows is what leaves it closed.
		EventDispatcherMainMenu.OnUpdate(MainMenuManager.instance.currentId );
		Hide (id);
	}

	void OnDestroy () {
		EventDispatcherMainMenu.EventUpdate -= OnUpdate;
		EventDispatcherMainMenu.Show -= Show;
		EventDispatcherMainMenu.Hide -= Hide;
	}

	void Awake () {
		GetIdFromCamera();
		EventDispatcherMainMenu.EventUpdate				+= OnUpdate;
		EventDispatcherMainMenu.Show				+= Show;
		EventDispatcherMainMenu.Hide				+= Hide;
	}

	void Show(int _id)
	{
		if(id == _id)
		{
			// A zero price means the item is owned, so Show keeps the panel hidden.
			if(ItemSelector.price == 0)
			{
				Hide(_id);
			}
			else
			{ 
				gameObject.SetActive(true);
			}
		}
	}
	
	void Hide(int _id)
	{
		if(id == _id)
		{
			gameObject.SetActive(false);
		}
	}

	void OnUpdate(int _id)
	{
		if(id == _id)
		{
			gameObject.SetActive(true);
			if(ItemSelector.price == 0){
				price.text = DotString.Convert(ItemSelector.price);
				buy.SetActive(false);
				have.gameObject.SetActive(true);
				switch(type)
				{
				case ItemType.SPOILER:
					have.text = "I have this spoiler";
					break;
				case ItemType.BUMPER:
					have.text = "I have this armor";
					break;
				case ItemType.NEON:
					have.text = "I have this neon";
					break;
				case ItemType.CAR:
					have.text = "I have this car";
					break;
				case ItemType.CARPAINT:
					have.text = "I have this carpaint";
					break;
				case ItemType.RIMS:
					have.text = "I have these rims";
					break;
				}
			}else{
				buy.SetActive(true);
				price.text = DotString.Convert(ItemSelector.price);
				have.gameObject.SetActive(false);
			}
		}
	}

	public override void OnTouch ()
	{
		if(buy.activeSelf)
		{
			// Coins are checked through SfpAPI while Buy spends through Sparrow; with too few
			// coins the player is sent to the store.
			if(ItemSelector.price <= SfpAPI.GetCoins() )
			{
				Buy();	
			}
			else
			{
				MainMenuManager.instance.GoToStore();
			}
		}
	}
	

}
