using UnityEngine;

/// <summary>
/// Base of the game's singletons. Instance finds the live object but never creates one;
/// CreateInstance creates it. Awake registers the first copy and calls Init; a second copy
/// (the scene loaded again) is destroyed.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    public static bool HasInstance
    {
        get { return Instance != null; }
    }

    public static T CreateInstance(bool dontDestroyOnLoad = false)
    {
        if (HasInstance)
        {
            return Instance;
        }
        var go = new GameObject(typeof(T).Name);
        var instance = go.AddComponent<T>();
        if (dontDestroyOnLoad)
        {
            DontDestroyOnLoad(go);
        }
        return instance;
    }

    protected virtual void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = (T)this;
        Init();
    }

    protected virtual void Init()
    {
    }

    protected virtual void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
