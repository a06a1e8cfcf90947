using UnityEngine;

/// <summary>
/// SfLibLevelUserState class.
/// The class provides methods to track, query and update a user's
/// state for a given level. It also allows easy change of the active
/// level group and level.
/// This class should not be invoked directly but instead, get a valid 
/// instance from the Sparrow class via the GetLevelUserState method.
/// </summary>
public class SfLibLevelUserState
{
    /// <summary>
    /// Current level number for the user.
    /// </summary>
    private int levelNr;

    /// <summary>
    /// Current group ID for the user.
    /// </summary>
    private string groupId;

    /// <summary>
    /// Level group config for the current level.
    /// </summary>
    private SfLevelGroupConfig config;

    /// <summary>
    /// Initializes a new SfLibLevelUserState.
    /// </summary>
    /// <param name='c'>
    /// Level group config for the level.
    /// </param>
    /// <param name='level'>
    /// The level number.
    /// </param>
    public SfLibLevelUserState(SfLevelGroupConfig c, int level)
    {
        // All progress lives in PlayerPrefs under keys built from the group's GameObject name and
        // the level index. For example, level 3 of group "Forest" keeps its lock under
        // "sf.score.locked.Forest.3". Renaming a group object starts its levels from scratch.
        groupId = c.gameObject.name;
        levelNr = level;
        config = c;
        // Check if we have a new user with a new level state
        if (SfLibUserData.GetInt("sf.score.locked." + groupId + "." + levelNr, -1) == -1)
        {
            // The lock key stores 1 for unlocked and 0 for locked, and the -1 default means no
            // entry yet. The initial state is written only once, so later Unlock calls survive
            // re-creating this object.
            bool locked = false;
            // Levels can be locked...
            if (config.lockLevels)
            {
                // ... but if they have autounlock you need to unlock at least first
                if (config.firstLevelIsUnlocked && levelNr == 0)
                {
                    locked = false;
                }
                else
                {
                    // ... or all of them
                    locked = true;
                }
            }
            // Set the initial unlock state
            SfLibUserData.SetInt("sf.score.locked." + groupId + "." + levelNr, locked ? 0 : 1);
        }
    }

    /// <summary>
    /// Level is complete so track the results.
    /// </summary>
    /// <param name='stars'>
    /// Number of stars.
    /// </param>
    /// <param name='score'>
    /// Score.
    /// </param>
    public void LevelComplete(int stars, int score)
    {
        // Order matters here. Counts, stars and score are stored before CheckForAutoUnlock steps
        // to the next level and back, and the complete notification comes last. Listeners
        // therefore get FireLevelUnlock for the next level before FireLevelComplete for this one.
        IncreasPlayCount(true);
        UpdateStars(stars);
        UpdateScore(score);
        CheckForAutoUnlock();
        NotifyLevelComplete();
    }

    /// <summary>
    /// Level is failed so track the results.
    /// </summary>
    /// <param name='score'>
    /// Score.
    /// </param>
    public void LevelFailed(int score)
    {
        IncreasPlayCount(false);
        UpdateScore(score);
        NotifyLevelFailed();
    }

    /// <summary>
    /// Unlocks (or locks) the current level.
    /// </summary>
    /// <param name='unlockLevel'>
    /// If set to <c>true</c> then unlock the level.
    /// </param>
    public void Unlock(bool unlockLevel)
    {
        if (HasValidLevel())
        {
            // Only a change from locked to unlocked fires the event. Unlocking an unlocked level,
            // or locking any level, fires nothing.
            bool wasLocked = IsLocked() && unlockLevel;
            // Set the lock state
            SfLibUserData.SetInt("sf.score.locked." + groupId + "." + levelNr, unlockLevel ? 1 : 0);
            // If the level has been unlocked, notify the system
            if (wasLocked)
            {
                Sparrow sf = Sparrow.GetInstance();
                if (sf != null)
                {
                    sf.FireLevelUnlock(this);
                }
            }
        }
    }

