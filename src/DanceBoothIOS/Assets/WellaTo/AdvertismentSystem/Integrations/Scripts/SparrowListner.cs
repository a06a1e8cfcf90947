/*
 * Persists across scenes. After SfStart subscribes to Sparrow, it asks for ShowAd when a purchase
 * is cancelled and, after each coin reward, offers more coins through adMoreCoins.
 */
using UnityEngine;

public class SparrowListner : MonoBehaviour 
{
	public SfAd adMoreCoins = null;

	void Start()
	{
		DontDestroyOnLoad(this);
	}

	void SfStart() 
	{
		Sparrow sf = Sparrow.GetInstance();
		if(sf != null)
		{
			sf.onPurchaseCancelled += OnSparrowPurchaseCancelled;

			sf.OnRewardVC += onSparrowReward;
		}

	}

	void OnSparrowPurchaseCancelled(string val)
	{
		SendMessage("ShowAd");
	}

	void onSparrowReward(int old, int na, string src)
	{
		// The amount shown is na - old, the coins gained by this reward; choosing No does nothing.
		SfStandardDialog.QuickShowDialogYesNo ("Congratulation - You earned " + (na-old) +" Coins", "Would you like to earn some more free Coins?" , "YES thanks!" ,"No",
		                                
                                              new SfStandardDialog.DialogEvent (OnConfirmMoreCoins), null);
	}
	
	void OnConfirmMoreCoins ()
	{
		if(adMoreCoins != null)
		{
			adMoreCoins.ShowAd();
		}
	}
}
