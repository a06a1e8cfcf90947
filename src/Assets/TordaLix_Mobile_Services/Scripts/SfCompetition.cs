/*
 * Runs one configured competition action, either at Start or when an OnClick message arrives, and
 * offers leaderboard and achievement calls. The show-all calls send a tracking event through the
 * Sparrow instance fetched in Start. The per-ID calls look the ID up in static dictionaries of
 * SfLeaderboardConfig and SfAchievementConfig components, built lazily from the scene and keyed by
 * game object name.
 */
using System.Collections.Generic;
using UnityEngine;

public class SfCompetition : MonoBehaviour
{
	// Actions
	// Show: Show all
	// LB: Score Submit
	// LB: Display LB
	// Ac: Unlock Achievement
	// Ac: Display Ac

	public enum ShowMode { Manual, Start, OnClick }
	public enum ActionMode { Manual, ShowLeaderboards, ShowLeaderboard, ShowAchievements, UnlockAchievement }

	public ShowMode showMode = ShowMode.Manual;
	public ActionMode actionMode = ActionMode.Manual;

	public string leaderboardID = string.Empty;
	public string unlockAchievement = string.Empty;

	/// <summary>
	/// Shared by all instances and built only once, so config objects that appear in the scene
	/// afterwards are never added.
	/// </summary>
	static Dictionary<string, SfLeaderboardConfig> _lbConfig = null;
	static Dictionary<string, SfAchievementConfig> _acConfig = null;
	/// <summary>
	/// Assigned in Start, so ShowLeaderboards or ShowAchievements called before any instance has
	/// started skips tracking.
	/// </summary>
	static Sparrow _sf = null;

	private static SfCompetition _instance = null;
	public static SfCompetition GetInstance ()
	{
		return _instance;
	}
	
	void Awake ()
	{
		// The last instance to wake wins; OnDestroy clears the reference even if a newer instance
		// has replaced it.
		_instance = this;
	}
	
	void OnDestroy ()
	{
		_instance = null;
	}

	// Use this for initialization
	void Start ()
	{
		_sf = Sparrow.GetInstance ();

		if (showMode == ShowMode.Start)
		{
			DoAction ();
		}
	}
	
	void OnClick ()
	{
		if (showMode == ShowMode.OnClick)
		{
			DoAction ();
		}
	}

	/// <summary>
	/// ShowLeaderboard and UnlockAchievement also need their ID field to be non-empty; otherwise,
	/// or in Manual mode, nothing happens.
	/// </summary>
	void DoAction ()
	{
		if (actionMode == ActionMode.ShowLeaderboards)
		{
			ShowLeaderboards ();
		}
		else if (actionMode == ActionMode.ShowAchievements)
		{
			ShowAchievements ();
		}
		else if ((actionMode == ActionMode.ShowLeaderboard) && (leaderboardID != null) && (leaderboardID.Length > 0))
		{
			ShowLeaderboard (leaderboardID);
		}
		else if ((actionMode == ActionMode.UnlockAchievement) && (unlockAchievement != null) && (unlockAchievement.Length > 0))
		{
			UnlockAchievement (unlockAchievement);
		}
	}

	public void SubmitScore (int score, string leaderboardID)
	{
		if (_lbConfig == null)
		{
			GetConfigLeaderboards ();
		}

		if ((_lbConfig != null) && (_lbConfig.Count > 0))
		{
			SfLeaderboardConfig lc;
			// An unknown ID leaves lc null.
			_lbConfig.TryGetValue (leaderboardID, out lc);

			if (lc != null)
			{
			}
		}
	}
	
	public void ShowLeaderboards ()
	{
		if (_sf != null)
		{
			_sf.TrackEvent ("sf.showLeaderboards");
		}
	}

	public void ShowLeaderboard (string leaderboardID)
	{
		if (_lbConfig == null)
		{
			GetConfigLeaderboards ();
		}

		if ((_lbConfig != null) && (_lbConfig.Count > 0))
		{
			SfLeaderboardConfig lc;
			_lbConfig.TryGetValue (leaderboardID, out lc);
			
			if (lc != null)
			{
			}
		}
	}

	public void ShowAchievements ()
	{
		if (_sf != null)
		{
			_sf.TrackEvent ("sf.showAchievements");
		}
	}

	public void UnlockAchievement (string achievementID)
	{
		if (_acConfig == null)
		{
			GetConfigAchievements ();
		}

		if ((_acConfig != null) && (_acConfig.Count > 0))
		{
			SfAchievementConfig ac;
			_acConfig.TryGetValue (achievementID, out ac);

			if (ac != null)
			{
			}
		}
	}

	public static Dictionary<string, SfLeaderboardConfig> GetConfigLeaderboards ()
	{
		if (_lbConfig == null)
		{
			_lbConfig = new Dictionary<string, SfLeaderboardConfig> ();
			
			// FindObjectsOfType finds only active objects in loaded scenes, and Add throws
			// ArgumentException if two config objects share a name.
			SfLeaderboardConfig[] lcs = FindObjectsOfType (typeof(SfLeaderboardConfig)) as SfLeaderboardConfig[];
			
			foreach (SfLeaderboardConfig lc in lcs)
			{
				_lbConfig.Add (lc.gameObject.name, lc);
			}
		}

		return _lbConfig;
	}

	public static Dictionary<string, SfAchievementConfig> GetConfigAchievements ()
	{
		if (_acConfig == null)
		{
			_acConfig = new Dictionary<string, SfAchievementConfig> ();

			SfAchievementConfig[] acs = FindObjectsOfType (typeof(SfAchievementConfig)) as SfAchievementConfig[];

			foreach (SfAchievementConfig ac in acs)
			{
				_acConfig.Add (ac.gameObject.name, ac);
			}
		}
		
		return _acConfig;
	}
}
