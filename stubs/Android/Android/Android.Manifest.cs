// Stand-in for the generated Android.Manifest and Android.Resource classes: permission names and the
// framework attribute ids the code uses (values as Android defines them).
namespace Android
{
    public sealed class Manifest
    {
        private Manifest()
        {
        }

        public sealed class Permission
        {
            private Permission()
            {
            }

            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string AccessWifiState = "android.permission.ACCESS_WIFI_STATE";
            public const string Camera = "android.permission.CAMERA";
            public const string ChangeWifiState = "android.permission.CHANGE_WIFI_STATE";
            public const string Flashlight = "android.permission.FLASHLIGHT";
            public const string Internet = "android.permission.INTERNET";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    public sealed class Resource
    {
        private Resource()
        {
        }

        public sealed class Attribute
        {
            private Attribute()
            {
            }

            public const int StateEnabled = 16842910;
            public const int StatePressed = 16842919;
        }
    }
}
