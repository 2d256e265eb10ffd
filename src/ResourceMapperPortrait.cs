/*
 * Maps view keys to Resources prefab paths for portrait layouts. It differs from the landscape
 * mapper only in the Canvas and Header entries, which use the Portrait prefab variants.
 */
using System.Collections.Generic;

namespace BackOfficeSDK
{
    internal class ResourceMapperPortrait : IResourceMapper
    {
        private readonly Dictionary<string, string> _viewPaths;

        public ResourceMapperPortrait()
        {
            // The key set is the same as the landscape mapper's, so switching between the two
            // mappers never changes which keys resolve.
            _viewPaths = new Dictionary<string, string>
            {
                {"Canvas",                  "Prefabs/UICanvas Portrait"},
                {"Header",                  "Prefabs/Header/Window - Head Portrait"},
                {"LoadingScreen",           "Prefabs/LoadingScreen/Window - LoadingScreen"},
                {"CodeEntering",            "Prefabs/CodeEntering/Window - CodeEntering"},
                {"ConnectedAccount",        "Prefabs/ConnectedAccount/Window - ConnectedAccount"},
                {"EmailOfFbConnection",     "Prefabs/EmailOrFBConnection/Window - EmailOrFBConnection"},
                {"Settings",                "Prefabs/Settings/Window - Settings"},
                {"LoginWithEmail",          "Prefabs/LoginWithEmail/Window - LoginWithEmail"},
                {"MainWindow",              "Prefabs/MainWindow/Window - Main"},
                {"SignOut",                 "Prefabs/SignOut/Window - SignOut"},
                {"SuccessfulConnection",    "Prefabs/SuccessfulConnection/Window - SuccessfulConnection"},
                {"NoConnection",            "Prefabs/NoConnection/Window - NoConnection"},
                {"ErrorWindow",             "Prefabs/ErrorWindow/Window - Error"}
            };
        }

        public string GetResourcePath(string key)
        {
            // An unknown key throws KeyNotFoundException; the method never returns null.
            return _viewPaths[key];
        }
    }
}
