/*
 * Keeps categories in three lists, one per Kats value, and refills them by decoding a versioned
 * binary response. Load shows a progress dialog the user cannot cancel and starts
 * Kategorien_Thread; OnLoaded must be called once afterwards to dismiss it. Decode clears all
 * lists before refilling, so a read failure partway through leaves them partly filled.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;


namespace garmetec
{
	public class Kategorien_Store
	{
		const string LABEL_KATEGORIEN = "KATEGORIEN";

		ProgressDialog mWait;

		/// <summary>
		/// Indexed by casting a Kats value to int, so only values 0 to 2 are valid here.
		/// </summary>
		private List<Kategorie>[] mKategorien = new[]
		{
			new List<Kategorie>(),
			new List<Kategorie>(),
			new List<Kategorie>()
		};

		public Kategorien_Store()
		{
		}

		public void Load(Activity25Data aActivity)
		{
			mWait = ProgressDialog.Show(aActivity, "", "laden ...", false, false);
			new Kategorien_Thread(aActivity, this).Start();
		}

		public void OnLoaded()
		{
			// Calling this before Load, or twice, throws NullReferenceException because mWait is
			// null then.
			mWait.Dismiss();
			mWait = null;
		}

		public Kategorie[] ToArray(Kats aTyp)
		{
			// Returns a new array, so callers cannot change the stored list.
			return mKategorien[(int)aTyp].ToArray();
		}


		public bool Decode(MyWebRequestData lData)
		{
			// Any version other than 1 or 2 returns false with the lists untouched.
			int lVersion = lData.NextByte();
			if (lVersion == 1)
			{
				long lAnz;
				// A failed count read returns before the lists are cleared, so the old contents
				// stay.
				if (!lData.GetLong(2, out lAnz))
					return false;

				for (int i = 0; i < 3; i++)
					mKategorien[i].Clear();

				String lName;
				long lId;
				for (int i = 0; i < lAnz; i++)
				{
					if (!lData.GetLong(4, out lId))
						return false;

					if (!lData.GetString(out lName))
						return false;

					// Version 1 carries no type string, so every entry is given "LBSD" and placed
					// in the low list.
					mKategorien[(int)Kats.low].Add(new Kategorie((int)lId, lName, "LBSD"));
				}

				return true;

			}
			else if (lVersion == 2)
			{
				long lAnz;

				if (!lData.GetLong(2, out lAnz))
					return false;

				for (int i = 0; i < 3; i++)
					mKategorien[i].Clear();

				String lName;
				String lMd;
				long lId;

				for (int i = 0; i < lAnz; i++)
				{
					if (!lData.GetLong(4, out lId))
						return false;

					if (!lData.GetString(out lName))
						return false;

					if (!lData.GetString(out lMd))
						return false;

					Kategorie lKat = new Kategorie((int)lId, lName, lMd);
					// The list is chosen by the Typ that Kategorie derives from the third string.
					mKategorien[(int)lKat.Typ].Add(lKat);
				}

				return true;
			}
			{
				return false;
			}
		}
	}
}
