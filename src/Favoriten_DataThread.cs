using System;
using Android.OS;

namespace garmetec
{
	// Senden aktuelle Favoriten an den Server
	// ---------------------------------------
	// 
	//		Sendet den jeweils aktuellen Favoriten
	// 
	internal class Favoriten_DataThread : MyWebRequestThread
	{
		public Favoriten_DataThread(Activity25Data aActivity)
			: base(aActivity)
		{}

		// Daten für Request bilden
		private string RequestBuildArguments()
		{
			// Missing settings are sent as empty fields, so the field count stays fixed at seven.
			return String.Format("V2;{0};{1};{2};{3};{4};{5}", 6, "A", MyPreferences.GetString(MyConst.LABEL_APP_ID, ""), MyPreferences.GetString(MyConst.LABEL_PUSHREGISTRATIONID, ""), MyPreferences.GetString(MyConst.LABEL_FILIALEN, ""), MyPreferences.GetString(MyConst.LABEL_ANBIETER, ""));
		}

		// Steuert das Senden der Daten
		public override void Run()
		{
			if (!Terminated)

				SendData();
			Stop(false);
		}

		// Senden der Daten
		private void SendData()
		{
			string lUrl = RequestEncode("http://www.cityapp.example/app/favoriten/", RequestBuildArguments());
			// The reply is ignored; sending favourites is fire-and-forget.
			RequestExecuteBin(lUrl);
		}
	}
}
