using UnityEngine;

/// <summary>
/// Unity serializes these public fields by name, so renaming one loses values set in the inspector.
/// </summary>
public class SfLeaderboardConfig : MonoBehaviour {

    public string title;
    public string description;

    // A valid cat name
	public string gategory;

    // 0 - for time leaderboards, | 1 - for orderd by value leaderboards
    public int type;

    public string ex_gameCenter; // Other properties that may be need when exporting from one stream to another

}
