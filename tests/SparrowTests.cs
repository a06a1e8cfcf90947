/*
 * Tests the Sparrow library as the example game uses it: boot, coins and goods, in-app purchases,
 * ad placements, GetJar vouchers, levels, tracking and dialogs. Each test starts a fresh process
 * through World.Boot, or through Launch when the Sparrow object must be changed before it starts.
 * It then drives the game with typed commands through World.Play, or calls the game and host
 * directly. Results are read from PlayerPrefs, the scene graph and the static records of the
 * FlurryAndroid, AdMob, VungleAndroid, FuseAPI, Unibiller and EngineHost classes. Those records
 * keep growing within a test, so helpers count events from a mark.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test depends on World resetting all static state first, because the tracked events, shown
/// ads and Java calls are static lists shared by the whole process.
/// </summary>
public class SparrowTests
{
	/// <summary>
	/// Prefix of a typed message command aimed at the object named GetJar Config; callers append
	/// the method name and, where needed, a JSON argument after the trailing space.
	/// </summary>
	const string Getjar = "message \"GetJar Config\" ";

	// Events tracked through Flurry since the mark.
	static string[] Tracked(int mark)
	{
		// Skipping to the mark drops earlier events such as the boot's sf-first-start and
		// sf-start, so a test sees only what its own commands tracked; a mark of 0 returns
		// everything since the reset.
		return FlurryAndroid.events.Skip(mark).Select(e => e.name).ToArray();
	}

	static Dictionary<string, string> Last(string name)
	{
		// Returns the parameters of the latest event with that name; LINQ's Last throws
		// InvalidOperationException when no such event was tracked, which fails the test.
		return FlurryAndroid.events.Last(e => e.name == name).parameters;
	}

	// A launch of the example's boot scene with the Sparrow object set up before it starts (a later run, release mode...).
	static Sparrow Launch(Action<Sparrow> setup)
	{
		World.Reset();
		// The setup runs inside the boot scene's factory, just after the scene is built, so its
		// changes are in place when the Sparrow component starts; if no object named Sparrow
		// exists, Find returns null and GetComponent throws.
		EngineHost.RegisterScene(BootScene.Name, () => { BootScene.Create(); setup(GameObject.Find("Sparrow").GetComponent<Sparrow>()); });
		EngineHost.RegisterScene(MenuScene.Name, MenuScene.Create);
		// The intro scene holds only an empty object, enough for a test to see whether
		// startSceneFirstLaunch was loaded.
		EngineHost.RegisterScene("intro", () => new GameObject("Intro"));
		EngineHost.LoadScene(BootScene.Name);
		EngineHost.Run(1);
		// The instance comes from GetInstance rather than from the component handed to the setup.
		return Sparrow.GetInstance();
	}

	static string Voucher(string token, int amount)
	{
		// Builds the signed transaction data with the token and amount filled in; Voucher("v-1",
		// 100) gives a currency_amount of 100 and a display amount of "100 Coins".
		string data = "{\"version\":1,\"voucher_token\":\"" + token + "\",\"currency_type\":\"UNMANAGED\",\"currency_key\":\"dev-getjar-currency\",\"currency_name\":\"Coins\",\"currency_amount\":" + amount
			+ ",\"currency_display_amount\":\"" + amount + " Coins\",\"transaction_type\":\"EARN\",\"developer_payload\":\"\"}";
		// The quotes of the inner JSON are escaped so that it nests as one string value under
		// signed_transaction_data; the status_code of 0 marks a successful redemption.
		return Getjar + "OnVoucherRedeemed {\"status_code\":0,\"result\":{\"key_index\":1,\"transaction_signature\":\"sig\",\"signed_transaction_data\":\"" + data.Replace("\"", "\\\"") + "\"}}";
	}

	static SfAd AdOnClick(string name, string placementSyntax)
	{
		// The placement must be registered before the ad refers to it by name.
		SfLibAdPlacementManager.addAdPlacement(placementSyntax);
		SfAd ad = new GameObject(name).AddComponent<SfAd>();
		ad.adShowMode = SfAd.AdShowMode.OnClick;
		// The placement name is the text before the first '='; for "item=vungle-prompt;editor" it
		// is "item", and a string without '=' is used whole.
		ad.placement = placementSyntax.Split('=')[0];
		return ad;
	}

	// ---- boot ----

	[Fact]
	public void Boot_MakesTheUserAndStartsCoinsTracksTheStartAndOpensTheMenu()
	{
		// A fresh save folder, so this run counts as the first launch.
		Sparrow sparrow = World.Boot();

		Assert.Equal("menju", Application.loadedLevelName);
		Assert.NotEqual("", PlayerPrefs.GetString("sf.uid"));
		Assert.NotEqual("", PlayerPrefs.GetString("sf.installdate"));
		Assert.Equal(500, sparrow.VcGetAmount());
		Assert.Equal(1, sparrow.VgGetItem("armor-plate").GetQuantity());
		Assert.Equal("dev-flurry-app", PlayerPrefs.GetString("sf-flurry-appid"));
		// On a first launch sf-first-start is tracked before sf-start.
		Assert.Equal(new[] { "sf-first-start", "sf-start" }, FlurryAndroid.events.Select(e => e.name).Take(2));
		Assert.NotNull(SfLibAdPlacementManager.getAdIntegrationProvider("vungle"));
		Assert.NotNull(SfLibAdPlacementManager.getAdPlacement("interstitial"));
		Assert.True(sparrow.IsBillerReady());
	}

	[Fact]
	public void Boot_ASecondStartGoesOnWithTheGameSavedWhenTheFirstQuit()
	{
		World.Reset();
		// Scripted console input read by Program.Main: it visits the garage, buys the next rim and
		// quits with two escape presses.
		Console.SetIn(new StringReader("tap GarageButton\nwait 2\ntap RimsNext\ntap BuyPanel\nkey escape\nwait 2\nkey escape\n"));
		Program.Main();
		string user = PlayerPrefs.GetString("sf.uid");
		Assert.True(EngineHost.QuitRequested);
		Assert.False(FlurryAndroid.sessionOpen);

		// keepSaves reuses the first run's save folder, so the second boot sees the same user id,
		// balance and unlocked rim.
		Sparrow sparrow = World.Boot(keepSaves: true);
		// 300 is the start amount of 500 less what the first run spent on the rim.
		Assert.Equal(300, sparrow.VcGetAmount());
		Assert.True(PlayerPreferences.IsAddonUnlocked("rim", 0, 1));
		Assert.Equal(1, PlayerPreferences.rims[0]);
		Assert.Equal(user, PlayerPrefs.GetString("sf.uid"));
		Assert.Contains("sf-start", Tracked(0));
		// The saved user id makes this a later start, so only sf-start is tracked.
		Assert.DoesNotContain("sf-first-start", Tracked(0));
	}

	[Fact]
	public void Boot_OfflineReleaseRunUsesTheSavedSettingsAndDropsIntegrationsWithoutKeys()
	{
		// Saved online settings give Flurry and Vungle keys and a start amount of 750, which this
		// release run uses in place of the defaults.
		string saved = "<settings><sparrow><config><prop name=\"sf-flurry-appid\" value=\"saved-flurry\"/><prop name=\"sf-vungle-appid\" value=\"saved-vungle\"/><prop name=\"sf-vc-start-amount\" value=\"750\"/></config></sparrow></settings>";
		Sparrow sparrow = Launch(s => {
			s.developmentMode = false;
			s.startSceneFirstLaunch = "intro";
			PlayerPrefs.SetString("sf.onlinesettings", saved);
			// A stored install date makes the run a later launch, so startSceneFirstLaunch is
			// skipped and the menu loads.
			PlayerPrefs.SetString("sf.installdate", "1000");
		});

		Assert.Equal("menju", Application.loadedLevelName);
		Assert.Equal("saved-flurry", FlurryAndroid.appId);
		Assert.Equal(750, sparrow.VcGetAmount());
		Assert.Equal(new[] { "sf-start" }, Tracked(0).Take(1));
		// Of all the listed providers only fb-like, vungle and vungle-prompt are registered with
		// these settings.
		Assert.Equal(new[] { "fb-like", "vungle", "vungle-prompt" }, new[] { "admob", "chartboost", "editor", "fuse", "getjar", "playhaven", "fb-like", "vungle", "vungle-prompt" }
			.Where(p => SfLibAdPlacementManager.getAdIntegrationProvider(p) != null));
		Assert.Null(GameObject.Find("/Sparrow/SfAdMobConfig"));
		Assert.Equal(BootScene.Placements[0], PlayerPrefs.GetString("sf-ad-0"));
		Assert.Null(AdMob.appId);

		// After Launch resets the world there is no install date, so this launch counts as the
		// first and loads the intro scene.
		Launch(s => s.startSceneFirstLaunch = "intro");
		Assert.Equal("intro", Application.loadedLevelName);
	}

	// ---- coins and virtual goods ----

	[Fact]
	public void Coins_AddSpendBuyAndRewardFromTypedCalls()
	{
		Sparrow sparrow = World.Boot();
		// The mark excludes the boot's own events.
		int mark = FlurryAndroid.events.Count;

		World.Play("sparrow VcAddAmount 100", "sparrow VcPurchase nitro-boost 2", "sparrow VgReward armor-plate 2 chest");

		// Adding 100 gives 600, then two nitro boosts cost 240 in all; the reward takes armor
		// plates from 1 to 3.
		Assert.Equal(600 - 240, sparrow.VcGetAmount());
		Assert.Equal(2, PlayerPrefs.GetInt("sf.vgq.nitro-boost"));
		Assert.Equal(3, sparrow.VgGetItem("armor-plate").GetQuantity());
		// A purchase tracks the purchase, the coin spend and the goods increase in that order; the
		// reward adds its own increase before sf-vg-reward.
		Assert.Equal(new[] { "sf-vc-add", "sf-vc-purchase", "sf-vc-spend", "sf-vg-increase", "sf-vg-increase", "sf-vg-reward" }, Tracked(mark));
		Assert.Equal("chest", Last("sf-vg-reward")["source"]);
	}

	[Fact]
	public void Coins_NoSpendingBeyondTheBalanceNorGoodsBeyondTheirLimits()
	{
		Sparrow sparrow = World.Boot();
		int changes = 0;
		// Both handlers count any change, so a count of zero shows that every command below was
		// refused.
		sparrow.OnChangeVC += (a, b) => changes++;
		sparrow.OnRewardVG += (vg, a, b, s) => changes++;
		int mark = FlurryAndroid.events.Count;

		// Each command breaks a rule: 501 coins exceed the 500 balance, six boosts exceed their
		// limit, two plates cost more than the balance, turbo is unknown, two no-ads exceed their
		// limit and a negative amount is refused.
		World.Play("sparrow VcSpendAmount 501", "sparrow VcPurchase nitro-boost 6", "sparrow VcPurchase armor-plate 2", "sparrow VcPurchase turbo 1",
			"sparrow VgReward no-ads 2 chest", "sparrow VcAddAmount -5");
		SfpAPI.SpendCoins(1000);
		Assert.Equal(500, SfpAPI.GetCoins());
		Assert.Equal(0, changes);
		Assert.Empty(Tracked(mark));

		// One plate costs 300, leaving 200; nine more boosts stop at 5, the limit the test
		// expects; taking 5 plates from 2 stops at 0.
		World.Play("sparrow VcPurchase armor-plate 1", "sparrow vgIncrease nitro-boost 9", "sparrow VgDecrease armor-plate 5");
		Assert.Equal(200, sparrow.VcGetAmount());
		Assert.Equal(5, sparrow.VgGetItem("nitro-boost").GetQuantity());
		Assert.Equal(0, sparrow.VgGetItem("armor-plate").GetQuantity());
		Assert.Equal("0", Last("sf-vg-decrease")["total-amount"]);
	}

	// ---- in-app purchases ----

	[Fact]
	public void Purchase_TappedPackIsAnsweredUnpaidAndOnlyACompletedOneAddsCoins()
	{
		Sparrow sparrow = World.Boot();

		// The tap starts a purchase of gp2 that is never completed, so the store answers it as
		// cancelled and no coins are added.
		World.Play("tap ShopButton", "wait 2", "tap Pack2", "wait 1");

		Assert.Equal("$1.00", GameObject.Find("Pack2Price").GetComponent<TextMesh>().text);
		Assert.Equal(new[] { "gp2" }, Unibiller.purchasesStarted);
		Assert.Equal(500, sparrow.VcGetAmount());
		Assert.Equal("1.99", Last("sf-iap-cancelled")["price-point"]);
		Assert.Equal(1000, PlayerPrefs.GetInt("_fuse.credit-score"));
		Assert.NotNull(GameObject.Find("NoAds"));
		Assert.Equal("morecoins", Last("sf-showAd")["placement"]);

		// Closes the more-coins ad first, so the completion below is handled by the game.
		World.Play("gui Skip Ad");
		Assert.True(Unibiller.CompletePurchaseForTest("gp2"));
		World.Play("wait 0.1");
		// Completing gp2 adds 3000 coins to the 500 already held.
		Assert.Equal(3500, sparrow.VcGetAmount());
		Assert.Equal("gp2", Last("sf-iap-done")["item"]);
		Assert.Equal(1.99, FuseAPI.purchases.Single().price);
		Assert.True(PlayerPreferences.purchasedAnythingEver);
		// The NoAds object goes away once a purchase has been made.
		Assert.Null(GameObject.Find("NoAds"));
	}

	[Fact]
	public void Purchase_FailsWhenTheStoreIsNotReadyAndRestoreGivesBackTheNonConsumables()
	{
		Sparrow sparrow = World.Boot();

		Assert.True(Unibiller.CompletePurchaseForTest("gp-noads"));
		Assert.True(Unibiller.CompletePurchaseForTest("gp1"));
		Assert.Equal(1, sparrow.VgGetItem("no-ads").GetQuantity());
		Assert.Equal(1500, sparrow.VcGetAmount());
		// Restoring gives back the non-consumable no-ads item but not the coins of the consumable
		// gp1, so the balance stays at 1500.
		World.Play("sparrow VgDecrease no-ads 1", "sparrow RestoreTransactions");
		Assert.Equal(1, sparrow.VgGetItem("no-ads").GetQuantity());
		Assert.Equal(1500, sparrow.VcGetAmount());

		// Without the inventory file, reinitialising leaves the biller not ready, so the next
		// purchase fails before reaching the store.
		File.Delete(Unibiller.inventoryPath);
		Unibiller.Initialise();
		World.Play("sparrow InitiatePurchase gp3");
		Assert.False(sparrow.IsBillerReady());
		Assert.Empty(Unibiller.purchasesStarted);
		Assert.Equal("sf-iap-failed", FlurryAndroid.events.Last().name);
		Assert.Equal("4.99", Last("sf-iap-failed")["price-point"]);
		Assert.Equal(1500, sparrow.VcGetAmount());
	}

	[Fact]
	public void Purchase_AStoreReadyWithErrorsTakesPurchases()
	{
		Sparrow sparrow = World.Boot();
		// Reads the private static _integration field of SfLibBillerManager; the cast throws if
		// another integration type is set.
		SfBillerIntegrationUnibill unibill = (SfBillerIntegrationUnibill)typeof(SfLibBillerManager).GetField("_integration", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

		// A store that became ready with errors still counts as ready and takes purchases.
		unibill.OnBillerReadyEvent(UnibillState.SUCCESS_WITH_ERRORS);
		Assert.True(sparrow.IsBillerReady());
		World.Play("tap ShopButton", "wait 2", "tap Pack2");
		Assert.Equal(new[] { "gp2" }, Unibiller.purchasesStarted);
	}

	// ---- ads ----

	[Fact]
	public void Ads_RewardedPromptPaysForAWatchedVideoAndAPlainVideoPaysNothing()
	{
		Sparrow sparrow = World.Boot();

		// Answering Yes to the Vungle prompt shows an incentivized video that pays 10 coins,
		// taking 500 to 510.
		World.Play("message AdRewarded OnClick", "wait 1", "answer Yes", "wait 1");

		Assert.Equal(510, sparrow.VcGetAmount());
		Assert.True(VungleAndroid.shown.Single().incentivized);
		Assert.Equal("vungle-prompt", Last("sf-showAd")["provider"]);
		Assert.Equal("ad/vungle", Last("sf-vc-reward")["source"]);

		// The plain video placement uses the non-prompt provider and leaves the balance at 510.
		World.Play("answer No", "wait 1", "message AdVideo OnClick", "wait 1");
		Assert.Equal(2, VungleAndroid.shown.Count);
		Assert.Equal("vungle", Last("sf-showAd")["provider"]);
		Assert.Equal(510, sparrow.VcGetAmount());

		// A prompt for a custom reward without its item leaves the ad to the next provider.
		SfAd itemAd = AdOnClick("AdItem", "item=vungle-prompt;editor");
		itemAd.rewards = SfAd.Rewards.Required;
		itemAd.customRewards = SfAd.CustomRewards.Optional;
		World.Play("message AdItem OnClick", "wait 1");
		Assert.Equal("editor", Last("sf-showAd")["provider"]);
	}

	[Fact]
	public void Ads_RewardedVungleVideoWithoutPromptPaysOnlyWhenWatchedToTheEnd()
	{
		Sparrow sparrow = World.Boot();
		// A rewarded Vungle video with no prompt pays on a full view, giving 510.
		AdOnClick("AdBonus", "bonus=vungle").rewards = SfAd.Rewards.Optional;

		World.Play("message AdBonus OnClick", "wait 1");
		Assert.Equal(510, sparrow.VcGetAmount());
		// The second video stops after 5, before its end, so it pays nothing.
		VungleAndroid.skipAfter = 5;
		World.Play("answer No", "message AdBonus OnClick", "wait 1");
		Assert.Equal(2, VungleAndroid.shown.Count(s => s.incentivized));
		Assert.Equal(510, sparrow.VcGetAmount());
	}

	[Fact]
	public void Ads_PlacementQuotasSkipAProviderAndAllocationPicksTheFirst()
	{
		World.Boot();

		// interstitial=admob,#2;chartboost,%50;editor|*5
		World.Play("wait 1", "message AdInterstitial OnClick", "wait 1", "message AdInterstitial OnClick", "wait 1");
		// The second click inside the short wait does not show another AdMob ad.
		Assert.Single(AdMob.interstitialsShown);
		World.Play("wait 5", "message AdInterstitial OnClick", "wait 1");
		Assert.Equal(2, AdMob.interstitialsShown.Count);
		// After these waits AdMob is skipped and the click goes to Chartboost, giving three shown
		// ads over the four clicks.
		World.Play("wait 6", "message AdInterstitial OnClick", "wait 1");
		Assert.Equal(2, AdMob.interstitialsShown.Count);
		Assert.Equal(new[] { "interstitial" }, ChartboostAndroid.interstitialsShown);
		Assert.Equal(3, FlurryAndroid.events.Count(e => e.name == "sf-showAd"));

		// Chartboost is given a share of zero, so the click falls to PlayHaven.
		AdOnClick("AdSplit", "split=chartboost,%0;playhaven");
		World.Play("message AdSplit OnClick", "wait 1");
		Assert.Equal(new[] { "split" }, PlayHavenManager.contentRequests);
	}

	[Fact]
	public void Ads_NextProviderWhenOneCannotCacheOrSupportTheAd()
	{
		Sparrow sparrow = World.Boot();
		// Three providers report no fill, so each placement moves to the next provider in its
		// list.
		AdMob.fill = false;
		VungleAndroid.fill = false;
		ChartboostAndroid.fill = false;

		World.Play("message AdInterstitial OnClick", "wait 1", "gui Skip Ad", "message AdVideo OnClick", "tap MoreGames", "wait 1");
		// The interstitial ends at the editor provider, while the video and the more-games button
		// both reach Fuse.
		Assert.Equal(new[] { "editor", "fuse", "fuse" }, FlurryAndroid.events.Where(e => e.name == "sf-showAd").Select(e => e.parameters["provider"]));
		Assert.Equal(1, FuseAPI.adsShown);
		Assert.Equal(1, FuseAPI.moreGamesShown);

		World.Play("message AdRewarded OnClick", "wait 1");
		Assert.Contains("Test Ad (Rewarded)", EngineHost.GuiBoxTexts);
		World.Play("gui Collect reward");
		Assert.Equal(510, sparrow.VcGetAmount());
		Assert.Equal("ad/editor", Last("sf-vc-reward")["source"]);
		// Time runs again after the editor's rewarded ad is collected.
		Assert.Equal(1f, Time.timeScale);

		// Once GetJar reports it is connected, the rewarded placement shows the GetJar prompt and
		// opens its earn screen.
		World.Play("answer No", Getjar + "Connected", "message AdRewarded OnClick", "wait 1", "answer Yes", "wait 1");
		Assert.Equal("getjar-prompt", Last("sf-showAd")["provider"]);
		Assert.Equal("showEarnUi", Last("sf-getjarp-showOffers")["mode"]);
		Assert.Contains(EngineHost.JavaCalls, c => c.Method == "showEarnUi");
	}

	[Fact]
	public void Ads_DisabledOrUnknownPlacementShowsNothing()
	{
		World.Boot();
		// The name is changed after registration, so the click asks for a placement that does not
		// exist.
		AdOnClick("AdNowhere", "other=editor").placement = "nowhere";

		World.Play("sparrow EnableAdPlacement video false", "message AdVideo OnClick", "message AdNowhere OnClick", "wait 1");
		Assert.Empty(VungleAndroid.shown);
		Assert.DoesNotContain("sf-showAd", Tracked(0));

		// Disabling another placement leaves the re-enabled video placement working.
		World.Play("sparrow EnableAdPlacement video true", "sparrow EnableAdPlacement supervideo false", "message AdVideo OnClick", "wait 1");
		Assert.Single(VungleAndroid.shown);
	}

	[Fact]
	public void Ads_RequestsWhileCachingWaitForTheCacheAndTheAdShowsOnce()
	{
		World.Boot();
		SfAd early = AdOnClick("AdEarly", "early=admob;chartboost");
		early.cacheOnStart = true;
		// One step runs the ad's start, which begins caching.
		EngineHost.Step();
		GameObject network = GameObject.Find("AdMobManager");
		// With the AdMob object inactive the cache answer is held back, so the request stays
		// pending.
		network.SetActive(false); // AdMob is slow to answer

		World.Play("message AdEarly OnClick", "wait 1");
		// A click during caching waits for that cache instead of falling through to Chartboost.
		Assert.Empty(ChartboostAndroid.interstitialsShown);
		network.SetActive(true);
		World.Play("wait 1");
		Assert.Single(AdMob.interstitialsShown);

		SfAd start = AdOnClick("AdStart", "start=admob");
		start.adShowMode = SfAd.AdShowMode.Start;
		EngineHost.Step();
		// An ad in Start mode shows once its cache is ready, without a click.
		start.CacheAd();
		World.Play("wait 2");
		Assert.Equal(2, AdMob.interstitialsShown.Count);
	}

	[Fact]
	public void Ads_ResumeAdIsBlockedRightAfterAnAd()
	{
		World.Boot();

		// Pausing and resuming shows the resume ad through Chartboost.
		World.Play("pause on", "pause off", "wait 0.5");
		Assert.Equal(new[] { "resume" }, ChartboostAndroid.interstitialsShown);
		// A resume right after another ad shows no resume ad.
		World.Play("message AdInterstitial OnClick", "wait 1", "pause on", "pause off", "wait 0.5");
		Assert.Single(AdMob.interstitialsShown);
		Assert.Single(ChartboostAndroid.interstitialsShown);
		// After 60 seconds the resume ad is allowed again.
		World.Play("wait 60", "pause on", "pause off", "wait 0.5");
		Assert.Equal(2, ChartboostAndroid.interstitialsShown.Count);
	}

	[Fact]
	public void Ads_AdMobAutoCacheShowsTheAdCachedInTheBackground()
	{
		// With autocache set, AdMob caches an interstitial during boot.
		Launch(s => PlayerPrefs.SetString("sf-admob-autocache", "1"));
		Assert.Single(AdMob.requests);
		Assert.True(AdMob.isInterstitalReady());

		World.Play("message AdInterstitial OnClick", "wait 1");
		Assert.Single(AdMob.interstitialsShown);
		// Showing the cached ad does not request a new one at once; the next request follows after
		// the wait.
		Assert.Single(AdMob.requests);
		World.Play("wait 10");
		Assert.Equal(2, AdMob.requests.Count);
	}

	// ---- GetJar vouchers ----

	[Fact]
	public void GetJar_QueuedVoucherIsRedeemedAndRewardedOnce()
	{
		Sparrow sparrow = World.Boot();

		// A queued token from background work is redeemed once GetJar is connected, with the user
		// id and the object and method to answer to.
		World.Play(Getjar + "Connected", Getjar + "BackgroundWorkFinished {\"getjar.voucher_token\":\"v-1\"}");
		EngineHost.JavaCall redeem = EngineHost.JavaCalls.Single(c => c.Method == "redeemVoucher");
		Assert.Equal(new object[] { "v-1", sparrow.GetUserUid(), "GetJar Config", "OnVoucherRedeemed" }, redeem.Args);

		// The same voucher arrives twice but pays only once, 500 plus 100, and is confirmed once.
		World.Play(Voucher("v-1", 100), Voucher("v-1", 100));
		Assert.Equal(600, sparrow.VcGetAmount());
		Assert.Equal("ad/getjar", Last("sf-vc-reward")["source"]);
		Assert.Single(EngineHost.JavaCalls, c => c.Method == "confirmVoucher");
	}

	[Fact]
	public void GetJar_ResolutionAndActivityResultsBeforeTheVouchersAndFailuresReported()
	{
		Sparrow sparrow = World.Boot();
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			// A failure with a resolution opens the resolution screen, and its activity result
			// reconnects; the earn screen's result then redeems the returned token, and both
			// non-zero status codes are only logged.
			World.Play(Getjar + "ConnectionFailed {\"has_resolution\":true,\"error_code\":4}", "message AdOffers OnClick", "wait 1",
				Getjar + "OnActivityResult {\"result_code\":-1,\"request_code\":31}", Getjar + "Connected",
				Getjar + "OnActivityResult {\"result_code\":-1,\"request_code\":32,\"data\":{\"getjar.voucher_token\":\"v-2\"}}",
				Getjar + "OnVoucherRedeemed {\"status_code\":3}", Getjar + "OnVoucherRedeemed {\"status_code\":5}");
		}
		finally
		{
			// Restored in finally so that the console is not left captured when the play throws.
			Console.SetOut(console);
		}
		Assert.Equal(new[] { "showResolutionUi", "connect", "showEarnUi", "redeemVoucher" },
			EngineHost.JavaCalls.Select(c => c.Method).Where(m => m != "isConnected").Skip(3));
		Assert.Equal("showResolutionUi", Last("sf-getjar-showOffers")["mode"]);
		Assert.Contains("Voucher Already Redeemed", log.ToString());
		Assert.Contains("non-success statusCode: 5", log.ToString());
		Assert.Equal(500, sparrow.VcGetAmount());
	}

	// ---- levels ----

	[Fact]
	public void Levels_CompleteCapsStarsUnlocksTheNextLevelAndFiresEvents()
	{
		Sparrow sparrow = World.Boot();
		List<string> fired = new List<string>();
		sparrow.OnLevelUnlock += s => fired.Add("unlock " + s.GetCurrentGroup() + s.GetCurrentLevel());
		sparrow.OnLevelComplete += s => fired.Add("complete " + s.GetCurrentGroup() + s.GetCurrentLevel());

		// Five stars are stored as 3, and the unlock event for the next level fires before the
		// completion event.
		World.Play("level city 0 LevelComplete 5 1200");

		Assert.Equal(new[] { "unlock city1", "complete city0" }, fired);
		Assert.Equal(3, sparrow.LvGetLevelUserState("city", 0).GetLevelStars());
		Assert.False(sparrow.LvGetLevelUserState("city", 1).IsLocked());
		Assert.True(sparrow.LvGetLevelUserState("city", 2).IsLocked());
	}

	[Fact]
	public void Levels_ScoresAndStarsAggregateOverLevelGroupAndGame()
	{
		Sparrow sparrow = World.Boot();

		Assert.True(sparrow.LvGetLevelUserState("highway", 0).IsLocked());
		World.Play("level city 0 LevelComplete 3 1200", "level city 0 LevelComplete 2 800", "level city 0 LevelFailed 300",
			"level city 2 LevelComplete 2 900", "level highway 1 LevelComplete 4 50");

		SfLibLevelUserState city0 = sparrow.LvGetLevelUserState("city", 0);
		// Best stars 3, last 2, highest score 1200 and lowest 300 from the failure, last 300, one
		// failure and three plays.
		Assert.Equal(new[] { 3, 2, 1200, 300, 300, 1, 3 }, new[] { city0.GetLevelStars(), city0.GetLastLevelStars(), city0.GetHighestLevelScore(),
			city0.GetLowestLevelScore(), city0.GetLastLevelScore(), city0.GetLevelFailedCount(), city0.GetLevelPlayedCount() });
		// The city group adds its levels: stars 3 + 2 = 5, highest 1200 + 900 = 2100, lowest 300 +
		// 900 = 1200.
		Assert.Equal(new[] { 5, 2100, 1200 }, new[] { city0.GetGroupAggregatedStars(), city0.GetGroupAggregatedHighestScore(), city0.GetGroupAggregatedLowestScore() });
		// The game adds highway level 1, whose 4 stars are stored as 3: stars 8, highest 2150,
		// lowest 1250.
		Assert.Equal(new[] { 8, 2150, 1250 }, new[] { city0.GetAggregatedStars(), city0.GetAggregatedHighestScore(), city0.GetAggregatedLowestScore() });
		Assert.False(sparrow.LvGetLevelUserState("highway", 0).IsLocked());

		SfLibLevelUserState level = sparrow.LvGetLevelUserState("city", 2);
		// At the end of a group NextLevel fails unless told to cross into the next group.
		Assert.False(level.NextLevel());
		Assert.True(level.NextLevel(true));
		Assert.Equal("highway0", level.GetCurrentGroup() + level.GetCurrentLevel());
		Assert.True(level.PrevLevel(true));
		Assert.Equal("city2", level.GetCurrentGroup() + level.GetCurrentLevel());
		// Level 3 of city does not exist, so no state is returned.
		Assert.Null(sparrow.LvGetLevelUserState("city", 3));
	}

	// ---- tracking and social ----

	[Fact]
	public void Tracking_FlurrySessionFollowsPausesAndSocialButtonsTrackOrOpenThePage()
	{
		World.Boot();

		World.Play("message Leaderboards OnClick", "message Achievements OnClick", "pause on", "message FacebookIcon OnClick", "pause off", "sparrow TrackLevel 3");

		Assert.Equal(new[] { "sf.showLeaderboards", "sf.showAchievements" }, Tracked(0).Where(e => e.StartsWith("sf.")));
		Assert.Equal(new[] { "http://www.facebook.com/hotpursuit.example" }, EngineHost.OpenedUrls);
		// The pause ends the first Flurry session and the resume starts a second.
		Assert.Equal(new[] { 2, 1 }, new[] { FlurryAndroid.sessionsStarted, FlurryAndroid.sessionsEnded });
		Assert.True(FlurryAndroid.events.Last().inSession);
		Assert.Equal("3", Last("sf-level")["level"]);
		Assert.Equal(new[] { 3 }, FuseAPI.levels);
		Assert.Contains(FuseAPI.events, e => e.name == "sf.showAchievements");
	}

	[Fact]
	public void Tracking_OldFuseConfigTracksPurchasesAndCoins()
	{
		Sparrow sparrow = Launch(s => {
			FuseAPI.sessionLoginError = 5;
			// A FuseboxxConfig child with a game id makes the old Fuse integration register as
			// fuseOLD.
			Build.Child<FuseboxxConfig>("FuseboxxConfig", s.transform).gameId = "old-fuse";
		});
		Assert.Equal("fuseOLD", SfLibAdPlacementManager.getAdIntegrationProvider("fuse").getName());
		Assert.Equal("sf-fuse-out", Tracked(0)[2]);

		World.Play("sparrow VcSpendAmount 100");
		Assert.True(Unibiller.CompletePurchaseForTest("gp1"));
		// The currency report holds the 400 left after spending 100.
		Assert.Equal(new[] { 1, 400 }, FuseAPI.currencies.First());
		Assert.Equal(2.99, FuseAPI.purchases.Single().price);
		Assert.Contains(FuseAPI.events, e => e.name == "sf-payment-done" && e.paramValue == "gp1");

		// With Vungle and Chartboost unfilled, the video falls through to the old Fuse
		// integration.
		VungleAndroid.fill = false;
		ChartboostAndroid.fill = false;
		World.Play("message AdVideo OnClick", "wait 1", "tap MoreGames", "wait 1");
		Assert.Equal("fuseOLD", Last("sf-showAd")["provider"]);
		Assert.Equal(1, FuseAPI.adsShown);
		Assert.Equal(1, FuseAPI.moreGamesShown);
	}

	// ---- dialogs ----

	[Fact]
	public void Dialogs_ConfirmedLikeRewardsAndCancelledOfferIsDropped()
	{
		Sparrow sparrow = World.Boot();

		// Confirming the like opens the page and pays 25 coins, taking 500 to 525.
		World.Play("message AdSocial OnClick", "wait 1", "answer YES", "wait 1");
		Assert.Equal(525, sparrow.VcGetAmount());
		Assert.Equal(new[] { "http://www.facebook.com/hotpursuit.example" }, EngineHost.OpenedUrls);
		Assert.Equal("Congratulation - You earned 25 Coins", EtceteraAndroid.openAlert.title);

		// Cancelling the offer removes the temporary dialog without leaving any GUI text.
		World.Play("answer cancel", "wait 1");
		Assert.Null(GameObject.Find("sf.temp.dialog"));
		Assert.Empty(EngineHost.GuiBoxTexts);
		Assert.Equal(2, EtceteraAndroid.alertsShown.Count);

		// A liked page is not offered again: the social slot goes to Fuse's notifications.
		World.Play("message AdSocial OnClick", "wait 1");
		Assert.Equal(1, FuseAPI.notificationsShown);
	}

	class DialogAnswers : MonoBehaviour
	{
		public List<string> got = new List<string>();
		/// <summary>
		/// Receives the dialog's answer by method name when it is broadcast.
		/// </summary>
		void OnSfDialogConfirm() { got.Add("confirm"); }
		void OnSfDialogCancel() { got.Add("cancel"); }
	}

	[Fact]
	public void Dialogs_SfDialogFreezesTimeUntilAnsweredAndBroadcastsTheAnswer()
	{
		World.Boot();
		new GameObject("RateDialog").AddComponent<SfDialog>();
		DialogAnswers answers = new GameObject("Listener").AddComponent<DialogAnswers>();

		// The first step starts the dialog, which stops time until it is answered.
		EngineHost.Step();
		Assert.Equal(0f, Time.timeScale);
		World.Play("message RateDialog triggerOnSfDialogConfirm");
		Assert.Equal(new[] { "confirm" }, answers.got);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.Find("RateDialog"));

		SfStandardDialog.QuickShowDialogYesNo("Rate?", "", "Yes", "No", () => answers.got.Add("yes"), () => answers.got.Add("no"));
		EngineHost.Step();
		// Only the first answer counts, since the dialog is destroyed once it has answered.
		World.Play("answer No", "wait 1", "answer Yes", "wait 1");
		Assert.Equal(new[] { "confirm", "no" }, answers.got);
		Assert.Null(GameObject.Find("sf.temp.dialog"));

		// A dialog kept when done answers again when it is shown again.
		SfStandardDialog kept = new GameObject("KeptDialog").AddComponent<SfStandardDialog>();
		// Kept when done, the dialog can be shown again and raises OnConfirm each time.
		kept.destroyWhenDone = false;
		kept.OnConfirm += () => answers.got.Add("yes");
		EngineHost.Step();
		kept.ShowDialog();
		World.Play("answer Yes", "wait 1");
		kept.ShowDialog();
		World.Play("answer Yes", "wait 1");
		Assert.Equal(new[] { "confirm", "no", "yes", "yes" }, answers.got);
	}
}
