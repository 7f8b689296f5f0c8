using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.OS;

namespace garmetec
{
	/// <summary>
	/// The data every screen shares: the chosen offer and pin, favourites, categories, the last
	/// searched position, the AppID and the lock that lets one web request run at a time.
	/// </summary>
	[Activity(Label = "Activity25Data")]
	public abstract class Activity25Data : Activity00Google
	{
		private readonly object mWebRequestLock = new object();

		public Angebote_Preview Preview;
		public PinModel PinData;
		public Favoriten Favs;
		public List<Kategorie> Kategorien;
		public double Lat;
		public double Lng;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			Favs = new Favoriten(this);
			Kategorien = new List<Kategorie>();
			PinData = new PinModel();
			Lat = MyPreferences.GetFloat("GPSLatitude", 52.374444f);
			Lng = MyPreferences.GetFloat("GPSLongitude", 9.738611f);
		}

		public string AppID
		{
			get { return MyPreferences.GetString(MyConst.LABEL_APP_ID, ""); }
			set { MyPreferences.PutString(MyConst.LABEL_APP_ID, value); }
		}

		public bool GetWebRequestLock()
		{
			return Monitor.TryEnter(mWebRequestLock, 100);
		}

		public void FreeWebRequestLock()
		{
			Monitor.Exit(mWebRequestLock);
		}
	}
}
