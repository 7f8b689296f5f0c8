/*
 * Wraps one static ISharedPreferences store in typed get and put helpers shared by the whole app.
 * SetPreferences must run before any other call, because every helper reads the static field and
 * would otherwise dereference null.
 */
using Android.Content;
using Android.App;

namespace garmetec
{
	// Abspeichern in Key/Value-Paaren
	//
	// Aufruf z.B. 
	//		MyPreferences.SetPreferences(this);
	//		MyPreferences.PutBool(MyConst.LABEL_FIRST_TIME, true);

	public class MyPreferences
	{
		/// <summary>
		/// The field is shared by all the static methods. Each call to SetPreferences replaces it,
		/// so the activity passed last decides which store is used.
		/// </summary>
		private static ISharedPreferences _Preferences;

		private static ISharedPreferences Preferences
		{
			get
			{
				return _Preferences;
			}
		}

		public static void SetPreferences(Compatibility.Activity aActivity)
		{
			_Preferences = aActivity.GetPreferences(FileCreationMode.Private);
		}

		public static void PutBool(string aIdent, bool aValue)
		{
			// Each Put opens its own editor and commits straight away. Writing several values
			// therefore means several separate commits.
			ISharedPreferencesEditor lEditor = Preferences.Edit();
			lEditor.PutBoolean(aIdent, aValue);
			lEditor.Commit();
		}

		public static bool GetBool(string aIdent, bool aDefault)
		{
			// GetBoolean returns aDefault when the key has never been stored. The other getters
			// behave the same way.
			return Preferences.GetBoolean(aIdent, aDefault);
		}

		public static void PutInt(string aIdent, int aValue)
		{
			ISharedPreferencesEditor lEditor = Preferences.Edit();
			lEditor.PutInt(aIdent, aValue);
			lEditor.Commit();
		}

		public static int GetInt(string aIdent, int aDefault)
		{
			return Preferences.GetInt(aIdent, aDefault);
		}

		public static void PutString(string aIdent, string aValue)
		{
			ISharedPreferencesEditor lEditor = Preferences.Edit();
			lEditor.PutString(aIdent, aValue);
			lEditor.Commit();
		}

		public static string GetString(string aIdent, string aDefault)
		{
			return Preferences.GetString(aIdent, aDefault);
		}

		public static void PutFloat(string aIdent, float aValue)
		{
			ISharedPreferencesEditor lEditor = Preferences.Edit();
			lEditor.PutFloat(aIdent, aValue);
			lEditor.Commit();
		}
		public static float GetFloat(string aIdent, float aDefault)
		{
			return Preferences.GetFloat(aIdent, aDefault);
		}
	}
}
