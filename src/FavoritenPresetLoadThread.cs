using System;
using Android.OS;

namespace garmetec
{
	// Laden der Presets für die Favoriten vom Server
	internal class FavoritenPresetLoadThread : MyWebRequestThread
	{
		private Favoriten mFav;
		private double mLat;
		private double mLng;

		public FavoritenPresetLoadThread(Activity25Data aActivity, Favoriten aFav, double aLat, double aLng)
			: base(aActivity)
		{
			mFav = aFav;
			mLat = aLat;
			mLng = aLng;
		}

		// Daten für Request bilden
		private string RequestBuildArguments()
		{
			// Coordinates go out with eight decimals and a decimal point in every culture, e.g.
			// "V2;6;52.37000000;9.73000000;A".
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, "V2;{0};{1:0.00000000};{2:0.00000000};{3}", 6, mLat, mLng, "A");
		}

		// Steuert das Laden der Daten
		public override void Run()
		{
			if (!Terminated)
				LoadData();
			// Stop is called whether or not data was loaded, so the thread always ends.
			Stop(false);
		}

		// Laden der Daten
		private void LoadData()
		{
			string lUrl = RequestEncode("http://www.cityapp.example/app/favoritenpreset/", RequestBuildArguments());
			MyWebRequestData lData = RequestExecuteBin(lUrl);
			if (lData == null)
				return;

			if (!lData.Decode())
				return;

			// Daten ab Index 6 in die Favoriten einspielen
			lData.Index = 6;
			mFav.Decode(lData);
		}
	}
}
