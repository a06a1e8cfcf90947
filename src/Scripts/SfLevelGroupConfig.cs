/*
 * Configures one group of levels and links groups into a chain. nextGroupConfig is set in the
 * inspector, and SfStart gives the next group a back link to this one. GetLevelUserState builds a
 * state object for a level index.
 */
using UnityEngine;

public class SfLevelGroupConfig : MonoBehaviour {

    public SfLevelGroupConfig nextGroupConfig;
    private SfLevelGroupConfig prevGroupConfig;

    public int nrOfLevels = 1;
    public int maxStars = 3;

    public bool lockLevels = true;
    public bool firstLevelIsUnlocked = true;
    public bool autoUnlockNextLevel = true;

	// Use this for initialization
    private void SfStart()
    {
        // Ensures at least one level, so level 0 is always valid.
        if (nrOfLevels <= 0) nrOfLevels = 1;
        
        if (nextGroupConfig != null) nextGroupConfig.InitPrev(this);
    }

    private void InitPrev(SfLevelGroupConfig prev)
    {
        prevGroupConfig = prev;
    }

    public SfLibLevelUserState GetLevelUserState()
    {
        return GetLevelUserState(0);
    }

    public SfLibLevelUserState GetLevelUserState(int level)
    {
        // Valid indices run from 0 to nrOfLevels-1; with 3 levels, index 3 or -1 returns null.
        if (level < nrOfLevels && level >= 0)
        {
            return new SfLibLevelUserState(this, level);
        }

        return null;
    }

    public SfLevelGroupConfig GetNextGroup()
    {
        return nextGroupConfig;
    }

    public SfLevelGroupConfig GetPrevGroup()
    {
        return prevGroupConfig;
    }    
}
