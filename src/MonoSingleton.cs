/*
 * Gives each MonoBehaviour subclass T one scene-wide instance. Instance first reuses any T already
 * in the scene; otherwise it creates a GameObject named after T under a persistent Managers
 * object. Awake records the first instance that wakes, and OnDestroy clears the static field so
 * the next access finds or builds another one.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour
    where T : MonoSingleton<T>
{
    /// <summary>
    /// Whether Init has run.
    /// </summary>
    public bool isInitilized { get; private set; }

    private static T mInstance;
    public static T Instance
    {
        get
        {
            // Instance requiered for the first time, we look for it
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(T)) as T;
                if (mInstance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    mInstance = go.AddComponent<T>();

                    GameObject managers = GameObject.Find("Managers");
                    if (managers == null)
                    {
                        managers = new GameObject("Managers");
                        // DontDestroyOnLoad keeps Managers, and every singleton created under it,
                        // alive across scene loads.
                        DontDestroyOnLoad(managers);
                    }

                    if (managers != null)
                    {
                        go.transform.parent = managers.transform;
                    }
                }
            }
            return mInstance;
        }
    }

    protected virtual void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this as T;
        }
    }

    public virtual void Init()
    {
        // Overrides that skip base.Init leave isInitilized false.
        if (isInitilized)
            return;

        isInitilized = true;
    }

    protected virtual void OnDestroy()
    {
        mInstance = null;
    }

    public virtual void Dispose()
    {
        Destroy(gameObject);
    }
}
