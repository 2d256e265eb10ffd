using System;
using UnityEngine;

namespace BackOfficeSDK
{
    /// <summary>
    /// The game calls Init first; off the editor the sign-in module waits for it.
    /// </summary>
    public static class BackOffice
    {
        private const string VERSION = "1.2.0";

        private const byte PLATFORM_OTHER = 0;
        private const byte PLATFORM_ANDROID = 1;
        private const byte PLATFORM_IOS = 2;

        public static bool IsInitialized { get; private set; }

        public static int AbId { get; private set; }

        public static int AbGroupId { get; private set; }

        public static event Action<bool> Initialize;

        public static void Init()
        {
            // A second Init does nothing and raises no event. A handler added after the first Init
            // must read IsInitialized instead.
            if (IsInitialized)
            {
                return;
            }

            // The flag is set before the event, so handlers already see IsInitialized as true.
            IsInitialized = true;

            if (Initialize != null)
            {
                Initialize.Invoke(true);
            }
        }

        public static string GetVersion()
        {
            return VERSION;
        }

        /// <summary>
        /// Android gives 1, iPhone 2, and every other platform, editors included, gives 0.
        /// </summary>
        public static byte GetPlatformId()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return PLATFORM_ANDROID;
                case RuntimePlatform.IPhonePlayer:
                    return PLATFORM_IOS;
                default:
                    return PLATFORM_OTHER;
            }
        }

        /// <summary>
        /// Keeps the active A/B test and group; 0 and 0 mean none.
        /// </summary>
        public static void SetAbInfo(int abId, int groupId)
        {
            AbId = abId;
            AbGroupId = groupId;
        }
    }
}
