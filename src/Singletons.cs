/*
 * Each class keeps one lazily made instance in a static field of its closed generic type, so every
 * T has its own. The asset and plain versions call the overridable Init right after creating it;
 * the component version puts T on a new GameObject kept across scene loads.
 */
using UnityEngine;

// A data asset loaded from Resources under the type's name on first use.
public class ScriptableObjectSingleton<T> : ScriptableObject where T : ScriptableObjectSingleton<T>
{
    protected static T instance_;
    public static T instance {
        get {
            if (instance_ == null) {
                // The asset path is the class name, so SinglePlayerBocceConfig loads
                // Resources/SinglePlayerBocceConfig.
                instance_ = Resources.Load(typeof(T).Name, typeof(T)) as T;
                instance_.Init();
            }
            return instance_;
        }
    }

    protected virtual void Init() {}
}

// A scene-independent component made on first use.
public class BehaviourSingletonInit<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance_;
    public static T instance {
        get {
            if (instance_ == null) {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                instance_ = go.AddComponent<T>();
            }
            return instance_;
        }
    }
}

public class SingletonInit<T> where T : SingletonInit<T>, new()
{
    protected static T instance_;
    public static T instance {
        get {
            if (instance_ == null) {
                instance_ = new T();
                instance_.Init();
            }
            return instance_;
        }
    }

    protected virtual void Init() {}
}
