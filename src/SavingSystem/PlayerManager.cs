using UnityEngine;
namespace SavingSystem { 
    /// <summary>
    /// Persistent singleton whose update hooks are empty.
    /// </summary>
    public class PlayerManager : SingletonPersistent<PlayerManager>
    {
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
