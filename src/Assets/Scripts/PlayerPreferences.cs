using UnityEngine;

/// <summary>
/// The player's saved state, kept in PlayerPrefs. The per-car arrays are loaded on first use
/// and written by SavePreferences; the other values are written at once.
/// Part index 0 of each kind is the stock part, always unlocked; the first car is unlocked.
/// </summary>
public static class PlayerPreferences
{
	const int maxCars = 10;

	public static bool[] unlockedCars = new bool[maxCars];
	public static int[] spoilers = new int[maxCars];
	public static int[] bumpers = new int[maxCars];
	public static int[] neons = new int[maxCars];
	public static int[] carPaints = new int[maxCars];
	public static int[] rims = new int[maxCars];

	static PlayerPreferences()
	{
		for (int car = 0; car < maxCars; car++)
		{
			unlockedCars[car] = car == 0 || PlayerPrefs.GetInt("pp.car." + car, 0) == 1;
			spoilers[car] = PlayerPrefs.GetInt("pp.spo." + car, 0);
			bumpers[car] = PlayerPrefs.GetInt("pp.bump." + car, 0);
			neons[car] = PlayerPrefs.GetInt("pp.neo." + car, 0);
			carPaints[car] = PlayerPrefs.GetInt("pp.cp." + car, 0);
			rims[car] = PlayerPrefs.GetInt("pp.rim." + car, 0);
		}
	}

	public static void SavePreferences()
	{
		for (int car = 0; car < maxCars; car++)
		{
			PlayerPrefs.SetInt("pp.car." + car, unlockedCars[car] ? 1 : 0);
			PlayerPrefs.SetInt("pp.spo." + car, spoilers[car]);
			PlayerPrefs.SetInt("pp.bump." + car, bumpers[car]);
			PlayerPrefs.SetInt("pp.neo." + car, neons[car]);
			PlayerPrefs.SetInt("pp.cp." + car, carPaints[car]);
			PlayerPrefs.SetInt("pp.rim." + car, rims[car]);
		}
		PlayerPrefs.Save();
	}

	public static int selectedCar
	{
		get { return PlayerPrefs.GetInt("pp.selectedCar", 0); }
		set { PlayerPrefs.SetInt("pp.selectedCar", value); }
	}

	/// <summary>
	/// kind: "spo", "bump", "neo", "cp" or "rim".
	/// </summary>
	public static bool IsAddonUnlocked(string kind, int car, int n)
	{
		return n == 0 || PlayerPrefs.GetInt("pp.unlocked." + kind + "." + car + "." + n, 0) == 1;
	}

	public static void UnlockAddon(string kind, int car, int n)
	{
		PlayerPrefs.SetInt("pp.unlocked." + kind + "." + car + "." + n, 1);
	}

	public static bool purchasedAnythingEver
	{
		get { return PlayerPrefs.GetInt("pp.purchasedAnythingEver", 0) == 1; }
		set { PlayerPrefs.SetInt("pp.purchasedAnythingEver", value ? 1 : 0); }
	}

	public static int lastScore
	{
		get { return PlayerPrefs.GetInt("pp.lastScore", 0); }
		set { PlayerPrefs.SetInt("pp.lastScore", value); }
	}

	public static int lastSpeed
	{
		get { return PlayerPrefs.GetInt("pp.lastSpeed", 0); }
		set { PlayerPrefs.SetInt("pp.lastSpeed", value); }
	}

	public static int lastCoins
	{
		get { return PlayerPrefs.GetInt("pp.lastCoins", 0); }
		set { PlayerPrefs.SetInt("pp.lastCoins", value); }
	}

	/// <summary>
	/// The top three scores, best first.
	/// </summary>
	public static int[] GetHiScores()
	{
		int[] scores = new int[3];
		for (int i = 0; i < scores.Length; i++)
			scores[i] = PlayerPrefs.GetInt("pp.hiScore." + i, 0);
		return scores;
	}

	public static void SetHiScores(int[] scores)
	{
		for (int i = 0; i < scores.Length && i < 3; i++)
			PlayerPrefs.SetInt("pp.hiScore." + i, scores[i]);
	}
}
