/*
 * Stores the chosen resolution index and fullscreen flag in PlayerPrefs and applies both through
 * Screen.SetResolution. Every setter writes first and then reapplies from the stored values.
 */
using UnityEngine;
using UnityEngine.UI;
public static class Resolutions
{
    /// <summary>
    /// Order must match ResolutionVal, since the enum's integer value indexes that array.
    /// </summary>
    public enum Res
    {
        _1024x576, _1152x648, _1280x720, _1366x768, _1600x900, _1920x1080, _2560x1440, _3840x2160, _7680x4320
    }
    /// <summary>
    /// A missing key reads as 0, so fullscreen defaults to off and the resolution to 1024x576.
    /// </summary>
    public static bool FullScreenMode { get { return PlayerPrefs.GetInt(ResolutionSettings.FullScreenKey) == 0 ? false : true; } }
    public static int Resolution { get { return PlayerPrefs.GetInt(ResolutionSettings.ResKey); } }
    static Vector2Int[] ResolutionVal = new Vector2Int[]
    {
        new Vector2Int(1024,576),
        new Vector2Int(1152,648),
        new Vector2Int(1280,720),
        new Vector2Int(1366,768),
        new Vector2Int(1600,900),
        new Vector2Int(1920,1080),
        new Vector2Int(2560,1440),
        new Vector2Int(3840,2160),
        new Vector2Int(7680,4320),
    };
    public static void SetResolution(Res res)
    {
        PlayerPrefs.SetInt(ResolutionSettings.ResKey, (int)res);
        LoadResolutionSettings();
    }

    public static void SetFullScreenMode(bool val)
    {
        if (val == true)
            PlayerPrefs.SetInt(ResolutionSettings.FullScreenKey, 1);
        else
            PlayerPrefs.SetInt(ResolutionSettings.FullScreenKey, 0);
        LoadResolutionSettings();
    }

    public static void LoadResolutionSettings()
    {
        int res = Resolution;
        bool fs = FullScreenMode;
        Screen.SetResolution(ResolutionVal[res].x, ResolutionVal[res].y, fs);
    }

    /// <summary>
    /// Seeds defaults on first run only: when fsKey is absent it stores 1366x768 with fullscreen
    /// on, then applies the stored values.
    /// </summary>
    public static void LoadResolutionSettings(string fsKey)
    {
        if (!PlayerPrefs.HasKey(fsKey))
        {
            PlayerPrefs.SetInt(ResolutionSettings.ResKey, (int)Res._1366x768);
            PlayerPrefs.SetInt(fsKey, 1);
        }
        LoadResolutionSettings();
    }
}