    /// <summary>
    /// Increase the level counter if the level is complete or failed.
    /// </summary>
    /// <param name='completed'>
    /// If set to <c>true</c> then its complete.
    /// </param>
    private void IncreasPlayCount(bool completed)
    {
        if (HasValidLevel())
        {
            if (completed)
            {
                SfLibUserData.SetInt("sf.completed." + groupId + "." + levelNr, 
                        SfLibUserData.GetInt("sf.completed." + groupId + "." + levelNr, 0) + 1);
            }
            else
            {
                SfLibUserData.SetInt("sf.failed." + groupId + "." + levelNr, 
                        SfLibUserData.GetInt("sf.failed." + groupId + "." + levelNr, 0) + 1);
            }
        }
    }

    /// <summary>
    /// Determines if the level is locked.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the level is locked; otherwise, <c>false</c>.
    /// </returns>
    public bool IsLocked()
    {
        // Without a default, GetInt returns 0 for a missing key, so a level whose key was never
        // written reads as locked. That is the case for levels reached through NextLevel,
        // PrevLevel or the group methods, which don't run the constructor's initial write.
        return (SfLibUserData.GetInt("sf.score.locked." + groupId + "." + levelNr) == 0);
    }

    /// <summary>
    /// Gets the aggregated total stars for all level groups collected by
    /// the user.
    /// </summary>
    /// <returns>
    /// The total aggregated stars.
    /// </returns>
    public int GetAggregatedStars()
    {
        return SfLibUserData.GetInt("sf.stars", 0);
    }

    /// <summary>
    /// Gets the aggregated highest score for all level groups.
    /// </summary>
    /// <returns>
    /// The aggregated highest score.
    /// </returns>
    public int GetAggregatedHighestScore()
    {
        return SfLibUserData.GetInt("sf.score.high", 0);
    }

    /// <summary>
    /// Gets the aggregated lowest score for all level groups.
    /// </summary>
    /// <returns>
    /// The aggregated lowest score.
    /// </returns>
    public int GetAggregatedLowestScore()
    {
        return SfLibUserData.GetInt("sf.score.low", 0);
    }

    #region Level group index

    /// <summary>
    /// Gets the level group aggregated stars.
    /// </summary>
    /// <returns>
    /// The current level group aggregated stars.
    /// </returns>
    public int GetGroupAggregatedStars()
    {
        if (HasValidLevel())
        {
            return SfLibUserData.GetInt("sf.stars." + groupId, 0);
        }
        return 0;
    }

    /// <summary>
    /// Gets the level group aggregated highest score.
    /// </summary>
    /// <returns>
    /// The current level group aggregated highest score.
    /// </returns>
    public int GetGroupAggregatedHighestScore()
    {
        if (HasValidLevel())
        {
            return SfLibUserData.GetInt("sf.score.high." + groupId, 0);
        }
        return 0;
    }

    /// <summary>
    /// Gets the level group aggregated lowest score.
    /// </summary>
    /// <returns>
    /// The current level group aggregated lowest score.
    /// </returns>
    public int GetGroupAggregatedLowestScore()
    {
        if (HasValidLevel())
        {
            return SfLibUserData.GetInt("sf.score.low." + groupId, 0);
        }
        return 0;
    }
    #endregion

    #region Level index
    /// <summary>
    /// Gets the last level score.
    /// </summary>
    /// <returns>
    /// The last level score.
    /// </returns>
    public int GetLastLevelScore()
    {
        if (HasValidLevel())
        {
            return SfLibUserData.GetInt("sf.score.last." + groupId + "." + levelNr, 0);
        }
        return 0;
    }

    /// <summary>
    /// Gets the last level stars.
    /// </summary>
    /// <returns>
    /// The last level stars.
    /// </returns>
    public int GetLastLevelStars()
    {
        if (HasValidLevel())
        {
            return SfLibUserData.GetInt("sf.stars.last." + groupId + "." + levelNr, 0);
        }
        return 0;
    }

    /// <summary>
    /// Gets the highest level score.
    /// </summary>
    /// <returns>
    /// The highest level score.
    /// </returns>
    public int GetHighestLevelScore()
    {
        if (HasValidLevel())
        {
            return SfLibUserData.GetInt("sf.score.high." + groupId + "." + levelNr, 0);
        }
        return 0;
    }

