/*
 * Reads build-time switches from a JSON text resource into an FGameMacro when Init runs, and
 * exposes them through properties on a lazily created singleton. If the resource is missing or
 * empty, defaults are used: logging off, update not skipped, bundles on. FLog is a plain holder
 * for one log message, its stack trace and its Unity log type.
 */
using LitJson;
using System;

public class FLog
{
    public string content = "";
    public string track = "";
    public UnityEngine.LogType logType = UnityEngine.LogType.Log;
}

[Serializable]
public class FGameMacro
{
    public bool bSkipUpdate;
    public bool bWithBundle;
    public bool bLog;

    public override string ToString()
    {
        return string.Format("bSkipUpdate={0} bWithBundle={1} bLog={2}", bSkipUpdate, bWithBundle, bLog);
    }
}


public class GameMacro : Singleton<GameMacro>
{
    private FGameMacro m_GameMacro;

    public override void Init()
    {
        UnityEngine.TextAsset textAsset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(Definition.MACRO_FILE_NAME);
        if (textAsset == null || string.IsNullOrEmpty(textAsset.text))
        {
            m_GameMacro = new FGameMacro();
            m_GameMacro.bLog = false;
            m_GameMacro.bSkipUpdate = false;
            m_GameMacro.bWithBundle = true;
        }
        else
        {
            // LitJson maps JSON keys onto the public field names, so the resource has to use the
            // keys bSkipUpdate, bWithBundle and bLog.
            m_GameMacro = JsonMapper.ToObject<FGameMacro>(textAsset.text);
        }
    }

    public bool IsWithBundle
    {
        get
        {
            return true;
        }
    }

    public bool LuaIsWithBundle
    {
        get
        {
            return false;
        }
    }

    public bool IsWithLog
    {
        get
        {
            // Before Init, or after Dispose, m_GameMacro is null and this reports true.
            return m_GameMacro == null || m_GameMacro.bLog;
        }
    }

    public bool IsSkipUpdate
    {
        get { return m_GameMacro == null || m_GameMacro.bSkipUpdate; }
    }

    public override string ToString()
    {
        if (Instance != null && m_GameMacro != null)
            return m_GameMacro.ToString();

        return "none macro was registered";
    }

    public override void Dispose()
    {
        m_GameMacro = null;
        base.Dispose();
    }
}
