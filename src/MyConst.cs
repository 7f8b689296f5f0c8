/*
 * Holds delegate types for string and bitmap callbacks, and the preference key names used with
 * MyPreferences.
 */
namespace garmetec
{
	public class MyConst
	{
		/// <summary>
		/// MyPush assigns this type as the callback on PushHandlerService before it registers or
		/// unregisters.
		/// </summary>
		public delegate void StringDelegate(string aValue);
		public delegate void ImageDelegate(Android.Graphics.Bitmap bitmap);

		// Preferences

		public const string LABEL_APP_ID = "AppID";
		public const string LABEL_PUSHREGISTRATIONID = "PushRegistrationID";
		public const string LABEL_FILIALEN = "FavoritenFilialen";
		public const string LABEL_ANBIETER = "FavoritenAnbieter";
		public const string LABEL_FIRST_TIME = "FirstTime";
		public const string LABEL_HAS_NEW_PUSH = "HasNewPush";
		public const string LABEL_LAST_CLOSE = "LastClose";
		public const string LABEL_LAST_ANGEBOT_UPDATE = "LastAngebotUpdate";
		public const string LABEL_LAST_PINS_UPDATE = "LastPinsUpdate";

	}
}
