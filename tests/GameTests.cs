/*
 * Plays the game end to end under xUnit: each test boots the menu scene through World, feeds it
 * scripted input as text commands (taps on named objects, swipes, keys, holds and waits in
 * seconds), then checks scene objects found by name, the game's singletons, saved preferences and
 * what the ad, store and analytics classes recorded. Run, Throw, Ram and CrashHeadOn set up the
 * shared situations: a started run, a pickup or obstacle in the car's path, a side hit on the coin
 * truck, and a crash that ends the run. Several expectations rest on the 500 coins a fresh boot
 * shows.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameTests
{
	static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<TextMesh>().text;
	}

	static bool Tracked(string name, string parameter = null, string value = null)
	{
		// True when any recorded analytics event has this name and, if a parameter is given, that
		// parameter equals value.
		return FlurryAndroid.events.Any(e => e.name == name && (parameter == null || e.parameters[parameter] == value));
	}

	// A run started from the menu (after the given menu commands), past the camera intro.
	static GameManager Run(params string[] menu)
	{
		// The three-second wait lets the camera intro finish before the caller acts; the StartRun
		// test shows tap Play loads the game scene whose manager is returned.
		World.Boot();
		World.Play(menu);
		World.Play("tap Play", "wait 3");
		return GameManager.instance;
	}

	// One of the truck's throwables (0 gold, 1 nitro, 2 HP chest, 3 barrel) put where the car is about to be.
	static GameObject Throw(int kind, float ahead)
	{
		// Placed half a unit up and ahead of the car along world forward, so the coming physics
		// steps overlap it with the car, as the tests that wait 0.1 to 0.3 seconds expect.
		Transform car = GameManager.instance.playerTransform;
		return (GameObject)Object.Instantiate(GameManager.instance.coinTruckPrefab.GetComponent<CoinTruckBehaviour>().throwables[kind].prefab,
			car.position + Vector3.up * 0.5f + Vector3.forward * ahead, Quaternion.identity);
	}

	// The car moved beside the truck, then steered into its side (again if the truck changed lanes meanwhile).
	static void Ram()
	{
		CoinTruckBehaviour truck = GameManager.instance.coinTruckBehaviour;
		CarBehaviour car = GameManager.instance.playerCarBehaviour;
		// hp holds the truck's hit points before an attempt; the loop ends as soon as they change,
		// or after 10 tries.
		for (float hp = truck.hitPoints, tries = 0; hp == truck.hitPoints && tries < 10; tries++)
		{
			// Lanes number left to right (a right swipe takes lane 2 to 3), so the car goes one
			// lane right of the truck, or left of it when the truck is in lane 3, then swipes
			// toward it: beside a truck in lane 2 it sits in lane 3 and swipes left.
			int lane = truck.currentTrack == 3 ? 2 : truck.currentTrack + 1;
			car.currentTrack = lane;
			car.transform.position = new Vector3(StraightEndlessGenerator.TrackX(lane), 0, truck.transform.position.z);
			World.Play(lane > truck.currentTrack ? "swipe left" : "swipe right", "wait 0.3");
		}
	}

	// A head-on crash with a car of the oncoming lanes, which ends the run.
	static void CrashHeadOn()
	{
		// With the car in lane 2, as right after Run, this puts it in lane 1, an oncoming lane,
		// where the first mob prefab is dropped two units ahead.
		World.Play("swipe left", "wait 0.5");
		Transform car = GameManager.instance.playerTransform;
		Object.Instantiate(MobManager.instance.mobs[0].mobPrefab, new Vector3(StraightEndlessGenerator.TrackX(1), 0, car.position.z + 2), Quaternion.identity);
		World.Play("wait 1");
	}

	// ---- the game, played from the menu ----

	[Fact]
	public void Menu_ButtonsMoveTheCameraEscapeGoesBackEmptySpaceDoesNothing()
	{
		World.Boot();
		World.Play("tap GarageButton", "wait 2");
		// Menu ids as these tests use them: 0 main, 1 garage, 2 shop, 3 summary.
		Assert.Equal(1, MainMenuManager.instance.currentId);
		Assert.True(Vector3.Distance(Camera.main.transform.position, GameObject.Find("Garage").transform.position) < 0.1f);
		Assert.True(GameObject.Find("click").audio.isPlaying);
		Assert.Null(GameObject.Find("Play"));
		// Escape goes from the garage back to the main menu; Pack1 only starts the gp1 purchase,
		// so the coins shown afterwards are still the starting 500.
		World.Play("key escape", "wait 2", "tap MoreGames", "wait 1", "tap ShopButton", "wait 2", "tap Pack1", "tap ShopCoins");
		Assert.Equal(1, ChartboostAndroid.moreAppsShown);
		Assert.Equal(new[] { "gp1" }, Unibiller.purchasesStarted);
		Assert.Equal(2, MainMenuManager.instance.currentId);
		Assert.StartsWith("$", Text("Pack1Price"));
		World.Play("key escape", "wait 2");
		Assert.Equal("500", Text("Coins"));
		Assert.False(EngineHost.QuitRequested);
		// Escape on the main menu itself asks the host to quit.
		World.Play("key escape");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void Garage_BrowsingShowsThePriceAndStatsBuyingSpendsUnlocksSavesAndTracks()
	{
		Sparrow sparrow = World.Boot();
		World.Play("tap GarageButton", "wait 2", "tap SpoilerNext");
		Assert.Equal("300", Text("Price"));
		Assert.Equal(2.4f, GameObject.Find("SteeringBar").transform.localScale.x, 3);
		// Spoiler 1 costs 300, so buying it from 500 coins leaves 200, shown on the garage HUD,
		// saved for car 0 and tracked with item spo01.
		World.Play("tap BuyPanel");
		Assert.Equal(200, sparrow.VcGetAmount());
		Assert.Equal("200", Text("GarageCoins"));
		Assert.True(PlayerPreferences.IsAddonUnlocked("spo", 0, 1));
		Assert.Equal(1, PlayerPreferences.spoilers[0]);
		Assert.True(Tracked("sf-vc-purchase", "item", "spo01"));
		World.Play("tap SpoilerPrev", "tap SpoilerNext");
		Assert.Equal("I have this spoiler", Text("Have"));
		Assert.Null(GameObject.Find("Buy"));
	}

	[Fact]
	public void StartRun_SpawnsTheSelectedCarWithItsSavedPartsOnANewRoadAfterTheCameraIntro()
	{
		World.Boot();
		World.Play("tap GarageButton", "wait 2", "tap BumperNext", "tap BuyPanel", "tap GarageBack", "wait 2", "tap Play");
		Assert.Equal("game", Application.loadedLevelName);
		GameObject player = GameObject.Find("__PLAYER");
		Assert.Equal(0, player.GetComponent<CarAddons>().carNo);
		Assert.True(player.transform.Find("Bumper1").gameObject.activeSelf);
		Assert.Equal(0.05f, player.GetComponent<CarBehaviour>().damageResistance, 3);
		World.Play("wait 3");
		Assert.True(StraightEndlessGenerator.lastGeneratedSegment.gameObject.transform.position.z > player.transform.position.z + 20);
		Assert.Equal(1f, Time.timeScale);
		// After the intro the camera sits 4 units behind the car along z, compared to whole units.
		Assert.Equal(player.transform.position.z - 4, Camera.main.transform.position.z, 0);
	}

	[Fact]
	public void Driving_SwipesAndArrowsChangeLaneUpBoostsDownBrakesTheRoadGoesOn()
	{
		GameManager game = Run();
		CarBehaviour car = game.playerCarBehaviour;
		int score = game.score, node = StraightEndlessGenerator.currentNode;
		World.Play("swipe right", "wait 1");
		// The run starts in lane 2: one right swipe gives lane 3 and one left arrow brings it back
		// to 2.
		Assert.Equal(3, car.currentTrack);
		Assert.Equal(StraightEndlessGenerator.TrackX(3), car.transform.position.x, 1);
		World.Play("key left");
		Assert.Equal(2, car.currentTrack);
		World.Play("hold up 0.5");
		// Holding up spends nitro (below 0.7 after half a second) for a multiplier above 1;
		// holding down drops it below 1, refills nitro and lays skid marks.
		Assert.True(car.speedMultipler > 1 && car.nitro < 0.7f);
		float nitro = car.nitro;
		World.Play("hold down 0.5");
		Assert.True(car.speedMultipler < 1 && car.nitro > nitro);
		Assert.NotEmpty(GameObject.Find("Skidmarks").GetComponent<MeshFilter>().mesh.vertices);
		World.Play("wait 2");
		Assert.True(game.score > score && game.speed > 5.3f && StraightEndlessGenerator.currentNode > node);
		Assert.True(GameObject.Find("city").transform.childCount + GameObject.Find("highway").transform.childCount < StraightEndlessGenerator.generateAhead);
		Assert.NotEqual(0f, CurvatureManager.instance.offset.x);
		Kurvature road = Object.FindObjectsOfType(typeof(Kurvature)).Cast<Kurvature>().First(k => k.renderer != null);
		Assert.Equal(CurvatureManager.instance.offset, road.renderer.material.GetVector("_QOffset"));
		Assert.NotEqual(road.transform.position.x + 2.5f, road.kurvedObjects[0].position.x);
	}

	[Fact]
	public void CoinTruck_ThreeSideHitsTakeItDownInSlowMotionPayTheTruckNumberAndBringANewOne()
	{
		GameManager game = Run();
		CoinTruckBehaviour truck = game.coinTruckBehaviour;
		Ram();
		// One side hit leaves 0.65 hit points; three rams destroy the truck.
		Assert.Equal(0.65f, truck.hitPoints, 3);
		World.Play("wait 0.1", "hold up 0.1");
		Assert.Equal(1f, game.playerCarBehaviour.speedMultipler);
		Assert.NotEqual(0, GameObject.Find("SkidSmoke").GetComponent<ParticleEmitter>().particleCount);
		Ram();
		Ram();
		Assert.True(truck.destroyed);
		Assert.Contains(new[] { truck.leftWheel, truck.rightWheel }, wheel => wheel.transform.parent == null);
		World.Play("wait 0.1");
		// Right after the takedown time runs at 0.2; 3 seconds later truck 2 is out, time and
		// camera are back to normal, and 8 coins are paid, four times the new truck number, as the
		// rear-hit test also expects.
		Assert.Equal(0.2f, Time.timeScale, 3);
		Assert.True(Camera.main.GetComponent<CinemticCamera>().enabled);
		World.Play("wait 3");
		Assert.Equal(2, MobManager.instance.truckNo);
		Assert.Equal(8, game.coins);
		Assert.Equal("8", Text("HudCoins"));
		Assert.True(truck == null && game.coinTruckBehaviour != null);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Camera.main.GetComponent<StraightEndlessCamera>().enabled);
	}

	[Fact]
	public void Chests_GiveGoldNitroAndHpAndTheHudFollows()
	{
		GameManager game = Run();
		// HP 2 plus the HP chest gives 2.15; the HUD's 68% matches 2.15/π ≈ 68.4% rounded, and the
		// crash test's 87% fits the same reading.
		game.playerHP = 2;
		game.nitro = 0.5f;
		Throw(0, 0.5f);
		Throw(1, 0.5f);
		Throw(2, 0.5f);
		World.Play("wait 0.1");
		Assert.Equal(1, game.coins);
		Assert.Equal("1", Text("HudCoins"));
		Assert.Equal(2.15f, game.playerHP, 3);
		Assert.Equal("68%", Text("HudHp"));
		Assert.True(game.nitro > 0.74f);
	}

	[Fact]
	public void Traffic_ComesOnTheLeftGoesAlongOnTheRightAndTheHelicopterBombsThePlayersLane()
	{
		GameManager game = Run();
		// After five seconds there is traffic and a bomb to inspect; mobs in lanes below 2 must
		// move with negative speed, the others positive.
		World.Play("wait 5");
		GameObject[] mobs = MobManager.instance.mobTrackInfo.Keys.Where(mob => mob != null).ToArray();
		Assert.NotEmpty(mobs);
		Assert.All(mobs, mob => Assert.Equal(MobManager.instance.mobTrackInfo[mob] < 2 ? -1 : 1, Mathf.Sign(mob.GetComponent<MobBehaviour>().speed)));
		// The bomb must be ahead of the player, moving forward, and at the player's x when both
		// are rounded to whole units.
		Rigidbody bomb = Object.FindObjectsOfType(typeof(Rigidbody)).Cast<Rigidbody>().First(b => b.name == "Bomb(Clone)" && !b.isKinematic);
		Assert.True(bomb.velocity.z > 0 && bomb.position.z > game.playerTransform.position.z);
		Assert.Equal(game.playerTransform.position.x, bomb.position.x, 0);
	}

	[Fact]
	public void Crash_CostsHpWithHitFrameAndSoundHpZeroEndsTheRunOnTheSummary()
	{
		GameManager game = Run();
		Transform cam = Camera.main.transform;
		Vector3 up = cam.up, forward = cam.forward;
		float shaken = 0;
		Throw(3, 1.5f);
		// Fifteen 0.02-second steps cover 0.3 seconds; the shake is the largest summed change of
		// the camera's up and forward directions from their values before the hit.
		for (int step = 0; step < 15; step++)
		{
			World.Play("wait 0.02");
			shaken = Mathf.Max(shaken, Vector3.Distance(up, cam.up) + Vector3.Distance(forward, cam.forward));
		}
		Assert.True(shaken > 0.02f);
		// HP falls from π by the barrel's damage; the bumper test expects nine tenths of the same
		// loss.
		Assert.Equal(Mathf.PI - 0.41736487f, game.playerHP, 3);
		Assert.True(GameObject.Find("HitFrame").renderer.enabled);
		Assert.Contains(GameObject.Find("CarSounds").GetComponentsInChildren<AudioSource>(), s => s.isPlaying);
		Assert.Equal("87%", Text("HudHp"));
		// Setting coins to 3 makes the payout traceable: 500 plus 3 gives 503 in the wallet, and 3
		// is saved as the last run's coins.
		game.coins = 3;
		CrashHeadOn();
		Assert.Equal("menju", Application.loadedLevelName);
		Assert.Equal(3, MainMenuManager.instance.currentId);
		Assert.Equal(503, Sparrow.GetInstance().VcGetAmount());
		Assert.Equal(3, PlayerPreferences.lastCoins);
		Assert.Equal(PlayerPreferences.lastScore, PlayerPreferences.GetHiScores()[0]);
		// No truck was taken down, so the game-over event carries trucks 0 and a no-takedowns
		// event is tracked too.
		Assert.True(Tracked("hh-game-over", "trucks", "0") && Tracked("hh-no-takedowns"));
	}

	[Fact]
	public void Summary_ShowsTheTopThreeAndTheLastRunWithThousandsDots()
	{
		World.Boot();
		// The run's final score is read back as lastScore rather than assumed to be 1500; it must
		// land second, between 1234567 and 1000, pushing 0 off the table.
		PlayerPreferences.SetHiScores(new[] { 1234567, 1000, 0 });
		World.Play("tap Play", "wait 3");
		GameManager.instance.score = 1500;
		CrashHeadOn();
		World.Play("wait 0.5");
		int last = PlayerPreferences.lastScore;
		Assert.Equal(new[] { 1234567, last, 1000 }, PlayerPreferences.GetHiScores());
		Assert.Equal("1.   1.234.567", Text("Hi1"));
		Assert.Equal("2.  " + DotString.Convert(last), Text("Hi2"));
		Assert.Equal("3.  1.000", Text("Hi3"));
		// LastScore uses the same dot grouping, so removing the dots must give the plain number.
		Assert.Equal(PlayerPreferences.lastScore.ToString(), Text("LastScore").Replace(".", ""));
		World.Play("tap SummaryBack", "wait 2");
		Assert.Equal("1234567", Text("HiScore"));
		foreach (string menuEvent in new[] { "Show", "Hide" })
			Assert.All(((System.Delegate)typeof(EventDispatcherMainMenu).GetField(menuEvent, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).GetInvocationList(), l => Assert.True((Object)l.Target));
		Assert.NotNull(GameObject.Find("NoAds"));
		Unibiller.CompletePurchaseForTest("gp1");
		World.Play("wait 0.1");
		Assert.Null(GameObject.Find("NoAds"));
	}

	[Fact]
	public void Scenery_MovesInTheMenuStopsForTheRunAndTheMusicPlaysOnceAcrossScenes()
	{
		World.Boot();
		Transform road = GameObject.Find("RoadPart").transform, title = GameObject.Find("Title").transform, car = GameObject.Find("Roadster").transform;
		// Start values are taken before the one-second wait, so each inequality proves that piece
		// of menu scenery animates.
		Vector3 roadAt = road.localPosition, titleScale = title.localScale, carAt = car.localPosition;
		Quaternion turn = car.parent.rotation;
		World.Play("wait 1");
		Assert.NotEqual(roadAt, road.localPosition);
		Assert.NotEqual(titleScale, title.localScale);
		Assert.NotEqual(carAt, car.localPosition);
		Assert.NotEqual(turn, car.parent.rotation);
		Assert.Equal(3, Object.FindObjectsOfType(typeof(ResetTransformInMenu)).Length);
		Assert.Equal(Vector3.zero, GameObject.Find("Skyline").transform.localPosition);
		Assert.True(GameObject.Find("Music").audio.isPlaying);
		World.Play("tap Play", "wait 3");
		// The loop value is 0 during a run and back to 1 after the crash returns to the menu; a
		// single DontDestroy object shows the persistent object is not duplicated when the menu
		// loads again.
		Assert.Equal(0f, LoopedEnviroment.loop);
		Assert.Equal(GameManager.instance.playerTransform, GameObject.Find("CarSounds").transform.parent);
		CrashHeadOn();
		Assert.Equal(1f, LoopedEnviroment.loop);
		Assert.Single(Object.FindObjectsOfType(typeof(DontDestroy)));
	}

	// ---- the rules the game rests on ----

	[Theory]
	[InlineData(0, "0")]
	[InlineData(999, "999")]
	[InlineData(1000, "1.000")]
	[InlineData(100500, "100.500")]
	[InlineData(1234567, "1.234.567")]
	public void DotString_PutsADotBeforeEachGroupOfThreeDigits(int number, string text)
	{
		// 999 stays undotted, and 100500 shows that zeros inside a group are kept.
		Assert.Equal(text, DotString.Convert(number));
	}

	[Fact]
	public void Garage_PrevAndNextWrapAroundAndOnlyAnOwnedPartBecomesTheCarsPart()
	{
		World.Boot();
		World.Play("tap GarageButton", "wait 2", "tap SpoilerPrev");
		// Prev from spoiler 0 wraps to spoiler 2, priced 600; only viewing it leaves the saved
		// spoiler at 0.
		Assert.Equal(2, CarInMainMenu.instance.carAddonsForCurrentCar.currentSpoiler);
		Assert.Equal("600", Text("Price"));
		Assert.Equal(0, PlayerPreferences.spoilers[0]);
		World.Play("tap SpoilerNext");
		Assert.Equal("I have this spoiler", Text("Have"));
		// An extra selector is built at runtime with next false, so each tap steps back: 0 wraps
		// to 2, then 1.
		ItemSelector back = Build.Button<ItemSelector>("SpoilerBack", GameObject.Find("GaragePanel").transform, 0, 1.2f);
		back.type = ItemType.SPOILER;
		back.buyPanel = GameObject.Find("BuyPanel").GetComponent<BuPanel>();
		back.next = false;
		World.Play("tap SpoilerBack", "tap SpoilerBack");
		Assert.Equal(1, CarInMainMenu.instance.carAddonsForCurrentCar.currentSpoiler);
		World.Play("tap CarPrev");
		// CarPrev wraps from car 0 to car 2, priced 4.000; an unowned car is shown but not
		// selected.
		Assert.Equal(2, CarInMainMenu.instance.currenCar);
		Assert.Equal("4.000", Text("Price"));
		Assert.Equal(0, PlayerPreferences.selectedCar);
	}

	[Fact]
	public void Garage_ALockedCarsPartsStayTooFewCoinsOpenTheShopAndBackReturnsToTheGarage()
	{
		Sparrow sparrow = World.Boot();
		World.Play("tap GarageButton", "wait 2", "tap CarNext", "tap SpoilerNext");
		// Car 1 is locked, so SpoilerNext leaves its spoiler at 0 and the panel shows the car's
		// 1.500 price.
		Assert.Equal(0, CarInMainMenu.instance.carAddonsForCurrentCar.currentSpoiler);
		Assert.Equal("1.500", Text("Price"));
		// With 500 coins the buy opens the shop and spends nothing; after 1000 more, the 1500 buy
		// leaves 0 and unlocks and selects car 1.
		World.Play("tap BuyPanel", "wait 2");
		Assert.Equal(2, MainMenuManager.instance.currentId);
		Assert.Equal(500, sparrow.VcGetAmount());
		World.Play("sparrow VcAddAmount 1000", "key escape", "wait 2", "tap BuyPanel");
		Assert.Equal(0, sparrow.VcGetAmount());
		Assert.True(PlayerPreferences.unlockedCars[1]);
		Assert.Equal(1, PlayerPreferences.selectedCar);
		World.Play("key escape", "wait 2");
		Assert.Equal(0, MainMenuManager.instance.currentId);
		World.Play("tap Quit");
		Assert.True(EngineHost.QuitRequested);
	}

[Fact]
	public void Bumper_ResistsHitsAndRamsTheTruckHarder()
	{
		// 300 extra coins pay for the bumper BumperPrev shows; it cuts the barrel's HP loss to 0.9
		// of the plain case, and one ram leaves the truck at 0.25 instead of 0.65.
		GameManager game = Run("sparrow VcAddAmount 300", "tap GarageButton", "wait 2", "tap BumperPrev", "tap BuyPanel", "tap GarageBack", "wait 2");
		Throw(3, 1.5f);
		World.Play("wait 0.3");
		Assert.Equal(Mathf.PI - 0.41736487f * 0.9f, game.playerHP, 3);
		Ram();
		Assert.Equal(0.25f, game.coinTruckBehaviour.hitPoints, 3);
	}

	[Fact]
	public void CoinTruck_RearHitsWearItOnlyDownTo0_2AndTheSecondTruckPaysThreeTimes()
	{
		GameManager game = Run();
		CoinTruckBehaviour truck = game.coinTruckBehaviour;
		for (int i = 0; i < 7; i++)
		{
			// Each pass puts the car 1.85 units behind the truck in its lane for a rear hit; seven
			// hits wear it to between 0.1 and 0.2 without a takedown, so truck 1 is still out.
			game.playerCarBehaviour.currentTrack = truck.currentTrack;
			game.playerTransform.position = truck.transform.position - Vector3.forward * 1.85f;
			World.Play("wait 0.5");
		}
		Assert.InRange(truck.hitPoints, 0.1f, 0.2f);
		Assert.Equal(1, MobManager.instance.truckNo);
		int coins = game.coins;
		Ram();
		World.Play("wait 3");
		// Truck 1's takedown pays 4 × 2 = 8 and truck 2's below pays 4 × 3 = 12, four times the
		// number of the truck that follows.
		Assert.Equal(coins + 4 * 2, game.coins);
		coins = game.coins;
		for (int hits = 0; hits < 4; hits++)
			Ram();
		World.Play("wait 3");
		Assert.Equal(3, MobManager.instance.truckNo);
		Assert.Equal(coins + 4 * 3, game.coins);
	}
}
