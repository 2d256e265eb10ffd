/*
 * String constants naming the SDK's views, such as the canvas, header, loading screen and the
 * login, settings and sign-out windows, so code can refer to these names through constants instead
 * of repeated literals.
 */
using System;

namespace BackOfficeSDK
{
    class ViewNames
    {
        public const String CANVAS = "Canvas";

        public const String HEADER = "Header";

        public const String LOADING_SCREEN = "LoadingScreen";

        public const String NO_CONNECTION = "NoConnection";

        public const String ERROR_WINDOW = "ErrorWindow";

        public const String CODE_ENTERING = "CodeEntering";

        public const String CONNECTED_ACCOUNT = "ConnectedAccount";

        public const String EMAIL_OR_FB_CONNECTION = "EmailOfFbConnection";

        public const String SETTINGS = "Settings";

        public const String LOGIN_WITH_EMAIL = "LoginWithEmail";

        public const String MAIN_WINDOW = "MainWindow";

        public const String SIGN_OUT = "SignOut";

        public const String SUCCESSFUL_CONNECTION = "SuccessfulConnection";
    }
}
