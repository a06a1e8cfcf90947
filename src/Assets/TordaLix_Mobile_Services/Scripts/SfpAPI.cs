/*
 * Static facade over the Sparrow singleton for currency, purchases and tracking. Each call fetches
 * and caches the instance through GetSparrow, then does nothing or returns a fallback when none
 * exists. InitializeBiller hooks Sparrow's purchase-complete and currency-change callbacks and
 * re-raises them as OnIapComplete and OnCoinChange; DeInitialize unhooks them.
 */
using UnityEngine;

public class SfpAPI : MonoBehaviour
{
	private const string C_VC_AMOUNT = "sf.vc.amount";
	private static Sparrow _sparrow = null;

	public static event System.Action<string> OnIapCancelled;
	public static event System.Action<string> OnIapComplete;
	public static event System.Action<string>  OnIapFailed;

	public static event System.Action<int, int> OnCoinChange;
	
	public static void InitializeBiller()
	{
		if(GetSparrow())
		{
			// Calling InitializeBiller twice subscribes twice, so each callback then reaches
			// listeners twice until DeInitialize has been called as often.
			_sparrow.onPurchaseComplete += OnPurchaseComplete;
			_sparrow.OnChangeVC += OnChangeVC;
			_sparrow.InitializeBiller();
		}
	}

	public static void DeInitialize()
	{
		if(GetSparrow())
		{
			_sparrow.onPurchaseComplete -= OnPurchaseComplete;
			_sparrow.OnChangeVC -= OnChangeVC;
		}
	}

	private static void OnPurchaseComplete(string purchaseID)
	{
		if (OnIapComplete != null)
		{
			OnIapComplete(purchaseID);
		}
	}

	private static void OnChangeVC(int previous, int current)
	{
		if (OnCoinChange != null)
		{
			OnCoinChange(previous, current);
		}
	}

	public static void AddCoins(int amount)
	{
		if(GetSparrow())
		{
			_sparrow.VcAddAmount(amount);
		}
	}

	public static int GetCoins()
	{
		// Returns 0 when no Sparrow instance exists, which callers cannot tell apart from an empty
		// balance.
		int coins = 0;

		if(GetSparrow())
		{
			coins = _sparrow.VcGetAmount();
		}

		return coins;
	}

	public static void SpendCoins(int amount)
	{
		if(GetSparrow())
		{
			_sparrow.VcSpendAmount(amount);
		}
	}

	public static void IapPurschase(string itemID)
	{
		if(GetSparrow())
		{
			_sparrow.InitiatePurchase(itemID);
		}
	}

	public static void TrackItemSell(string item, int quantity, int  coinPrice)
	{

	}

	public static void TrackItemBuy(string item, int quantity, int  coinPrice)
	{
		if(GetSparrow())
		{
			_sparrow.TrackVcPurchase(item, quantity, coinPrice);
		}
	}

	public static void TrackLevel(int lvl)
	{
		if(GetSparrow())
		{
			_sparrow.TrackLevel(lvl);
		}
	}

	public static void TrackEvent(string eventName)
	{
		if(GetSparrow())
		{
			_sparrow.TrackEvent(eventName);
		}
	}

	public static void TrackEvent(string eventName, string paramName, string paramValue, string varName, double varVal)
	{
		if(GetSparrow())
		{
			_sparrow.TrackEvent(eventName, paramName, paramValue, varName, varVal);
		}
	}

	public static string GetPrice(string itemID)
	{
		// Without a Sparrow instance, callers get the string "$" instead of a real price.
		string price = "$";

		if(GetSparrow())
		{
			price = _sparrow.GetPurchasePrice(itemID);
		}

		return price;
	}

	private static bool GetSparrow()
	{
		if(_sparrow == null)
		{
			_sparrow = Sparrow.GetInstance();
		}

		return _sparrow != null;
	}
}
