using UnityEngine;

namespace BackOfficeSDK
{
    /// <summary>
    /// The game's settings asset, loaded from Resources/DorberoSettings on first use.
    /// </summary>
    internal class DorberoSettings : ScriptableObject
    {
        private const string RESOURCE_PATH = "DorberoSettings";

        private static DorberoSettings _instance;

        public static DorberoSettings Instance
        {
            get
            {
                // A missing resource leaves _instance null, so Load is retried on every access and
                // Instance returns null.
                if (_instance == null)
                {
                    _instance = Resources.Load<DorberoSettings>(RESOURCE_PATH);
                }
                return _instance;
            }
        }

        [SerializeField]
        private short _applicationId;

        [SerializeField]
        private bool _isProduction;

        [SerializeField]
        private bool _isAppleAuthEnabled;

        public short ApplicationId => _applicationId;

        public bool IsProduction => _isProduction;

        public bool IsAppleAuthEnabled => _isAppleAuthEnabled;
    }
}
