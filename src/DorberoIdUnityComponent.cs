/*
 * Supplies one MonoBehaviour instance on demand, creating a GameObject named DorberoId the first
 * time Instance is read.
 */
using UnityEngine;

namespace BackOfficeSDK
{
    class DorberoIdUnityComponent : MonoBehaviour
    {
        private static DorberoIdUnityComponent _instance;
        public static DorberoIdUnityComponent Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed component as null, so a
                // destroyed instance is replaced by a new object.
                if (_instance == null)
                {
                    _instance = CreateUnityComponent();
                }
                return _instance;
            }
        }

        private static DorberoIdUnityComponent CreateUnityComponent()
        {
            var go = new GameObject("DorberoId");
            // Keeps the object across scene loads, so the cached instance stays usable after a
            // scene change.
            DontDestroyOnLoad(go);
            return go.AddComponent<DorberoIdUnityComponent>();
        }
    }
}
