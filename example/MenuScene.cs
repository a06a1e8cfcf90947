/*
 * Builds the menu scene. A camera holds a CameraManager and four anchors, 30 units apart on x, and
 * each menu gets a ShowHideInMenu panel under its anchor holding that menu's buttons, texts and
 * components. Anchor registers each anchor with the manager, Panel tags a panel with its menu id,
 * and Ad, Competition, Selector and Stat each build and wire one piece. Ids line up across the
 * file: anchor id, panel id and summaryScreenId 3 must agree, and strings such as the placement
 * names, "first-takedown" and "gp1".."gp4" must match those set in the boot scene.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The menu scene "menju": the main camera with CameraManager and one CameraMenuParametrs
/// anchor per menu (0 main, 1 garage, 2 coin shop, 3 summary), the menu's panels and buttons,
/// the garage cars, the music, the click sound and the scenery.
/// </summary>
public static class MenuScene
{
	public const string Name = "menju";

	public static void Create()
	{
		GameObject camera = Build.Obj("Main Camera", null);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		CameraManager cameraManager = camera.AddComponent<CameraManager>();
		// 3 is the id given to the Summary anchor below.
		cameraManager.summaryScreenId = 3;

		CameraMenuParametrs main = Anchor("MainMenu", 0, cameraManager);
		CameraMenuParametrs garage = Anchor("Garage", 1, cameraManager);
		CameraMenuParametrs shop = Anchor("Shop", 2, cameraManager);
		CameraMenuParametrs summary = Anchor("Summary", 3, cameraManager);
		// The main menu anchor is the camera's reset target.
		camera.AddComponent<ResetToTargetCamera>().target = main.transform;

		GameObject input = Build.Obj("MenuInput", null);
		// 1 << 5 is 32, which selects only the UI layer where Build.Button puts every button.
		input.AddComponent<TalvemexInputManager>().layermask = 1 << Build.UiLayer;
		Build.Obj("click", null).AddComponent<AudioSource>();
		GameObject music = Build.Obj("Music", null);
		music.AddComponent<AudioSource>().loop = true;
		// Of the objects here, only the music gets DontDestroy.
		music.AddComponent<DontDestroy>();
		Build.Obj("Purchases", null).AddComponent<PurchasesManager>();
		Build.Obj("MenuTracker", null).AddComponent<SfTrackEvent>().eventName = "hh-menu";
		MainMenuManager menuManager = Build.Obj("MenuManager", null).AddComponent<MainMenuManager>();

		// Main menu
		Transform panel = Panel("MainPanel", main, 0);
		Build.Button<STARTGAME>("Play", panel, 0, 1);
		Build.Button<ChangeCameraMenu>("GarageButton", panel, -2.5f, -0.5f).menu = garage;
		Build.Button<GoToStore>("ShopButton", panel, 2.5f, -0.5f);
		MoreGames moreGames = Build.Button<MoreGames>("MoreGames", panel, -2.5f, -2);
		// The more-games button carries its own manual more-apps ad on the same object.
		moreGames._moreGames = Ad(moreGames.gameObject, "moregames", SfAd.AdShowMode.Manual, SfAd.AdType.MoreApps);
		Build.Button<ApplicationQuit>("Quit", panel, 2.5f, -2);
		Build.Obj("FacebookIcon", panel, 4.5f, 2.5f, 6).AddComponent<SfFacebookIcon>();
		Competition("Leaderboards", panel, SfCompetition.ActionMode.ShowLeaderboards);
		Competition("Achievements", panel, SfCompetition.ActionMode.ShowAchievements);
		Competition("FirstTakedown", panel, SfCompetition.ActionMode.UnlockAchievement).unlockAchievement = "first-takedown";
		// Each of these placements names an entry in BootScene.Placements.
		Ad(Build.Obj("AdInterstitial", panel), "interstitial", SfAd.AdShowMode.OnClick, SfAd.AdType.Interstitial);
		Ad(Build.Obj("AdRewarded", panel), "rewarded", SfAd.AdShowMode.OnClick, SfAd.AdType.Interstitial).rewards = SfAd.Rewards.Optional;
		Ad(Build.Obj("AdVideo", panel), "video", SfAd.AdShowMode.OnClick, SfAd.AdType.Interstitial);
		Ad(Build.Obj("AdOffers", panel), "offers", SfAd.AdShowMode.OnClick, SfAd.AdType.Interstitial).rewards = SfAd.Rewards.Optional;
		Ad(Build.Obj("AdSocial", panel), "social", SfAd.AdShowMode.OnClick, SfAd.AdType.Interstitial);
		Build.Text("Coins", main.transform, -4, 2.8f, "0").gameObject.AddComponent<Score>();
		Build.Text("HiScore", main.transform, 4, 2.8f, "0").gameObject.AddComponent<ScoreText>();
		TextMesh title = Build.Text("Title", main.transform, 0, 2.4f, "HOT PURSUIT");
		title.gameObject.AddComponent<TextPrint>();
		title.gameObject.AddComponent<ZoomAnimation>();
		Build.Text("Tagline", main.transform, 0, 1.9f, "Catch the coin truck!").gameObject.AddComponent<TextSwap>();
		Build.Text("NoAds", main.transform, 0, -3, "Any purchase removes the ads").gameObject.AddComponent<PurchasingCoinsRemovesAdvertisements>();

		// Garage
		panel = Panel("GaragePanel", garage, 1);
		// The buy panel hangs off the garage anchor itself, not GaragePanel.
		BuPanel buy = Build.Button<BuPanel>("BuyPanel", garage.transform, 0, -2.6f);
		buy.price = Build.Text("Price", buy.transform, 0, 0.4f, "0");
		// The "BUY" and "Have" texts share one position.
		buy.buy = Build.Text("Buy", buy.transform, 0, 0, "BUY").gameObject;
		buy.have = Build.Text("Have", buy.transform, 0, 0, "");
		// All six selectors report to the one buy panel.
		Selector("Car", ItemType.CAR, panel, 0, 2.4f, buy);
		Selector("Spoiler", ItemType.SPOILER, panel, -4, 1.2f, buy);
		Selector("Bumper", ItemType.BUMPER, panel, -4, 0, buy);
		Selector("Neon", ItemType.NEON, panel, -4, -1.2f, buy);
		Selector("Paint", ItemType.CARPAINT, panel, 4, 1.2f, buy);
		Selector("Rims", ItemType.RIMS, panel, 4, 0, buy);
		Build.Button<ChangeCameraMenu>("GarageBack", panel, -4.5f, -2.6f).menu = main;
		Stat("Durability", CarStat.DURABILITY, garage, -1.2f);
		Stat("Steering", CarStat.STEARING, garage, -1.6f);
		Stat("Speed", CarStat.SPEED, garage, -2);
		Build.Text("GarageCoins", garage.transform, 4, 2.8f, "0").gameObject.AddComponent<Score>();
		GameObject sparks = Cars.Sparks();
		CarInMainMenu cars = Build.Child<CarInMainMenu>("Cars", garage.transform, 0, -1, 8);
		cars.gameObject.AddComponent<Rototototototototr>();
		cars.carAddons = new CarAddons[Cars.Names.Length];
		// The garage copies are live children, not prefabs, and carAddons[i] belongs to car number
		// i.
		for (int i = 0; i < cars.carAddons.Length; i++)
			cars.carAddons[i] = Cars.Make(i, cars.transform, sparks, false).GetComponent<CarAddons>();

		// Coin shop
		panel = Panel("ShopPanel", shop, 2);
		SfpSetPrices prices = Build.Child<SfpSetPrices>("Prices", panel);
		prices._priceLabel = new TextMesh[4];
		prices._transactionId = new PackAddGold[4];
		for (int i = 0; i < 4; i++)
		{
			// The packs sit at x -3, -1, 1 and 3, each with its price label 0.8 below. The ids
			// "gp1".."gp4" are the purchases the boot scene defines.
			PackAddGold pack = Build.Button<PackAddGold>("Pack" + (i + 1), panel, -3 + 2 * i, 0.5f);
			pack.transaction_ID = "gp" + (i + 1);
			pack.id = shop;
			// The two arrays are filled at the same index, so _priceLabel[i] belongs to
			// _transactionId[i].
			prices._transactionId[i] = pack;
			prices._priceLabel[i] = Build.Text("Pack" + (i + 1) + "Price", panel, -3 + 2 * i, -0.3f, "$");
		}
		menuManager.storePrices = prices;
		Build.Button<ChangeCameraMenu>("ShopBack", panel, -4.5f, -2.6f).menu = main;
		Build.Text("ShopCoins", shop.transform, 4, 2.8f, "0").gameObject.AddComponent<Score>();

		// Summary
		panel = Panel("SummaryPanel", summary, 3);
		Build.Button<STARTGAME>("PlayAgain", panel, 2.5f, -2.6f);
		Build.Button<ChangeCameraMenu>("SummaryBack", panel, -2.5f, -2.6f).menu = main;
		SetSummaryScreen scores = Build.Child<SetSummaryScreen>("Scores", panel);
		// a1..a3 hold the left-hand high-score column. score, speed and gold hold the right-hand
		// last-run column.
		scores.a1 = Build.Text("Hi1", scores.transform, -3, 1.5f, "");
		scores.a2 = Build.Text("Hi2", scores.transform, -3, 0.9f, "");
		scores.a3 = Build.Text("Hi3", scores.transform, -3, 0.3f, "");
		scores.score = Build.Text("LastScore", scores.transform, 3, 1.5f, "");
		scores.speed = Build.Text("LastSpeed", scores.transform, 3, 0.9f, "");
		scores.gold = Build.Text("LastGold", scores.transform, 3, 0.3f, "");

		// Scenery
		LoopedEnviroment road = Build.Child<LoopedEnviroment>("Road", null, 0, -2, 20);
		road.part = Build.Obj("RoadPart", road.transform);
		Build.Child<ResetTransformInMenu>("Skyline", road.part.transform, 0, 5, 10);
	}

	static CameraMenuParametrs Anchor(string name, int id, CameraManager cameraManager)
	{
		// x = id * 30 puts main at 0, garage at 30, shop at 60 and summary at 90. Anchors are
		// added in id order, so each list index equals its id.
		CameraMenuParametrs anchor = Build.Child<CameraMenuParametrs>(name, null, id * 30, 0, 0);
		anchor.id = id;
		cameraManager.cameras.Add(anchor);
		return anchor;
	}

	static Transform Panel(string name, CameraMenuParametrs anchor, int id)
	{
		ShowHideInMenu panel = Build.Child<ShowHideInMenu>(name, anchor.transform);
		// The id comes in separately from the anchor. Every caller passes the anchor's own id.
		panel.id = id;
		return panel.transform;
	}

	static SfAd Ad(GameObject go, string placement, SfAd.AdShowMode mode, SfAd.AdType type)
	{
		SfAd ad = go.AddComponent<SfAd>();
		ad.placement = placement;
		ad.adShowMode = mode;
		ad.adType = type;
		return ad;
	}

	static SfCompetition Competition(string name, Transform parent, SfCompetition.ActionMode action)
	{
		SfCompetition competition = Build.Child<SfCompetition>(name, parent);
		competition.showMode = SfCompetition.ShowMode.OnClick;
		competition.actionMode = action;
		return competition;
	}

	static void Selector(string kind, ItemType type, Transform panel, float x, float y, BuPanel buy)
	{
		ItemSelector selector = Build.Button<ItemSelector>(kind + "Selector", panel, x, y);
		selector.type = type;
		selector.buyPanel = buy;
		selector.next = true;
		// The z of 0 keeps the arrows at the selector's own depth, 1.1 to either side.
		Build.Button<ButtomNextPrev_For_ItemSelector>(kind + "Prev", selector.transform, -1.1f, 0, 0).next = false;
		Build.Button<ButtomNextPrev_For_ItemSelector>(kind + "Next", selector.transform, 1.1f, 0, 0).next = true;
	}

	static void Stat(string name, CarStat type, CameraMenuParametrs garage, float y)
	{
		CarStatsPrint stat = Build.Text(name, garage.transform, 3, y, name).gameObject.AddComponent<CarStatsPrint>();
		stat.type = type;
		// The bar sits 1 unit to the right of its label.
		stat.bar = Build.Obj(name + "Bar", stat.transform, 1, 0, 0);
	}
}
