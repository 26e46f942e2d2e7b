/*
 * Builds one T with its parameterless constructor the first time Instance is read; Dispose clears
 * it, so the next read builds a new one.
 */
using UnityEngine;

/// <summary>
/// 单例类
/// </summary>
public abstract class Singleton<T> where T : class, new()
{
    private static T m_instance;
    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new T();
            }

            return m_instance;
        }
    }

    public virtual void Init() { }

    public virtual void Dispose()
    {
        m_instance = null;
    }
}
