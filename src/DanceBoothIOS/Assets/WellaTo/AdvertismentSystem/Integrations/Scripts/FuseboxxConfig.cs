/*
 * Starts a FuseAPI session and forwards Sparrow purchase and coin events to it as analytics.
 * SfStart subscribes to FuseAPI and Sparrow events, starts the session with gameId, adds the two
 * Fuse ad integrations and then marks the API ready. Refunds and cancellations add to a score kept
 * in PlayerPrefs, and rewarded coins add to a lifetime total. Both running values are sent through
 * RegisterCurrency. Ad placements are read from the game configuration once per process.
 */
using UnityEngine;
using System.Collections;

public class FuseboxxConfig : MonoBehaviour
{
	public string gameId;

	private string _integrationName = "fuse";
	private string _integrationNamePrompt = "fuse-notify";

	/// <summary>
	/// Set only at the end of SfStart, after the session is started and both integrations are
	/// added.
	/// </summary>
	public static bool isFuseAPIReady = false;

	/// <summary>
	/// Static, so placements are read from the first configuration only, even if another instance
	/// or a later configuration arrives.
	/// </summary>
	private static bool initSettingsDone = false;

	void Awake() 
	{
		DontDestroyOnLoad(this);
	}

	void SfStart()
	{
		FuseAPI.GameConfigurationReceived += onGameConfigurationReceived;
		FuseAPI.GameDataError += onGameDataError;
		FuseAPI.GameDataReceived += onGameDataReceived;
		FuseAPI.GameDataSetAcknowledged += onGameDataSetAcknowledged;
		FuseAPI.SessionStartReceived += onSessionStartReceived;

		Sparrow sf = Sparrow.GetInstance();
		if(sf != null)
		{
			sf.onPurchaseComplete += OnSparrowPurchase;
			sf.onPurchaseRefunded += OnSparrowPurchaseRefund;
			sf.onPurchaseCancelled += OnSparrowPurchaseCancelled;
			sf.OnChangeVC += OnSparrowChangeVC;
			sf.OnRewardVC += OnSparrowRewardVC;
			sf.OnChangeVG += OnSparrowChangeVG;
		}

		FuseAPI.StartSession(gameId);

		Debug.Log("INIT Fuseboxx!!");

		SfLibAdPlacementManager.addAdIntegration(_integrationName ,new AdIntegrationFuseboxx());
		SfLibAdPlacementManager.addAdIntegration(_integrationNamePrompt ,new AdIntegrationFuseboxxNotify());

		isFuseAPIReady = true;
	}

	private void RegisterBadCredit(int score)
	{
		// Accumulates across launches, and the new total, not the increment, is sent as currency
		// slot 3.
		int badScore = PlayerPrefs.GetInt("_fuse.credit-score" ,0);
		badScore = badScore + score;
		PlayerPrefs.SetInt("_fuse.credit-score", badScore);
		FuseAPI.RegisterCurrency(3, badScore);
	}

	void OnSparrowPurchase(string val) 
	{
		System.DateTime purchaseDate = System.DateTime.UtcNow;

		// Any product id containing "100coins" is logged at 0.99 USD and every other product at
		// 2.99 USD; the id fills all three id arguments.
		if(val.IndexOf("100coins") >= 0)
		{
			FuseAPI.RegisterInAppPurchase(FuseAPI.PurchaseState.PURCHASED, val,val, val, purchaseDate, SfLibBillerManager.GetPurchaseTitle(val), 0.99, "USD");
			FuseAPI.RegisterEvent("sf-payment-done","item", SfLibBillerManager.GetPurchaseTitle(val), "price", 0.99);
		}
		else
		{
			FuseAPI.RegisterInAppPurchase(FuseAPI.PurchaseState.PURCHASED, val,val, val, purchaseDate, SfLibBillerManager.GetPurchaseTitle(val), 2.99, "USD");
			FuseAPI.RegisterEvent("sf-payment-done","item", SfLibBillerManager.GetPurchaseTitle(val), "price", 2.99);	
		}
	}

