using UnityEngine;

/// <summary>
/// Be aware this will not prevent a non singleton constructor
///   such as `T myT = new T();`
/// To prevent that, add `protected T () {}` to your singleton class.
/// Subclass specific AwakeSingleton, Singleton part is done in Awake().
/// </summary>
/// 

namespace SwissArmyKnife
{
    /// <summary>
    /// Same pattern as Singleton, but the surviving instance persists across scene loads.
    /// </summary>
    public class SingletonPersistent<T> : MonoBehaviour where T : SingletonPersistent<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(T)) as T;
                    if (_instance == null)
                    {
                        return null;
                    }
                }

                return _instance;
            }
        }

        private void Awake()
        {
            // Called before the duplicate check, though a duplicate is destroyed right after
            // anyway.
            DontDestroyOnLoad(this.gameObject);
            if (_instance == null)
            {
                _instance = this as T;
            }
            else if (_instance != this as T)
            {
                // A duplicate destroys its object; the instance a lazy lookup set before it awoke
                // is kept.
                Destroy(gameObject);
                return;
            }
            _instance.AwakeSingleton();
        }

        public virtual void AwakeSingleton() { }
    }
}
