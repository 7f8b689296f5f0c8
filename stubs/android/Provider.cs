// Stand-in for Android's android.provider.MediaStore constants, and the namespaces the app imports without using a type from them (android.media, android.database, android.telephony).
namespace Android.Provider
{
	public static class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE", ExtraOutput = "output";
	}
}

namespace Android.Media { internal static class NamespaceMarker { } }
namespace Android.Database { internal static class NamespaceMarker { } }
namespace Android.Telephony { internal static class NamespaceMarker { } }