	void OnSparrowPurchaseRefund(string val)
	{
		Debug.Log("====================IAP REFUND======================");
		System.DateTime purchaseDate = System.DateTime.UtcNow;
		Debug.Log("   IAP refund: " + val);


		if(val.IndexOf("100coins") >= 0)
		{
			// Refunds pass a negative price to the purchase call but a positive price to the
			// event.
			FuseAPI.RegisterInAppPurchase(FuseAPI.PurchaseState.REFUNDED, val,val, val, purchaseDate, SfLibBillerManager.GetPurchaseTitle(val), -0.99, "USD");
			FuseAPI.RegisterEvent("sf-payment-refund","item" , SfLibBillerManager.GetPurchaseTitle(val), "price", 0.99);
			// Each refund adds 1000 to the score, so two refunds raise slot 3 by 2000, against 1
			// per cancellation.
			RegisterBadCredit(1000);

		}
		else
		{
			FuseAPI.RegisterInAppPurchase(FuseAPI.PurchaseState.REFUNDED, val,val, val, purchaseDate, SfLibBillerManager.GetPurchaseTitle(val), -2.99, "USD");
			FuseAPI.RegisterEvent("sf-payment-refund","item" , SfLibBillerManager.GetPurchaseTitle(val), "price", 2.99);
			RegisterBadCredit(1000);
		}
	}

	void OnSparrowPurchaseCancelled(string val)
	{
		Debug.Log("====================IAP CANCEL======================");
		Debug.Log("   IAP cancel: " + val);

		if(val.IndexOf("100coins") >= 0)
		{
			FuseAPI.RegisterEvent("sf-payment-cancel","item" , SfLibBillerManager.GetPurchaseTitle(val), "price", 0.99);
			RegisterBadCredit(1);
		}
		else
		{
			FuseAPI.RegisterEvent("sf-payment-cancel","item" , SfLibBillerManager.GetPurchaseTitle(val), "price", 2.99);
			RegisterBadCredit(1);
		}

		// Unity's SendMessage calls ShowAd on components of this same GameObject and logs an error
		// if none has it.
		SendMessage("ShowAd");


	}

	void OnSparrowChangeVC(int oldVC ,int newVC)
	{
		Sparrow sf = Sparrow.GetInstance();
		if(sf != null)
		{
			Debug.Log("Change VC");
			FuseAPI.RegisterCurrency(1, newVC);
		}
	}

	void OnSparrowChangeVG(SfVirtualGood vg ,int oldQ ,int newQ)
	{
		Sparrow sf = Sparrow.GetInstance();
		if(sf != null)
		{
			Debug.Log("Change Good");
			FuseAPI.RegisterEvent("buy-vg","item" , vg.gameObject.name, "price", vg.vcUnitPrice);
		}
	}

	void OnSparrowRewardVC(int oldVC ,int newVC ,string source)
	{
		Sparrow sf = Sparrow.GetInstance();
		if(sf != null)
		{
			string src = source != null ? source : "<unknown>";

			Debug.Log("Reward VC");
			FuseAPI.RegisterEvent("sf-vc-reward", "provider", src ,"amount" , newVC-oldVC);

			// Both the event and the total use newVC - oldVC; a change from 120 to 145 adds 25 to
			// the total sent as slot 4.
			int earned = newVC-oldVC;

			int totVCEarn = PlayerPrefs.GetInt("_fuse.total.rewareded", 0);
			totVCEarn = totVCEarn + earned;
			PlayerPrefs.SetInt("_fuse.total.rewareded", totVCEarn);
			FuseAPI.RegisterCurrency(4, totVCEarn);
		}
	}

	void onGameConfigurationReceived()
	{
		Debug.Log("onGameConfigurationReceived");

		if (!initSettingsDone) 
		{
			bool isExist = true;
			int count = 0 ;
			// Reads ad-placement.0, ad-placement.1 and so on until the first missing or empty
			// value; entries after a gap are ignored.
			while(isExist)
			{
				string plc = FuseAPI.GetGameConfigurationValue("ad-placement." + count);
				if(plc!= null && plc.Length > 0)
				{
					Debug.Log("AP." + count +": " + FuseAPI.GetGameConfigurationValue("ad-placement." + count));
					SfLibAdPlacementManager.addAdPlacement(plc);
				}
				else
				{
					isExist = false;
				}
				count++;
			}
			initSettingsDone = true;
		}
	}

	void onGameDataError(int a1 ,int a2)
	{
		Debug.Log("onGameDataError");
	}

	void onGameDataReceived(string s1 ,string s2, System.Collections.Hashtable ht, int val)
	{
		Debug.Log("onGameDataReceived");
	}

	void onGameDataSetAcknowledged(int n)
	{
		Debug.Log("onGameDataSetAcknowledged");
	}
	
	void onSessionStartReceived()
	{
		Debug.Log("onSessionStartReceived");

		Sparrow sf = Sparrow.GetInstance();
		if(sf != null)
		{
			// On the first start, slot 1 is seeded with the coin balance and slots 3 and 4 are
			// reported as 0.
			if(sf.IsFirtTimeStart())
			{
				FuseAPI.RegisterCurrency(1, sf.VcGetAmount());
				FuseAPI.RegisterCurrency(3, 0);
				FuseAPI.RegisterCurrency(4, 0);
			}
		}
	}
}
