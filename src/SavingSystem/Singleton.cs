/*
 * Two MonoBehaviour bases that keep the first instance in a static Instance and destroy the
 * GameObject of any later one; the persistent variant also keeps its object across scene loads.
 */
using UnityEngine;

namespace SavingSystem
{
    public class Singleton<T> : MonoBehaviour where T : Component
    {
        public static T Instance { get; private set; }

        public virtual void Awake()
        {
            if(Instance == null)
            {
                // this as T is null unless the subclass is T.
                Instance = this as T;
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    public class SingletonPersistent<T> : MonoBehaviour where T : Component
    {
        public static T Instance { get; private set; }

        public virtual void Awake()
        {
            if (Instance == null)
            {
                Instance = this as T;
                DontDestroyOnLoad(Instance.gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