    /// <summary>
    /// Gets the lowest level score.
    /// </summary>
    /// <returns>
    /// The lowest level score.
    /// </returns>
    public int GetLowestLevelScore()
    {
        if (HasValidLevel())
        {
            return SfLibUserData.GetInt("sf.score.low." + groupId + "." + levelNr, 0);
        }
        return 0;
    }

    /// <summary>
    /// Gets the level stars.
    /// </summary>
    /// <returns>
    /// The level stars.
    /// </returns>
    public int GetLevelStars()
    {
        if (HasValidLevel())
        {
            return SfLibUserData.GetInt("sf.stars." + groupId + "." + levelNr, 0);
        }
        return 0;
    }

    /// <summary>
    /// Gets the level failed count.
    /// </summary>
    /// <returns>
    /// The level failed count.
    /// </returns>
    public int GetLevelFailedCount()
    {
        if (HasValidLevel())
        {
            return SfLibUserData.GetInt("sf.failed." + groupId + "." + levelNr, 0);
        }
        return 0;
    }

    /// <summary>
    /// Gets the level completed count.
    /// </summary>
    /// <returns>
    /// The level completed count.
    /// </returns>
    public int GetLevelCompletedCount()
    {
        if (HasValidLevel())
        {
            return SfLibUserData.GetInt("sf.completed." + groupId + "." + levelNr, 0);
        }
        return 0;
    }

    /// <summary>
    /// Gets the level played count both completed and failed.
    /// </summary>
    /// <returns>
    /// The level played count.
    /// </returns>
    public int GetLevelPlayedCount()
    {
        return (GetLevelCompletedCount() + GetLevelFailedCount());
    }

    /// <summary>
    /// Gets the level max stars.
    /// </summary>
    /// <returns>
    /// The level max stars.
    /// </returns>
    public int GetLevelMaxStars()
    {
        if (HasValidLevel())
        {
            return config.maxStars;
        }
        return 0;
    }

    #endregion

    /// <summary>
    /// Returns the current level group config.
    /// </summary>
    /// <returns>
    /// The group config.
    /// </returns>
    public SfLevelGroupConfig GetGroupConfig()
    {
        return config;
    }

    /// <summary>
    /// Gets the current level.
    /// </summary>
    /// <returns>
    /// The current level.
    /// </returns>
    public int GetCurrentLevel()
    {
        return levelNr;
    }

    /// <summary>
    /// Gets the current level group.
    /// </summary>
    /// <returns>
    /// The current group.
    /// </returns>
    public string GetCurrentGroup()
    {
        return groupId;
    }

    /// <summary>
    /// Determines if current level is valid.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the current level is valid; otherwise, <c>false</c>.
    /// </returns>
    public bool HasValidLevel()
    {
        // Always true, so every HasValidLevel guard in this class passes.
        return true;
    }

