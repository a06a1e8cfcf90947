using UnityEngine;

/// <summary>
/// Unity serializes these public fields by name, so renaming one loses values set in the inspector.
/// </summary>
public class SfAchievementConfig : MonoBehaviour {

    public string title;
    public string description;

    public string gategory;
    public int type;
    public float targetValue;

    public string ex_heyzap; // Other properties that may be need when exporting from one stream to another
    public string ex_gameCenter;
}
