/*
 * Sparrow is a persistent singleton MonoBehaviour that sets up a game's shared services at startup
 * and then stays alive across scene loads. Start runs in a fixed order: it creates the install
 * date and user id, downloads or reads cached XML settings into SfLibUserData config, and
 * optionally waits for a FuseAPI session. It then registers ad placements, seeds currency and
 * goods in PlayerPrefs, hooks up SfLibBillerManager, broadcasts SfStart and loads the start scene.
 * Currency and goods change only through the Vc and Vg methods, which store the new value in
 * PlayerPrefs, track it through TrackEvent and raise the matching C# event. Billing callbacks are
 * tracked, scored with RegisterCheapo and then passed on to the public biller events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Random = UnityEngine.Random;
using UnityEngine;

/// <summary>
/// The lookups in VgGetItem and LvGetLevelGroupConfig use absolute paths, so goods and level groups
/// must sit under virtualGoods and levels children of this object.
/// </summary>
public class Sparrow : MonoBehaviour
{
	#region Types
	/// <summary>
	/// Change events report the value before and after the change; the reward variants also carry
	/// the source string given to VcReward or VgReward, which may be null.
	/// </summary>
	public delegate void EventChangeVC(int oldAmount, int newAmount);
	public delegate void EventRewardVC(int oldAmount, int newAmount, string source);
	public delegate void EventChangeVG(SfVirtualGood vg, int oldQuantity, int newQuantity);
	public delegate void EventRewardVG(SfVirtualGood vg, int oldQuantity, int newQuantity, string source);
	/// <summary>
	/// Raised once, near the end of Start, and only when data handed to initOnlineSettings in this
	/// session parsed with a settings element; a cached copy never raises it.
	/// </summary>
	public delegate void EventOnlineSettings(XmlDocument onlineSettings);

	// Events propagated by PlayerPrefs.
	public delegate void EventLevel(SfLibLevelUserState levelState);
	#endregion

	#region PlayerPrefs
	/// <summary>
	/// The -1 default used when reading these keys marks "never written", so start values are
	/// stored once and a saved 0 is kept.
	/// </summary>
	private const string C_VC_AMOUNT	= "sf.vc.amount";
	/// <summary>
	/// Joined with a good's GameObject name, so each good keeps its quantity under its own key;
	/// renaming the object starts a fresh count.
	/// </summary>
	private const string C_VG_QPREFIX 	= "sf.vgq.";
	private const string C_INSTALLDATE	= "sf.installdate";
	private const string C_UID			= "sf.uid";
	#endregion

	#region Console params
	/// <summary>
	/// Chooses the store parameter that getOnlineSettingsUrl adds to the settings request.
	/// </summary>
	public enum AndroidStore : int
	{
		GooglePlay = 0,
		Amazon
	}

	/// <summary>
	/// When empty, getOnlineSettingsUrl returns null and Start makes no settings request.
	/// </summary>
	public string teldanexId;
	public AndroidStore androidStore;

	/// <summary>
	/// The amount of virtual currency a player gets on the first session.
	/// </summary>
	public int vcInitialAmount;

	/// <summary>
	/// Defines the start scene.
	/// </summary>
	public string startScene;

	/// <summary>
	/// Defnines the start scene, if the game is lauched the first time
	/// </summary>
	public string startSceneFirstLaunch;

	#endregion

	#region Instance
	/// <summary>
	/// Set in Awake, so GetInstance returns null until a Sparrow has woken, and a later Sparrow's
	/// Awake replaces it.
	/// </summary>
	private static Sparrow instance;
	#endregion

	#region Events
	public event Sparrow.EventChangeVC OnChangeVC;
	public event Sparrow.EventRewardVC OnRewardVC;
	public event Sparrow.EventChangeVG OnChangeVG;
	public event Sparrow.EventRewardVG OnRewardVG;
	public event Sparrow.EventOnlineSettings OnOnlineSettings;
	public event Sparrow.EventLevel OnLevelComplete;
	public event Sparrow.EventLevel OnLevelFailed;
	public event Sparrow.EventLevel OnLevelUnlock;
	#endregion

	#region RunTimeProperties
	/// <summary>
	/// True only after fresh data parsed as valid in this session; falling back to the cached copy
	/// leaves it false.
	/// </summary>
	private bool gotOnlineSettings		= false;
	private XmlDocument onlineSettingsDoc;
	/// <summary>
	/// Set by initUidAndInstallSettings when no install date was stored yet.
	/// </summary>
	private bool isFirstTimeStart		= false;
	private string userUID				= null;
	/// <summary>
	/// Set by OnApplicationQuit and read by OnDisable.
	/// </summary>
	private bool isQuiting				= false;
	#endregion

	#region Auto Properties
	/// <summary>
	/// When false, Start skips the request and initOnlineSettings returns at once, so config keeps
	/// the values stored earlier.
	/// </summary>
	public bool onlineSettings		= true;
	/// <summary>
	/// Replaces downloaded settings with the Resources test file and lets inspector ad placements
	/// overwrite stored config.
	/// </summary>
	public bool developmentMode		= true;
	public string[] adPlacements;
	public string appVersion		= "1.0";
	public int buildVersion			= 1;
	public string vcName			= "Coins";
	private List<SfVirtualGood> virtualGoods = new List<SfVirtualGood>();
	/// <summary>
	/// Disabled placements, lowercased, each enclosed by semicolons; after disabling "Menu" and
	/// "End" it reads ";menu;end;". A lookup for ";menu;" therefore cannot match a name that only
	/// contains "menu".
	/// </summary>
	private String adPlacesDisabled = ";";
	
	/// <summary>
	/// Makes onFuseConfig skip the first reload, because Start calls initAdPlacements itself after
	/// the Fuse wait.
	/// </summary>
	private bool skipFirst = true;
	#endregion

	#region Fuse
	/// <summary>
	/// Each tracking method forwards to FuseAPI only while this is true; errors and the start
	/// timeout clear it.
	/// </summary>
	private bool isFuseEnabled = false;
	/// <summary>
	/// Start polls this flag while it waits for the session; callbacks and the timeout clear it.
	/// </summary>
	private bool isFuseConnectionInProgress = false;
	#endregion

	#region AdBlocker
	/// <summary>
	/// Internal member for enableing/disabling ad loading when thre is no internet connection
	/// </summary>
	[HideInInspector]
	public SfAdBlocker _adBlocker;
	#endregion

	#region Object Internal
	
	/// <summary>
	/// Awake runs before any Start, so GetInstance already works when Start methods of the scene's
	/// scripts run.
	/// </summary>
	void Awake()
	{
		// If no instance of SfAdBlocker is available, attach it to self
		if (this._adBlocker == null)
			this._adBlocker = gameObject.AddComponent<SfAdBlocker>();
		
		// Renames the object to "Sparrow" so the absolute paths in VgGetItem and
		// LvGetLevelGroupConfig resolve against it.
		gameObject.name = this.GetType().ToString();
		// Keeps this object alive through the scene loads that Start triggers at its end.
		DontDestroyOnLoad(this);
		instance = this;
		
		if(developmentMode)
			Debug.LogWarning("WARNING: App is running in development (debug) mode. Don't use this setting for a release build!");
	}
	#endregion

	#region Public Methods

	/// <summary>
	/// Determines whether is first time start the specified parameter.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is first time start; otherwise, <c>false</c>.
	/// </returns>
	public bool IsFirtTimeStart()
	{
		return isFirstTimeStart;
	}

	private void initVirtualCurrency()
	{
		// A config value from the settings wins; otherwise the inspector name stays.
		vcName = SfLibUserData.GetConfig("sf-vc-name", vcName);
		
		// Writes the start amount only on the first run; later runs keep the balance.
		if(PlayerPrefs.GetInt(C_VC_AMOUNT, -1) == -1)
			PlayerPrefs.SetInt(C_VC_AMOUNT, SfLibUserData.GetConfigInt("sf-vc-start-amount", vcInitialAmount));
	}

	private void initVirtualGoods()
	{
		// Collects every active SfVirtualGood in the loaded scenes, wherever it sits in the
		// hierarchy.
		SfVirtualGood[] vgs = FindObjectsOfType(typeof(SfVirtualGood)) as SfVirtualGood[];
		
		foreach(SfVirtualGood vg in vgs)
		{
			// initVirtualGood always returns true, so every good found is listed.
			if(initVirtualGood(vg))
				virtualGoods.Add(vg);
		}
	}

	private bool initVirtualGood(SfVirtualGood vg)
	{
		string key = C_VG_QPREFIX + vg.gameObject.name;
		// Seeds the good's initial quantity only when no quantity has been stored yet.
		if(PlayerPrefs.GetInt(key, -1) == -1)
			PlayerPrefs.SetInt(key, vg.initialQuantity);
		return true;
	}

	/// <summary>
	/// Two passes. The first syncs the inspector array with config keys sf-ad-0, sf-ad-1 and so on.
	/// The second registers placements with SfLibAdPlacementManager by index, stopping at the first
	/// empty one.
	/// </summary>
	private void initAdPlacements()
	{
		if(adPlacements != null)
		{
			for(int i = 0; i < adPlacements.Length; i++)
			{
				if(adPlacements[i] != null && adPlacements[i].Length > 0)
				{
					// The inspector value is stored when config has none for this index or in
					// development mode; otherwise the stored value replaces the inspector entry.
					// Example outside development mode: inspector ["a","b"] with sf-ad-0="x" gives
					// adPlacements ["x","b"] and stores sf-ad-1="b".
					if((SfLibUserData.GetConfig("sf-ad-" + i, string.Empty).Length == 0) || developmentMode)
						SfLibUserData.SetConfig("sf-ad-" + i, adPlacements[i]);
					else //bacl to old settings!		
						adPlacements[i] = SfLibUserData.GetConfig("sf-ad-" + i, string.Empty);
				}
			}
		}
		
		bool hasPlacement = true;
		int cmp = 0;
		// A gap ends the list: with sf-ad-0 and sf-ad-2 set but sf-ad-1 empty, only sf-ad-0 is
		// registered.
		while(hasPlacement)
		{
			string placement;
			// In development mode the inspector array is read while its indexes last, then config
			// keys past its length are tried.
			if(developmentMode && cmp < adPlacements.Length)
				placement = adPlacements[cmp];
			else
				placement = SfLibUserData.GetConfig("sf-ad-" + cmp, string.Empty);
			
			if(placement != null && placement.Length > 0)
				SfLibAdPlacementManager.addAdPlacement(placement);
			else
				hasPlacement = false;
			++cmp;
		}
	}

	/// <summary>
	/// A placement counts as enabled when it is absent from the disabled list; matching ignores
	/// case because both sides are lowercased. A null or empty name counts as disabled.
	/// </summary>
	public bool IsAdPlacementEnabled(string placement)
	{
		if(placement == null || placement.Length == 0)
			return false;
		
		placement = ";" + placement.ToLower() + ";";
		return adPlacesDisabled.IndexOf(placement) <= -1;
	}

	/// <summary>
	/// Enabling replaces ";name;" with ";" so the separators around it stay, e.g. ";menu;end;"
	/// becomes ";menu;". Disabling appends "name;" after the trailing semicolon that is already
	/// there.
	/// </summary>
	public void EnableAdPlacement(string placement, bool enabled)
	{
		if(enabled)
		{
			if(!IsAdPlacementEnabled(placement))
				adPlacesDisabled = adPlacesDisabled.Replace(";" + placement.ToLower() + ";", ";");
		}
		else
		{
			if(IsAdPlacementEnabled(placement))
				adPlacesDisabled = adPlacesDisabled + placement.ToLower() + ";";
		}
	}

	public void OpenFacebookPage()
	{
		SfFacebookConfig.OpenFacebookPage();
	}

	public static Sparrow GetInstance()
	{
		return instance;
	}
	#endregion

	#region Public Members
	public string GetAppVersion()
	{
		return appVersion;
	}

	/// <summary>
	/// Non-positive amounts are ignored. The add is tracked before the new total is saved, and
	/// listeners then get old and new totals: 50 plus 20 tracks total 70 and fires (50, 70).
	/// </summary>
	public void VcAddAmount(int amount)
	{
		if(amount <= 0) return;
		int oldAmount = PlayerPrefs.GetInt(C_VC_AMOUNT, 0);
		TrackVcAdd(oldAmount, amount);
		PlayerPrefs.SetInt(C_VC_AMOUNT, oldAmount + amount);
		if(OnChangeVC != null)
			OnChangeVC(oldAmount, oldAmount+amount);
	}
	/// <summary>
	/// The resulting total goes as a text parameter and the added amount as the numeric value.
	/// </summary>
	public void TrackVcAdd(int current, int added)
	{
		TrackEvent("sf-vc-add", "total", "" + (current + added), "added", added);
		if (isFuseEnabled)
			FuseAPI.RegisterCurrency(1, current + added);
	}

	public int VcGetAmount()
	{
		return PlayerPrefs.GetInt(C_VC_AMOUNT, 0);
	}

	/// <summary>
	/// An amount above the balance does nothing: nothing is tracked, saved or raised, and the
	/// caller gets no signal. VcPurchase checks the balance before it calls this.
	/// </summary>
	public void VcSpendAmount(int amount)
	{
		if(amount <= 0) return;
		int oldAmount = VcGetAmount();
		if(amount > 0 && amount <= oldAmount)
		{
			TrackVcSpend(oldAmount, amount);
			PlayerPrefs.SetInt(C_VC_AMOUNT, oldAmount - amount);
			if(OnChangeVC != null)
				OnChangeVC(oldAmount, oldAmount - amount);
		}
	}
	public void TrackVcSpend(int current, int spend)
	{
		TrackEvent("sf-vc-spend", "total", "" + (current - spend), "spent", spend);
		if (isFuseEnabled)
			FuseAPI.RegisterCurrency(1, current - spend);
	}

	/// <summary>
	/// The reward goes through VcAddAmount, so OnChangeVC fires and the add is tracked before the
	/// reward itself is tracked and OnRewardVC fires. Listeners to both events see the same reward
	/// twice.
	/// </summary>
	public void VcReward(int amount, string source)
	{
		if(amount <= 0) return;
		int oldAmount = VcGetAmount();
		VcAddAmount(amount);
		TrackVcReward(amount, source);
		if(OnRewardVC != null)
			OnRewardVC.Invoke(oldAmount, VcGetAmount(), source);
	}
	public void TrackVcReward(int amount, string source)
	{
		TrackEvent("sf-vc-reward", "source", source !=null?source:"<unknown>", "reward", amount);
		if (isFuseEnabled)
		{
			// This running total is kept only while FuseAPI is enabled, so rewards given while it
			// is off are not counted. TrackVgReward adds to the same key.
			int overall = PlayerPrefs.GetInt("_fuse.total.rewareded", 0);
			overall += amount;
			PlayerPrefs.SetInt("_fuse.total.rewareded", overall);
			FuseAPI.RegisterCurrency(4, overall);
		}
	}

	public void VcReward(int amount)
	{
		VcReward(amount, null);
	}
	
	/// <summary>
	/// An unknown id resolves to null, which makes the check return false.
	/// </summary>
	public bool VcCheckPurchase(string uid, int quantity)
	{
		return VcCheckPurchase(VgGetItem(uid), quantity);
	}

	public bool VcCheckPurchase(SfVirtualGood vg, int quantity)
	{
		if(vg != null && quantity > 0)
		{
			// A maxQuantity of -1 means no cap; otherwise owned plus requested must fit. With max
			// 5 and 3 owned, at most 2 more pass. Unit price times quantity must not exceed the
			// current balance.
			if(vg.maxQuantity == -1 || (vg.GetQuantity() + quantity) <= vg.maxQuantity)
			{
				int price = vg.vcUnitPrice * quantity;
				if(price <= VcGetAmount())
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The steps run in this order: check, track, spend, then add the goods. A total price of 0
	/// skips VcSpendAmount, so free goods raise no currency change.
	/// </summary>
	public bool VcPurchase(SfVirtualGood vg, int quantity)
	{		
		if(VcCheckPurchase(vg, quantity))
		{
			if(!vg.disableTracking)
				TrackVcPurchase(vg.gameObject.name, quantity, vg.vcUnitPrice * quantity);
			
			int price = vg.vcUnitPrice * quantity;
			if(price > 0)
				VcSpendAmount(price);
			VgIncrease(vg, quantity);
			return true;
		}
		return false;
	}
	public void TrackVcPurchase(string item, int quantity, int totalPrice)
	{
		TrackEvent("sf-vc-purchase", "item", item, "vc-price", totalPrice);
	}

	public SfVirtualGood VgGetItem(string uid)
	{
		// The good's GameObject name is its id, and it must be a child of the root Sparrow
		// object's virtualGoods child.
		GameObject og = GameObject.Find("/Sparrow/virtualGoods/" + uid);
		if(og != null)
			return og.GetComponent<SfVirtualGood>();
		return null;
	}
	public List<SfVirtualGood> VgGetAllItems()
	{
		// Returns the live list filled by initVirtualGoods; it stays empty until Start reaches
		// that step.
		return (virtualGoods);
	}

	public void VgIncrease(SfVirtualGood vg, int quantity)
	{
		if(vg != null && quantity > 0)
		{
			int oldQuantity = vg.GetQuantity();
			int newQuantity = oldQuantity + quantity;
			// Clamps to a set cap: with max 5, 4 owned and 3 added, 5 is stored. At the cap,
			// nothing is saved, tracked or raised.
			if(vg.maxQuantity > -1 && newQuantity > vg.maxQuantity)
				newQuantity = vg.maxQuantity;

			if(oldQuantity != newQuantity)
			{
				string key = C_VG_QPREFIX + vg.gameObject.name;
				PlayerPrefs.SetInt(key, newQuantity);
				if(!vg.disableTracking)
					TrackEvent("sf-vg-increase", "item", vg.title, "total-amount", newQuantity);
				if(OnChangeVG != null)
					OnChangeVG.Invoke(vg, oldQuantity, newQuantity);
			}
		}
	}

	public void VgDecrease(SfVirtualGood vg, int quantity)
	{
		if(vg != null && quantity > 0)
		{
			int oldQuantity = vg.GetQuantity();
			int newQuantity = oldQuantity - quantity;
			// Floors at 0, so decreasing an empty good does nothing.
			if(newQuantity < 0)
				newQuantity = 0;

			if(oldQuantity != newQuantity)
			{
				string key = C_VG_QPREFIX + vg.gameObject.name;
				PlayerPrefs.SetInt(key, newQuantity);
				if(!vg.disableTracking)
					TrackEvent("sf-vg-decrease", "item", vg.title, "total-amount", newQuantity);
				if(OnChangeVG != null)
					OnChangeVG.Invoke(vg, oldQuantity, newQuantity);
			}
		}
	}

	public void VgReward(SfVirtualGood vg, int quantity, string source)
	{
		if(vg != null && quantity > 0)
		{
			int newQuantity = vg.GetQuantity() + quantity; 
			// Unlike VgIncrease, a reward that would pass the cap is dropped entirely rather than
			// clamped. The tracked currency value is unit price times quantity.
			if(vg.maxQuantity == -1 || newQuantity <= vg.maxQuantity)
			{
				int oldQuantity = vg.GetQuantity();
				VgIncrease(vg, quantity);
				TrackVgReward(vg.title, source, quantity, vg.vcUnitPrice * quantity);
				if(OnRewardVG != null)
					OnRewardVG.Invoke(vg, oldQuantity, newQuantity, source);
			}
		}
	}
	public void TrackVgReward(string item, string source, int quantity, int totalVcValue)
	{
		// The good's title becomes the numeric variable's name and the quantity its value.
		TrackEvent("sf-vg-reward", "source", source !=null?source:"<unknown>", item, quantity);
		if (isFuseEnabled) {
			// Only rewards with a positive currency value add to the shared rewarded total.
			if (totalVcValue > 0) {
				int overall = PlayerPrefs.GetInt("_fuse.total.rewareded", 0);
				overall += totalVcValue;
				PlayerPrefs.SetInt("_fuse.total.rewareded", overall);
				FuseAPI.RegisterCurrency(4, overall);
			}
		}
	}

	public void VgReward(SfVirtualGood vg, int quantity)
	{
		VgReward(vg, quantity, null);
	}

	/// <summary>
	/// These string overloads resolve the id through VgGetItem; an unknown id gives null, which the
	/// target methods ignore.
	/// </summary>
	public void vgIncrease(string uid, int quantity)
	{
		VgIncrease(VgGetItem(uid), quantity);
	}

	public void VgDecrease(string uid, int quantity)
	{
		VgDecrease(VgGetItem(uid), quantity);
	}

	public void VgReward(string uid, int quantity)
	{
		VgReward(VgGetItem(uid), quantity);
	}

	public void VgReward(string uid, int quantity, string source)
	{
		VgReward(VgGetItem(uid), quantity, source);
	}

	private string getOnlineSettingsUrl()
	{
		// A null return makes Start skip the request.
		if(teldanexId == null || teldanexId.Length == 0)
			return null;
		
		string url = "http://settings.example/ads/?a=200&app=" + teldanexId;
		
		// APK
		url += "&bld=android";

		// Google Play
		if(androidStore == AndroidStore.GooglePlay)
			url += "&store=google";

		// Amazon
		else if(androidStore == AndroidStore.Amazon)
			url += "&store=amazon";
				
		// userUID is loaded by initUidAndInstallSettings, so that method has to run before this
		// one.
		url += "&uid=" + userUID;
		
		// The install time in seconds, stored on first launch.
		url += "&ad=" + PlayerPrefs.GetString(C_INSTALLDATE, string.Empty);
		url += "&v=" + buildVersion;
		
		url += "&w=" + Screen.width + "&h=" + Screen.height;
		
		return url;
	}

	public string GetUserUid()
	{
		return PlayerPrefs.GetString(C_UID, string.Empty);
	}
	private void initUidAndInstallSettings()
	{
		// An empty stored install date marks a first launch. In that case a new uid is built even
		// if one is already stored.
		string installDate = PlayerPrefs.GetString(C_INSTALLDATE, string.Empty);
		userUID = PlayerPrefs.GetString(C_UID, string.Empty);
		if(installDate.Length == 0)
		{
			isFirstTimeStart = true;
			installDate = "" + (GetTimeMillis()/1000);
			PlayerPrefs.SetString(C_INSTALLDATE, installDate);
			
			// The uid has the form <install seconds>x<1000..999999>x<0..9999>, because the upper
			// bound of the integer Random.Range is exclusive.
			userUID = installDate + "x" + Random.Range(1000, 1000000) + "x" + Random.Range(0, 10000);
			PlayerPrefs.SetString(C_UID, userUID);
		}
	}

	/// <summary>
	/// Uses the given XML if it parses and has a settings element, and saves it as the cache.
	/// Otherwise it falls back to the last cached copy. It then writes each prop under
	/// settings/sparrow/config that has both name and value attributes into SfLibUserData config,
	/// overwriting the values already there.
	/// </summary>
	private void initOnlineSettings(string dataIfOnline)
	{
		if(!onlineSettings) return;
		
		string data = dataIfOnline;
		XmlDocument doc = new XmlDocument();
		
		if(data == null || data.Length == 0)
		{
			Debug.LogWarning("Online settings not available or time-out on request!");
			data = PlayerPrefs.GetString("sf.onlinesettings", string.Empty);
			if(data != null && data.Length > 0)
				doc.LoadXml(data);
			else
				doc = null;
		}
		else
		{
			// A parse exception or a missing settings element both count as invalid data.
			bool goodData = false;
			try
			{
				doc.LoadXml(data);
				goodData = doc.DocumentElement.SelectSingleNode("//settings") != null;
			}
			catch(Exception) { goodData = false; }

			if(goodData)
			{
				// Only valid fresh data updates the cache, sets gotOnlineSettings and keeps the
				// document for OnOnlineSettings.
				gotOnlineSettings = true;
				onlineSettingsDoc = doc;
				PlayerPrefs.SetString("sf.onlinesettings", data);
			}
			else
			{
				Debug.LogWarning("Online settings file was invalid!");
				data = PlayerPrefs.GetString("sf.onlinesettings", string.Empty);
				if(data != null && data.Length > 0)
					doc.LoadXml(data);
				else
					doc = null;
			}
		}
		
		if(doc != null)
		{
			// The leading // searches the whole document, so this path may sit at any depth.
			XmlNode sparrow = doc.DocumentElement.SelectSingleNode("//settings/sparrow/config");
			if(sparrow != null)
			{
				XmlNodeList xnl = sparrow.SelectNodes("prop");
				if(xnl != null)
				{
					foreach(XmlNode xn in xnl)
					{
						if(xn.Attributes != null)
						{
							XmlAttribute xa = xn.Attributes["name"];
							XmlAttribute xv = xn.Attributes["value"];
							if(xa != null && xv != null)
								SfLibUserData.SetConfig(xa.Value, xv.Value);
						}
					}
				}
			}
		}
	}

	public bool HasLatestOnlineSettings()
	{
		return gotOnlineSettings;
	}
	
	public bool IsInternetConnected()
	{
		bool connected = false;
		// Any reachability other than NotReachable counts as connected; this reports only network
		// availability.
		if(iPhoneSettings.internetReachability != iPhoneNetworkReachability.NotReachable)
		{
			
			connected = true;
		}
		return connected;
	}
	
	/// <summary>
	/// Both error callbacks clear the flags. That ends Start's wait loop and stops later forwarding
	/// to FuseAPI.
	/// </summary>
	private void onFuseStartError(int e)
	{
		Debug.LogWarning("Fuse session error: " + e);
		isFuseEnabled = false;
		isFuseConnectionInProgress = false;
	}
	private void onFuseStartSession()
	{
		Debug.Log("Fuse session started");
	}
	private void onFuseDataError(int e, int e2)
	{
		Debug.LogWarning("Fuse data error: " + e + ", " + e2);
		isFuseEnabled = false;
		isFuseConnectionInProgress = false;
	}
	/// <summary>
	/// Clearing the in-progress flag lets Start leave its wait loop with isFuseEnabled still true.
	/// Configs received after the first one rerun initAdPlacements.
	/// </summary>
	private void onFuseConfig()
	{
		Debug.Log("Fuse config received");
		isFuseConnectionInProgress = false;
		
		if(!skipFirst) {
			Debug.Log("RELOAD AD-PLACEMENTS!!!");
			initAdPlacements();
		}
		skipFirst = false;
	}
	#endregion

	#region GameObject Sparrow

	/// <summary>
	/// The order matters. The uid comes first because the settings URL uses it. Settings come next
	/// so that the config read by later steps reflects them. Then Fuse starts, the init methods
	/// run, SfStart is broadcast, start events are tracked and the scene loads.
	/// </summary>
	IEnumerator Start()
	{
		initUidAndInstallSettings();
				
		// First trigger an online settings download, meanwhile do the others things to speed the
		// overall startup.
		string url = getOnlineSettingsUrl();
		string onlineData = null;
		if(onlineSettings && url != null)
		{
			WWW www = new WWW(url);
			yield return www;
			if(www.isDone)
				onlineData = www.text;
			else
				onlineData = null;
		}
		
		// In development mode the Resources test file replaces any downloaded text.
		if (developmentMode) {
			onlineData = ((TextAsset)Resources.Load("Sparrow/testsettingsAndroid")).ToString();
		}

		initOnlineSettings(onlineData);
		

		////// FUSE //////
		SfLibUserData.SetConfig("sf-fuse-enabled", string.Empty);
		// sf-fuse-enabled is cleared just before this and set to "true" only after a session
		// starts, so readers see this run's state.
		string fuseID 	= SfLibUserData.GetConfig("sf-fuse-appid", string.Empty);
		int fuseTO		= SfLibUserData.GetConfigInt("sf-fuse-timeout", 10000);
		if(fuseID.Length > 0)
		{
			GameObject go = GameObject.Find("FuseAPI");
			if(go != null)
			{
				// Moves FuseAPI to the scene root. A missing object is logged, but the session
				// start is still attempted.
				go.transform.parent = null;
			}
			else
				Debug.LogError("FuseAPI not found!");

			isFuseEnabled = true;
			isFuseConnectionInProgress = true;
			// Handlers are attached before StartSession, so callbacks raised during that call
			// reach them.
			FuseAPI.SessionStartReceived += onFuseStartSession;
			FuseAPI.SessionLoginError += onFuseStartError;
			FuseAPI.GameConfigurationReceived += onFuseConfig;
			FuseAPI.GameDataError += onFuseDataError;
			try
			{
				FuseAPI.StartSession(fuseID);
				Debug.Log("Start session called");
			}
			catch
			{
				Debug.Log("Blown a fuse!");
				isFuseEnabled = false;
				isFuseConnectionInProgress = false;
			}

			// Polls every 0.5 s. With the default 10000 ms timeout, that is up to 20 checks before
			// Fuse is disabled.
			float waitTime = 0.5f;
			float countdown = fuseTO/1000f;

			while(isFuseConnectionInProgress)
			{
				yield return new WaitForSeconds(waitTime);
				countdown -= waitTime;
				if(countdown <= 0)
				{
					isFuseEnabled = false;
					isFuseConnectionInProgress = false;
				}
			}

			if(isFuseEnabled)
				SfLibUserData.SetConfig("sf-fuse-enabled", "true");
		}
		////// !FUSE //////


		initAdPlacements();
		// These run after settings and Fuse, so config such as sf-vc-name and sf-vc-start-amount
		// comes from the applied settings.
		initVirtualCurrency();
		initVirtualGoods();
		initBiller();

		if(onlineSettingsDoc != null && OnOnlineSettings != null)
			OnOnlineSettings(onlineSettingsDoc);

		// Sends SfStart to every active root object and its children, so other scripts can wait
		// for this setup by implementing SfStart. Objects without that method are skipped.
		GameObject[] gos = ((GameObject[]) FindObjectsOfType(typeof(GameObject)));
		foreach(GameObject go in gos)
		{
		     // The go check skips objects destroyed while the loop runs.
		     if (go && go.transform.parent == null)
		     {
		          go.gameObject.BroadcastMessage("SfStart", SendMessageOptions.DontRequireReceiver);
		     }
		}
		
		if(isFirstTimeStart)
			TrackEvent("sf-first-start");
		TrackEvent("sf-start");

		string customStartEvent = SfLibUserData.GetConfig("sf-start-event", string.Empty); 
		if(customStartEvent != null && customStartEvent.Length > 0)
			TrackEvent(customStartEvent);
		
		// Reports a failed or timed-out Fuse start, with the timeout in whole seconds.
		if(fuseID.Length > 0 && !isFuseEnabled)
		{
			TrackEvent("sf-fuse-out", "online-settings", gotOnlineSettings?"true":"false", "time", (fuseTO/1000));
		}

		// On first launch this loads the first-launch scene and clears startScene, so the later
		// load does not run.
		if (isFirstTimeStart && startSceneFirstLaunch != null && startSceneFirstLaunch.Length > 0) {
			Application.LoadLevel(startSceneFirstLaunch);
			this.startScene = null;
		}
		
		// Any non-empty sf-show-notify value shows notifications, but only while a Fuse session is
		// active.
		if(SfLibUserData.GetConfig("sf-show-notify", string.Empty).Length > 0)
		{
			if(isFuseEnabled)
				FuseAPI.DisplayNotifications();
		}
		
		if(this.startScene != null && this.startScene.Length > 0)
			Application.LoadLevel(this.startScene);
	}

	/// <summary>
	/// Returns milliseconds since the Unix epoch in UTC, rounded by adding 0.5 before truncating;
	/// initUidAndInstallSettings divides the result by 1000.
	/// </summary>
	private long GetTimeMillis()
	{
		long timestamp = 0;
		System.DateTime dtDateTime = new System.DateTime(1970,1,1);
       	System.TimeSpan tsTimeSpan = System.DateTime.Now.ToUniversalTime() - dtDateTime;
       	timestamp = (long)(tsTimeSpan.TotalMilliseconds + 0.5);
		return timestamp;
	}

	/// <summary>
	/// Every event goes to SfLibFlurryWrapper, and FuseAPI gets it only while enabled. Events sent
	/// before the session starts or after it fails reach only the wrapper.
	/// </summary>
	public void TrackEvent(string eventName)
	{
		SfLibFlurryWrapper.TrackEvent(eventName);
		if(isFuseEnabled)
			FuseAPI.RegisterEvent(eventName);
	}

	/// <summary>
	/// varVal goes to the wrapper as text and to FuseAPI as a number. Equal paramName and varName
	/// would make Dictionary.Add throw.
	/// </summary>
	public void TrackEvent(string eventName, string paramName, string paramValue, string varName, double varVal)
	{
		Dictionary<string,string> parameters = new Dictionary<string, string>();
		parameters.Add(paramName, paramValue);
	   	parameters.Add(varName, "" + varVal);		
	   	SfLibFlurryWrapper.TrackEvent(eventName, parameters);

		if(isFuseEnabled)
		{
			FuseAPI.RegisterEvent(eventName, paramName, paramValue, varName, varVal);
		}
	}

	public void TrackLevel(int level)
	{
		Dictionary<string,string> parameters = new Dictionary<string, string>();
		parameters.Add("level", "" + level);
		// Sends the level number as text to the wrapper; FuseAPI gets it through RegisterLevel
		// only while enabled.
		SfLibFlurryWrapper.TrackEvent("sf-level", parameters);
		if(isFuseEnabled)
			FuseAPI.RegisterLevel(level);
	}

	public void TrackAdImpression(string placement, string adNetwork, string adType)
	{
		Dictionary<string,string> parameters = new Dictionary<string, string>();
		parameters.Add("placement", placement);
		// Concatenating with "" turns a null network or type into an empty string; placement is
		// passed unchanged.
		parameters.Add("provider", (""+adNetwork));
		parameters.Add("type", ("" + adType));
		SfLibFlurryWrapper.TrackEvent("sf-showAd", parameters);
		if(isFuseEnabled)
			FuseAPI.RegisterEvent("sf-showAd", "placement", placement, "no_data", 0);

	}
	#endregion

	#region Events
	public SfLevelGroupConfig LvGetLevelGroupConfig(string groupId)
	{
		// Level groups are found by path under the levels child of the root Sparrow object; an
		// unknown id gives null.
		GameObject og = GameObject.Find("/Sparrow/levels/" + groupId);
		if(og != null)
			return og.GetComponent<SfLevelGroupConfig>();
		return null;
	}
	
	/// <summary>
	/// These internal Fire methods let other classes in the assembly raise the level events, which
	/// only this class can invoke.
	/// </summary>
	internal void FireLevelComplete(SfLibLevelUserState state)
	{
		if(OnLevelComplete != null)
			OnLevelComplete(state);
	}
	internal void FireLevelFailed(SfLibLevelUserState state)
	{
		if(OnLevelFailed != null)
			OnLevelFailed(state);
	}
	internal void FireLevelUnlock(SfLibLevelUserState state)
	{
		if(OnLevelUnlock != null)
			OnLevelUnlock(state);
	}

	public SfLibLevelUserState LvGetLevelUserState(string groupId, int level)
	{
		// Returns null when the group is not found; the one-argument overload asks for level 0.
		SfLevelGroupConfig config = LvGetLevelGroupConfig(groupId);
		if(config != null)
			return config.GetLevelUserState(level);
		return null;
	}
	public SfLibLevelUserState LvGetLevelUserState(string groupId)
	{
		return LvGetLevelUserState(groupId, 0);
	}

	#endregion

	#region Life and Death of Sparrow

	// Inform Flurry about App background and quit events
	public void OnApplicationPause( bool pause)
	{
		Debug.Log("PAUSE -> " + pause);
		// Ends the analytics session when the app goes to the background and resumes it on return.
		if(pause)
			SfLibFlurryWrapper.EndSession();
		else
			SfLibFlurryWrapper.ResumeSession();
	}

	public void OnApplicationQuit()
	{
		isQuiting = true;
		SfLibFlurryWrapper.EndSession();
	}
	
	public void OnDisable()
	{
		// The process is killed only when disabling follows OnApplicationQuit; any other disable
		// does nothing here.
		if(isQuiting)
		{
			Debug.Log("Android fix kill process");
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}
	}
	#endregion
	
	#region Biller

	/// <summary>
	/// Fired when Unity Biller is ready.
	/// </summary>
	public event Action<bool> onBillerReady;
	
	/// <summary>
	/// Fired when a purchase is cancelled.
	/// </summary>
	public event Action<string> onPurchaseCancelled;
	
	/// <summary>
	/// Fired when a purchase is complete.
	/// </summary>
	public event Action<string> onPurchaseComplete;

	/// <summary>
	/// Fired when a purchase has failed.
	/// </summary>
	public event Action<string> onPurchaseFailed;
	
	/// <summary>
	/// Fired when a purchase has been refunded.
	/// </summary>
	public event Action<string> onPurchaseRefunded;
	
		/// <summary>
	/// Fired when transactions have been restored.
	/// </summary>
	public event Action<bool> onTransactionsRestored;
	
	/// <summary>
	/// Initialises Biller. This method must be called prior to using other the IAP features.
	/// </summary>
	private void initBiller() {
		// Initialise is called before the handlers are added. Each call adds the handlers again;
		// Start calls this once.
		SfLibBillerManager.Initialise();
		SfLibBillerManager.onBillerReady 			+= OnBillerReady;
		SfLibBillerManager.onPurchaseCancelled 		+= OnPurchaseCancelled;
		SfLibBillerManager.onPurchaseComplete 		+= OnPurchaseComplete;
		SfLibBillerManager.onPurchaseFailed 		+= OnPurchaseFailed;
		SfLibBillerManager.onPurchaseRefunded 		+= OnPurchaseRefunded;
		SfLibBillerManager.onTransactionsRestored 	+= OnTransactionsRestored;
	}
	
	/// <summary>
	/// Determines whether Biller is Ready. Do not attempt any purchases until it's ready.
	/// </summary>
	/// <returns><c>true</c> if Biller is ready; otherwise, <c>false</c>.</returns>
	public bool IsBillerReady()
	{
		return SfLibBillerManager.IsBillerReady();
	}

	/// <summary>
	/// Initialises the billing process.
	/// </summary>
	public void InitializeBiller()
	{
		SfLibBillerManager.InitializeBiller();
	}
	
	/// <summary>
	/// Gets the purchase price.
	/// </summary>
	/// <returns>The purchase price.</returns>
	/// <param name="purchaseId">The Purchase ID in the Purchase Array.</param>
	public string GetPurchasePrice(string purchaseId)
	{
		return SfLibBillerManager.GetPurchasePrice(purchaseId);
	}
		
	/// <summary>
	/// Gets the purchase title.
	/// </summary>
	/// <returns>The purchase title.</returns>
	/// <param name="purchaseId">The Purchase ID in the Purchase Array.</param>
	public string GetPurchaseTitle(string purchaseId)
	{
		return SfLibBillerManager.GetPurchaseTitle(purchaseId);
	}
	
	/// <summary>
	/// Gets the purchase amount.
	/// </summary>
	/// <returns>The purchase amount.</returns>
	/// <param name="purchaseId">Purchase ID in the Purchase Array.</param>
	public string GetPurchaseAmount(string purchaseId)
	{
		return SfLibBillerManager.GetPurchaseAmount(purchaseId);
	}
		
	/// <summary>
	/// Initiates the purchase flow.
	/// </summary>
	/// <param name="purchaseId">Purchase ID in the Purchase Array.</param>
	public void InitiatePurchase(string purchaseId)
	{
		SfLibBillerManager.InitiatePurchase(purchaseId);
	}
	
	/// <summary>
	/// Restores the transactions.
	/// </summary>
	public void RestoreTransactions()
	{
		SfLibBillerManager.RestoreTransactions();
	}

	private void OnBillerReady(bool success)
	{
		if(onBillerReady != null)
			onBillerReady(success);
	}

	private void OnPurchaseCancelled(string purchaseId)
	{
		// The tracking price is found by scanning every purchase. The last match wins, and an
		// unknown id leaves 0.
		double price = 0;
		if (SfLibBillerManager._purchases != null)
		{
			foreach(SfPurchase p in SfLibBillerManager._purchases)
			{
				if (p._id.Equals(purchaseId))
					price = p.trackingPrice;
			}
		}

		TrackEvent("sf-iap-cancelled", "item", SfLibBillerManager.GetPurchaseTitle(purchaseId), "price-point", price);
		// A cancel adds 1000 to the credit score, enough on its own to reach the "cancel" rating.
		RegisterCheapo(1000);
		
		if(onPurchaseCancelled != null)
			onPurchaseCancelled(purchaseId);
	}
	
	private void OnPurchaseComplete(string purchaseId)
	{
		double price = 0;
		if (SfLibBillerManager._purchases != null)
		{
			foreach(SfPurchase p in SfLibBillerManager._purchases)
			{
				if (p._id.Equals(purchaseId))
					price = p.trackingPrice;
			}
		}

		TrackEvent("sf-iap-done", "item", SfLibBillerManager.GetPurchaseTitle(purchaseId), "price-point", price);
		if (isFuseEnabled)
		{
			// The purchase id fills the store, product and transaction fields, and the price is
			// reported in USD.
			FuseAPI.RegisterInAppPurchase(FuseAPI.PurchaseState.PURCHASED,
			                              purchaseId, 			//store
			                              purchaseId, 			//product
			                              purchaseId, 			//transaction-id
			                              System.DateTime.UtcNow,
			                              SfLibBillerManager.GetPurchaseTitle(purchaseId), 
			                              price, "USD");
		}
		
		if(onPurchaseComplete != null)
			onPurchaseComplete(purchaseId);
	}

	private void OnPurchaseFailed(string purchaseId)
	{
		double price = 0;
		if (SfLibBillerManager._purchases != null)
		{
			foreach(SfPurchase p in SfLibBillerManager._purchases)
			{
				if (p._id.Equals(purchaseId))
					price = p.trackingPrice;
			}
		}

		TrackEvent("sf-iap-failed", "item", SfLibBillerManager.GetPurchaseTitle(purchaseId), "price-point", price);

		if(onPurchaseFailed != null)
			onPurchaseFailed(purchaseId);
	}
	
	private void OnPurchaseRefunded(string purchaseId)
	{
		double price = 0;
		if (SfLibBillerManager._purchases != null)
		{
			foreach(SfPurchase p in SfLibBillerManager._purchases)
			{
				if (p._id.Equals(purchaseId))
					price = p.trackingPrice;
			}
		}
		
		TrackEvent("sf-iap-refund", "item", SfLibBillerManager.GetPurchaseTitle(purchaseId), "price-point", price);

		if (isFuseEnabled)
		{
			// A refund is reported to FuseAPI with the price negated.
			FuseAPI.RegisterInAppPurchase(FuseAPI.PurchaseState.REFUNDED,
			                              purchaseId, 			//store
			                              purchaseId, 			//product
			                              purchaseId, 			//transaction-id
			                              System.DateTime.UtcNow,
			                              SfLibBillerManager.GetPurchaseTitle(purchaseId), 
			                              -price, "USD");
		}
		
		// A refund adds 100000, which alone reaches the "refund" rating.
		RegisterCheapo(100000);
		if(onPurchaseRefunded != null)
			onPurchaseRefunded(purchaseId);
	}
	
	private void OnTransactionsRestored(bool success)
	{		
		if(onTransactionsRestored != null)
			onTransactionsRestored(success);
	}
	
	#endregion

	#region Fuse CreditScore

	/// <summary>
	/// Registers the cheapo.
	/// </summary>
	/// <param name="score">Score.</param>
	public void RegisterCheapo(int score)
	{
		// Keeps a persistent score and rates the new total: below 1000 "ok", from 1000 "cancel",
		// from 100000 "refund". Example: one cancel gives 1000 and "cancel", and a later refund
		// gives 101000 and "refund". The event carries the increment, while FuseAPI gets the
		// total.
		int overall = PlayerPrefs.GetInt("_fuse.credit-score", 0);
		overall += score;
		
		string rating = "ok (below 1000)";
		if (overall >= 1000) {
			rating = "cancel (above 1000)";
		}
		
		if (overall >= 100000) {
			rating = "refund (above 100000)";
		}
		
		TrackEvent("sf-cheapo", "rating", rating, "score", score);

		if (isFuseEnabled)
			FuseAPI.RegisterCurrency(3, overall);
		// The total is saved after tracking, so the next call builds on it.
		PlayerPrefs.SetInt("_fuse.credit-score", overall);
	}
	
	#endregion

}
