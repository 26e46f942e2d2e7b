using LitJson;
using UnityEngine;

/// <summary>
/// The game's fixed numbers, and the settings file (Resources/settings) that names the game server.
/// </summary>
public class Definition
{
    public const float STANDARD_WIDTH = 1280f;
    public const float STANDARD_HEIGHT = 720f;
    public const float PIXEL_PER_UNIT = 100f;
    public const float STANDARD_ASPECT = STANDARD_WIDTH / STANDARD_HEIGHT;
    public const string MACRO_FILE_NAME = "macro";
    public const string SETTINGS_FILE_NAME = "settings";

    public static float DEVICE_ASPECT
    {
        get { return (float)Screen.width / Screen.height; }
    }

    static JsonData Settings
    {
        get { return JsonMapper.ToObject(Resources.Load<TextAsset>(SETTINGS_FILE_NAME).text); }
    }

    public static string Setting(string key)
    {
        JsonData settings = Settings;
        return settings.ContainsKey(key) ? settings[key].ToString() : "";
    }

    public static bool OfflineMode
    {
        get { return Setting("offline_mode") == "True"; }
    }

    /// <summary>
    /// Query parameters are appended straight after it.
    /// </summary>
    public static string API_SERVER_STATE
    {
        get { return Setting("game_server") + "/api/server_state?"; }
    }

    public static string API_GET_VERSION
    {
        get { return Setting("game_server") + "/api/get_version"; }
    }
}
