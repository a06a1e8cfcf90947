/*
 * Listens for the biller's purchase-complete event while enabled and, after any reported purchase,
 * records in player preferences that the player has bought something.
 */
using UnityEngine;
using System.Collections.Generic;

public class PurchasesManager : SingletonBehaviour<PurchasesManager> 
{
	static Sparrow _sparrow;
	
	void OnEnable()
	{
		SfpAPI.OnIapComplete += SfpAPI_OnIapComplete;
		SfpAPI.InitializeBiller();
		Debug.Log("INITIALIZING BILLER!!!!");
	}
	
	void SfpAPI_OnIapComplete (string obj)
	{
		switch (obj)
		{
			case "gp1":
				break;
			
			case "gp2":
				break;
			
			case "gp3":
				break;
			
			case "gp4":
				break;
		}
			
		// Set after the switch, so every completion string marks the flag, whether a case matched
		// it or not.
		PlayerPreferences.purchasedAnythingEver = true;
	}
	
	private static Dictionary<string,int> dm;
	
	void OnDisable()
	{
		Debug.Log("DEITIALIZING BILLER!!!!");
		SfpAPI.OnIapComplete -= SfpAPI_OnIapComplete;
		SfpAPI.DeInitialize();
	}
}
