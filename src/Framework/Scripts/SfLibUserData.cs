using UnityEngine;

/// <summary>
/// SfLibUserData class.
/// Methods to access and update user data in Sparrow and Fuse.
/// </summary>
public class SfLibUserData
{
    /// <summary>
    /// Checks the PlayerPrefs key that marks Fuse as enabled.
    /// </summary>
    /// <returns>
    /// <c>true</c> if Fuse is enabled; otherwise, <c>false</c>.
    /// </returns>
    private static bool hasFuse()
    {
        // Any non-empty value enables Fuse, "0" and "false" included.
        return (PlayerPrefs.GetString("sf-fuse-enabled", string.Empty).Length > 0);
    }

    /// <summary>
    /// Gets a config value from Fuse if available. If not
    /// return the default value.
    /// </summary>
    /// <returns>
    /// The config.
    /// </returns>
    /// <param name='name'>
    /// Name.
    /// </param>
    /// <param name='def'>
    /// Def.
    /// </param>
    public static string GetConfig(string name, string def)
    {
        if (hasFuse())
        {
            // A remote value takes precedence. Only null falls back to the local PlayerPrefs value
            // and then to def; an empty remote string is returned as it is.
            string value = FuseAPI.GetGameConfigurationValue(name);
            if (value == null) { value = PlayerPrefs.GetString(name, def); }
            return value;
        }
        else
        {
            return PlayerPrefs.GetString(name, def);
        }
    }

    /// <summary>
    /// Gets a config int value from the remote cfg.
    /// </summary>
    /// <returns>
    /// The config int.
    /// </returns>
    /// <param name='name'>
    /// Name.
    /// </param>
    /// <param name='def'>
    /// Def.
    /// </param>
    public static int GetConfigInt(string name, int def)
    {
        // def is passed as text, so a missing key parses back to it. Text that doesn't parse, such
        // as "12a", or that exceeds int range, such as "3000000000", also yields def.
        string cfg = GetConfig(name, "" + def);
        int res = def;
        try
        {
            res = System.Convert.ToInt32(cfg);
        }
        catch (System.OverflowException)
        {
            res = def;
        }
        catch (System.FormatException)
        {
            res = def;
        }
        return res;
    }

    /// <summary>
    /// Sets a config value for the local cfg.
    /// </summary>
    /// <param name='name'>
    /// Name.
    /// </param>
    /// <param name='val'>
    /// Value.
    /// </param>
    public static void SetConfig(string name, string val)
    {
        // Writes only locally. While Fuse is enabled, a remote value of the same name still wins
        // in GetConfig.
        PlayerPrefs.SetString(name, val);
    }

    /// <summary>
    /// Sets a named int to a new value.
    /// </summary>
    /// <param name='name'>
    /// Name of the value.
    /// </param>
    /// <param name='val'>
    /// Value to be set.
    /// </param>
    public static void SetInt(string name, int val)
    {
        PlayerPrefs.SetInt(name, val);
    }

    /// <summary>
    /// Sets a named float to a new value.
    /// </summary>
    /// <param name='name'>
    /// Name of the value.
    /// </param>
    /// <param name='val'>
    /// Value to be set.
    /// </param>
    public static void SetFloat(string name, float val)
    {
        PlayerPrefs.SetFloat(name, val);
    }

    /// <summary>
    /// Sets a named string to a value.
    /// </summary>
    /// <param name='name'>
    /// Name.
    /// </param>
    /// <param name='val'>
    /// Value.
    /// </param>
    public static void SetString(string name, string val)
    {
        PlayerPrefs.SetString(name, val);
    }

    /// <summary>
    /// Gets a named int.
    /// </summary>
    /// <returns>
    /// The int value.
    /// </returns>
    /// <param name='name'>
    /// Name for the int.
    /// </param>
    /// <param name='def'>
    /// Default value.
    /// </param>
    public static int GetInt(string name, int def)
    {
        return PlayerPrefs.GetInt(name, def);
    }

    /// <summary>
    /// Gets a named int.
    /// </summary>
    /// <returns>
    /// The int value.
    /// </returns>
    /// <param name='name'>
    /// Name for the int.
    /// </param>
    public static int GetInt(string name)
    {
        // Returns 0 for a missing key, which SfLibLevelUserState.IsLocked reads as locked.
        return PlayerPrefs.GetInt(name);
    }

    /// <summary>
    /// Gets a named float.
    /// </summary>
    /// <returns>
    /// The float value.
    /// </returns>
    /// <param name='name'>
    /// Name for the float.
    /// </param>
    /// <param name='def'>
    /// Default value.
    /// </param>
    public static float GetFloat(string name, float def)
    {
        return PlayerPrefs.GetFloat(name, def);
    }

    /// <summary>
    /// Gets a named float.
    /// </summary>
    /// <returns>
    /// The float value.
    /// </returns>
    /// <param name='name'>
    /// Name for the float.
    /// </param>
    public static float GetFloat(string name)
    {
        return PlayerPrefs.GetFloat(name);
    }

    /// <summary>
    /// Gets a named string.
    /// </summary>
    /// <returns>
    /// The string value.
    /// </returns>
    /// <param name='name'>
    /// Name for the string.
    /// </param>
    /// <param name='def'>
    /// Default value.
    /// </param>
    public static string GetString(string name, string def)
    {
        return PlayerPrefs.GetString(name, def);
    }

    /// <summary>
    /// Gets a named string.
    /// </summary>
    /// <returns>
    /// The string value.
    /// </returns>
    /// <param name='name'>
    /// Name for the string.
    /// </param>
    public static string GetString(string name)
    {
        return PlayerPrefs.GetString(name);
    }
}
