/*
 * Builds the boot scene's object tree: a Sparrow root with its start scene, starting currency and
 * ad placements, and under it child objects for virtual goods, level groups, purchases, billing,
 * integration configs, ad components and competition entries. GameHost registers Create under Name
 * and loads this scene first, then steps frames until the menu named in startScene is loaded. Good
 * and Purchase each add one configured child under the parent they are given.
 */
using UnityEngine;

/// <summary>
/// The boot scene: the Sparrow object (development mode, start scene "menju") with what the
/// framework finds under it: virtual goods, level groups, purchases, the biller and each
/// integration's config object, switched on by Resources/Sparrow/testsettingsAndroid.xml.
/// </summary>
public static class BootScene
{
	/// <summary>
	/// Key GameHost registers Create under and passes to its first LoadScene call.
	/// </summary>
	public const string Name = "boot";

	/// <summary>
	/// The word before "=" in each entry is a placement name, and the SfAd components set the same
	/// strings: "morecoins" and "resume" here, and the other names in the menu scene.
	/// </summary>
	public static readonly string[] Placements =
	{
		"interstitial=admob,#2;chartboost,%50;editor|*5",
		"moregames=chartboost;fuse",
		"rewarded=vungle-prompt;getjar-prompt;editor",
		"video=vungle;fuse",
		"offers=getjar;playhaven",
		"social=fb-like;fuse-notify",
		"morecoins=editor",
		"resume=chartboost",
	};

	public static void Create()
	{
		GameObject root = new GameObject("Sparrow");
		Sparrow sparrow = root.AddComponent<Sparrow>();
		sparrow.teldanexId = "hotpursuit";
		sparrow.startScene = MenuScene.Name;
		sparrow.vcInitialAmount = 500;
		// Clone gives Sparrow its own array, so changing adPlacements leaves the shared static
		// Placements untouched for any later call to Create.
		sparrow.adPlacements = (string[])Placements.Clone();
		Transform t = root.transform;

		Transform goods = Build.Obj("virtualGoods", t).transform;
		// Arguments are initial quantity, max quantity and unit price in virtual currency.
		// "nitro-boost", for example, starts at 0, caps at 5 and costs 120.
		Good(goods, "nitro-boost", 0, 5, 120);
		Good(goods, "armor-plate", 1, -1, 300);
		Good(goods, "no-ads", 0, 1, 0);

		Transform levels = Build.Obj("levels", t).transform;
		// The group names "city" and "highway" are also the names GameScene gives its two road
		// generators.
		SfLevelGroupConfig city = Build.Child<SfLevelGroupConfig>("city", levels);
		city.nrOfLevels = 3;
		// The chain runs from city (3 levels) to highway (2 levels), and highway starts with its
		// first level locked.
		city.nextGroupConfig = Build.Child<SfLevelGroupConfig>("highway", levels);
		city.nextGroupConfig.nrOfLevels = 2;
		city.nextGroupConfig.firstLevelIsUnlocked = false;

		Transform purchases = Build.Obj("purchases", t).transform;
		Purchase(purchases, "gp1", 1000, 0.99);
		Purchase(purchases, "gp2", 3000, 1.99);
		Purchase(purchases, "gp3", 8000, 4.99);
		Purchase(purchases, "gp4", 20000, 9.99);
		// This purchase reuses the currency defaults from Purchase, then overrides them into a
		// non-consumable entry tied to the good. _virtualGoodId must equal the uid passed to Good
		// above ("no-ads").
		SfPurchase noAds = Purchase(purchases, "gp-noads", 1, 2.99);
		noAds._isCurrency = false;
		noAds._virtualGoodId = "no-ads";
		noAds._consumable = false;

		GameObject biller = Build.Obj("biller", t);
		SfBillerConfig billerConfig = biller.AddComponent<SfBillerConfig>();
		// The chained assignment gives all three platform fields the same biller value.
		billerConfig._androidBiller = billerConfig._iosBiller = billerConfig._editorBiller = SfBillerConfig.enBillers.UNIBILL;
		biller.AddComponent<SfUnibillConfig>();

		GameObject testAd = Build.Prefab("TestAd");
		testAd.AddComponent<TestAdUnit>();
		// The TestAd prefab, now carrying a TestAdUnit, becomes the template SfEditorTestAds
		// instantiates.
		Build.Child<SfEditorTestAds>("SfEditorTestAds", t).prefabTestAd = testAd.transform;
		Build.Child<SfAdMobConfig>("SfAdMobConfig", t);
		Build.Child<SfChartBoostConfig>("SfChartBoostConfig", t);
		Build.Obj("FuseAPI", t);
		Build.Child<SfFuseboxxConfig>("SfFuseboxxConfig", t);
		Build.Child<SfGetJarConfig>("GetJar Config", t);
		Transform playHaven = Build.Child<SfPlayHavenConfig>("SfPlayHavenConfig", t).transform;
		// Once it is inactive, GameObject.Find cannot return it, so GameHost's tap and message
		// commands cannot reach it by name.
		Build.Child<PlayHavenManager>("PlayHavenManager", playHaven).gameObject.SetActive(false);
		Build.Child<SfVungleConfig>("SfVungleConfig", t);
		Build.Child<SfFlurryConfig>("SfFlurryConfig", t);
		Build.Child<SfFacebookConfig>("SfFacebookConfig", t).fabebookPageUrl = "http://www.facebook.com/hotpursuit.example";
		Build.Child<FbLikeConfig>("FbLikeConfig", t).facebookUrl = "http://www.facebook.com/hotpursuit.example";

		GameObject listener = Build.Obj("SparrowListner", t);
		SfAd moreCoins = listener.AddComponent<SfAd>();
		moreCoins.adShowMode = SfAd.AdShowMode.Manual;
		moreCoins.placement = "morecoins";
		moreCoins.rewards = SfAd.Rewards.Optional;
		// SparrowListner gets the manual "morecoins" ad that shares its object.
		listener.AddComponent<SparrowListner>().adMoreCoins = moreCoins;
		SfAd resume = Build.Child<SfAd>("ResumeAd", t);
		// GameHost's "pause" command calls ApplicationPause, which is what an AppResume ad reacts
		// to.
		resume.adShowMode = SfAd.AdShowMode.AppResume;
		resume.placement = "resume";

		Transform competition = Build.Obj("competition", t).transform;
		Build.Child<SfLeaderboardConfig>("best-run", competition).title = "Best run";
		// The child name "first-takedown" is the id the menu's FirstTakedown competition unlocks.
		Build.Child<SfAchievementConfig>("first-takedown", competition).title = "First takedown";
	}

	static void Good(Transform parent, string uid, int initial, int max, int price)
	{
		SfVirtualGood good = Build.Child<SfVirtualGood>(uid, parent);
		good.initialQuantity = initial;
		good.maxQuantity = max;
		good.vcUnitPrice = price;
		// The title is just the uid, so show output and events print the id.
		good.title = uid;
	}

	static SfPurchase Purchase(Transform parent, string id, int amount, double price)
	{
		// id becomes both the object name and _id. The menu's coin packs refer to "gp1".."gp4"
		// through transaction_ID.
		SfPurchase purchase = Build.Child<SfPurchase>(id, parent);
		purchase._id = id;
		purchase._isCurrency = true;
		purchase._amount = amount;
		purchase._consumable = true;
		purchase.trackingPrice = price;
		return purchase;
	}
}