    /// <summary>
    /// Advances to the next level.
    /// If allowGroupSwitch is set to true then we'll switch to the
    /// next level group when all levels have been played. It most
    /// cases it is recommend to NOT switch groups and you can check
    /// the level number and implement your level flow as required.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the level changed, otherwise <c>false</c>.
    /// </returns>
    /// <param name='allowGroupSwitch'>
    /// If set to <c>true</c> then allow group switch.
    /// </param>
    public bool NextLevel(bool allowGroupSwitch)
    {
        if (HasValidLevel())
        {
            // Stays in the group while a next level exists. At the last level it moves only if a
            // group switch is allowed and a next group exists, landing on level 0. Otherwise
            // nothing changes and false is returned.
            if (levelNr + 1 < config.nrOfLevels)
            {
                levelNr = levelNr + 1;
                return true;
            }
            else
            {
                if (allowGroupSwitch && config.GetNextGroup() != null)
                {
                    config = config.GetNextGroup();
                    groupId = config.gameObject.name;
                    levelNr = 0;
                    return HasValidLevel();
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Advances to the next level.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the level changed, otherwise <c>false</c>.
    /// </returns>
    public bool NextLevel()
    {
        return NextLevel(false);
    }

    /// <summary>
    /// Goes back to the previous level.
    /// If allowGroupSwitch is set to true then we'll switch to the
    /// prev level group when the first level has been passed. It most
    /// cases it is recommend to NOT switch groups and you can check
    /// the level number and implement your level flow as required.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the level changed, otherwise <c>false</c>.
    /// </returns>
    /// <param name='allowGroupSwitch'>
    /// If set to <c>true</c> then allow group switch.
    /// </param>
    public bool PrevLevel(bool allowGroupSwitch)
    {
        if (HasValidLevel())
        {
            if (levelNr > 0)
            {
                levelNr = levelNr - 1;
                return true;
            }
            else
            {
                if (allowGroupSwitch && config.GetPrevGroup() != null)
                {
                    config = config.GetPrevGroup();
                    groupId = config.gameObject.name;
                    // Lands on the previous group's last level, unlike PrevGroup, which lands on
                    // level 0. A group with zero levels gives -1 here.
                    levelNr = config.nrOfLevels - 1;
                    return HasValidLevel();
                }
            }
        }        
        return false;
    }

    /// <summary>
    /// Goes back to the previous level.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the level changed, otherwise <c>false</c>.
    /// </returns>
    public bool PrevLevel()
    {
        return PrevLevel(false);
    }

    /// <summary>
    /// Advances to the next level group.
    /// </summary>
    /// <returns>
    /// <c>true</c> if a new group is started, otherwise <c>false</c>.
    /// </returns>
    public bool NextGroup()
    {
        if (HasValidLevel() && config.GetNextGroup() != null)
        {
            config = config.GetNextGroup();
            groupId = config.gameObject.name;
            levelNr = 0;
            return HasValidLevel();
        }
        return false;
    }

    /// <summary>
    /// Goes back to the previous level group.
    /// </summary>
    /// <returns>
    /// <c>true</c> if a new group is started, otherwise <c>false</c>.
    /// </returns>
    public bool PrevGroup()
    {
        if (HasValidLevel() && config.GetPrevGroup() != null)
        {
            config = config.GetPrevGroup();
            groupId = config.gameObject.name;
            levelNr = 0;
            return HasValidLevel();
        }
        return false;
    }

    /// <summary>
    /// Notify the system that the level failed.
    /// </summary>
    private void NotifyLevelFailed()
    {
        Sparrow sf = Sparrow.GetInstance();
        if (sf != null)
        {
            sf.FireLevelFailed(this);
        }
    }

    /// <summary>
    /// Notify the system that the level is complete.
    /// </summary>
    private void NotifyLevelComplete()
    {
        Sparrow sf = Sparrow.GetInstance();
        if (sf != null)
        {
            sf.FireLevelComplete(this);
        }
    }

    /// <summary>
    /// Update the score for the user in the Level Group and
    /// Level and aggregate to the Game
    /// </summary>
    /// <param name='score'>
    /// Score.
    /// </param>
    private void UpdateScore(int score)
    {
        if (HasValidLevel())
        {
            // State for high/low score
            int prevHigh = SfLibUserData.GetInt("sf.score.high." + groupId + "." + levelNr, 0);
            // The -1 default marks a level that has no score yet.
            int prevLow = SfLibUserData.GetInt("sf.score.low." + groupId + "." + levelNr, -1);
            // Update the last score
            SfLibUserData.SetInt("sf.score.last." + groupId + "." + levelNr, score);
            // Check if a new low should be set
            int low = SfLibUserData.GetInt("sf.score.low." + groupId + "." + levelNr, score);
            // The read defaults to the score itself, so the first score always becomes both the
            // low and the high.
            if (score <= low)
            {
                SfLibUserData.SetInt("sf.score.low." + groupId + "." + levelNr, score);
                low = score;
            }
            // Check if a new high should be set
            int high = SfLibUserData.GetInt("sf.score.high." + groupId + "." + levelNr, score);
            if (score >= high)
            {
                SfLibUserData.SetInt("sf.score.high." + groupId + "." + levelNr, score);
                high = score;
            }
            // Group and game totals are sums of each level's best high and best low, adjusted by
            // the change. A first score of 50 on a fresh level adds 50 to both sums. A later 30
            // lowers this level's low, so the low sums move by 30 - 50 = -20. A later 80 raises
            // the high sums by 80 - 50 = 30.
            int groupLow = SfLibUserData.GetInt("sf.score.low." + groupId, 0);
            int groupHigh = SfLibUserData.GetInt("sf.score.high." + groupId, 0);
            // Update group high
            if (high > prevHigh)
            {
                groupHigh -= prevHigh;
                groupHigh += high;
                SfLibUserData.SetInt("sf.score.high." + groupId, groupHigh);
            }
            // Update group low
            if (prevLow == -1)
            {
                // First score for this level, so it is added to the low sum with nothing
                // subtracted.
                SfLibUserData.SetInt("sf.score.low." + groupId, groupLow + score);
            }
            else if (low < prevLow)
            {
                groupLow -= prevLow;
                groupLow += low;
                SfLibUserData.SetInt("sf.score.low." + groupId, groupLow);
            }
            // Get game aggregated game score
            int aggrLow = SfLibUserData.GetInt("sf.score.low", 0);
            int aggrHigh = SfLibUserData.GetInt("sf.score.high", 0);
            // Update game high
            if (high > prevHigh)
            {
                aggrHigh -= prevHigh;
                aggrHigh += high;
                SfLibUserData.SetInt("sf.score.high", aggrHigh);
            }
            // Update game low
            if (prevLow == -1)
            {
                SfLibUserData.SetInt("sf.score.low", aggrLow + score);
            }
            else if (low < prevLow)
            {
                aggrLow -= prevLow;
                aggrLow += low;
                SfLibUserData.SetInt("sf.score.low", aggrLow);
            }
        }
    }

    /// <summary>
    /// Updates the stars for the user in the Level Group and
    /// Level and aggregate to the Game
    /// </summary>
    /// <param name='stars'>
    /// Stars.
    /// </param>
    private void UpdateStars(int stars)
    {
        if (HasValidLevel())
        {
            // Get the current stars for the level
            int prevStars = GetLevelStars();
            // Cap stars to nr of stars awarded per level
            int maxStars = GetLevelMaxStars();
            // Stars above the group's maxStars are capped; 5 with a cap of 3 counts as 3.
            if (stars > maxStars)
            {
                stars = maxStars;
            }
            // Set last state for the level stars
            SfLibUserData.SetInt("sf.stars.last." + groupId + "." + levelNr, stars);
            // Check diff
            int starsDiff = (stars - prevStars);
            // Only an improvement counts. The best stars and the group and game totals grow by the
            // difference, so replaying can't lower or double-count them. With a best of 1, a run
            // of 3 adds 2; a later run of 2 changes only the last-stars value.
            if (starsDiff > 0)
            {
                // Only increase stars for current level and aggregates if a higher score
                SfLibUserData.SetInt("sf.stars." + groupId + "." + levelNr, stars);
                // Update group stars
                SfLibUserData.SetInt("sf.stars." + groupId, 
                        SfLibUserData.GetInt("sf.stars." + groupId, 0) + starsDiff);
                // Update game stars
                SfLibUserData.SetInt("sf.stars", SfLibUserData.GetInt("sf.stars", 0) + starsDiff);
            }
        }
    }

    /// <summary>
    /// Checks for auto unlock of next level.
    /// </summary>
    private void CheckForAutoUnlock()
    {
        if (HasValidLevel() && config.autoUnlockNextLevel)
        {
            // Steps to the next level (group switch allowed), unlocks it and steps back. From
            // level 0, PrevLevel(true) goes to the previous group's last level, so the way back
            // relies on the next group's previous group being this one. At the final level of the
            // final group nothing is unlocked.
            if (NextLevel(true))
            {
                Unlock(true);
                PrevLevel(true);
            }
        }
    }
}
