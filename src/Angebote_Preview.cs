/*
 * Represents one offer in the list: prices, titles, coordinates, a preview image and optional
 * detail data. Decode reads these from the binary stream. It also asks the server whether a fuel
 * station is open, but only when the title matches a configured fuel type, and replaces the price
 * with "closed" if it is not. The distance label uses the great-circle distance between the offer
 * and the viewer position set through SetMyLocation. Dispose releases the preview bitmap and any
 * detail data.
 */
using System;
using System.Text;
using System.Net;

namespace garmetec
{
	public class Angebote_Preview : IDisposable
	{
		/// <summary>
		/// Page size: the preview thread loads two pages first and one page per job afterwards.
		/// </summary>
		public const int ANGEBOTE_PRO_SEITE = 4;
		private Compatibility.Bitmap mPreview = null;
		private Int64 mAngebotId = -1;
		private Int64 mAdressId = 0;
		private double mLng;
		private double mLat;
		private double mMyLat = 0;
		private double mMyLng = 0;
		private String mPreisText;
		private String mAlterPreisText;
		private String mRabattText;
		private String mTitle;
		private String mSubTitle;
		private DateTime mVon;
		private String mPrivat;
		private int mUnschaerfe;
		private String mImageUrl;
		private Angebote_Data mData = null;

		public Angebote_Preview()
		{
			mAngebotId = -1;
		}

		/// <summary>
		/// Spherical law of cosines with radius 6378137 m. Math.Min caps the cosine at 1, so
		/// rounding on identical points gives acos(1) = 0 instead of NaN.
		/// </summary>
		public double EntfernungMeter()
		{
			return 6378137 * Math.Acos(Math.Min(1.0, Math.Sin(mLat * Math.PI / 180.0) * Math.Sin(mMyLat * Math.PI / 180.0)
				+ Math.Cos(mLat * Math.PI / 180.0) * Math.Cos(mMyLat * Math.PI / 180.0) * Math.Cos((mMyLng - mLng) * Math.PI / 180.0)));
		}

		/// <summary>
		/// An address id of 0 marks an online-only offer, which Entfernung labels "Onlineshop".
		/// </summary>
		public bool IsOnline()
		{
			return (this.mAdressId == 0);
		}

		/// <summary>
		/// A web request is made only when Title equals one of the configured fuel names. It is a
		/// blocking download on the calling thread, run from Decode for each such offer. The body
		/// must be text that Convert.ToBoolean accepts, such as "True". Any exception is logged and
		/// counted as open.
		/// </summary>
		public bool IsOpen()
		{
			int lSpritpreis = -1;
			foreach (String name in Activity35Settings.Benzinarten) {
				if (Title == name) {
					lSpritpreis = 1;
				}
			}
			if (lSpritpreis > 0) {
				try {

					string url = RequestEncode(@"http://www.offers-app.example/app/IsPetrolStationOpen/", this.mAdressId.ToString());
					using var webClient = new WebClient();
            		string isOpen = webClient.DownloadString(url);
            		return Convert.ToBoolean(isOpen);
				} catch (Exception ex) {
					Compatibility.Log("IsPetrolStationOpen", ex.Message);
					return true;
				}
			} else {
				return true;
			}
		}
		
		/// <summary>
		/// The arguments are scrambled by MyMD5 into a hex string, which is appended to the base
		/// URL.
		/// </summary>
		private string RequestEncode(string aUrl, String aArgs)
		{
			MyMD5 md = new MyMD5("SHARED_SECRET_PLACEHOLDER");
			return aUrl + md.StrEncodeHexStr(aArgs);
		}
		
		/// <summary>
		/// Distances under 500 m fall into the 50, 100, 250 or 500 m buckets. Larger ones round up
		/// to a single digit times a power of ten in km. For example 3.4 km gives "4 km", while 27
		/// km fails the first pass, becomes e = 10 and d = 2.7, and gives "30 km".
		/// </summary>
		public string Entfernung()
		{
			if (IsOnline()) {
				return "Onlineshop";
			}
			double d = EntfernungMeter();
			double e = 1;
			if (d < 50) {
				return "50 m entfernt";
			}
			if (d < 100) {
				return "100 m entfernt";
			}
			if (d < 250) {
				return "250 m entfernt";
			}
			if (d < 500) {
				return "500 m entfernt";
			}
			d = d / 1000.0;
			e = 1;
			while (true) {
				for (int i = 1; i <= 9; i++) {
					if (d < i) {
						return String.Format("{0:#,##0} km entfernt", i * e);
					}
				}
				e *= 10;
				d /= 10;
			}
		}

		public void SetMyLocation(double aLat, double aLng)
		{
			mMyLat = aLat;
			mMyLng = aLng;
		}

		/// <summary>
		/// Fields are read in a fixed wire order; one failed read aborts with the fields read so
		/// far already set.
		/// </summary>
		public bool Decode(MyWebRequestData lData, int lVersion)
		{
			if (!lData.GetLong(5, out mAngebotId)) {
				return false;
			}
			if (!lData.GetLong(5, out mAdressId)) {
				return false;
			}
			if (!lData.GetString(out mPreisText)) {
				return false;
			}
			if (!lData.GetString(out mAlterPreisText)) {
				return false;
			}
			if (!lData.GetString(out mRabattText)) {
				return false;
			}
			{
				Int64 lLat;
				if (!lData.GetLong(5, out lLat))
				{
					return false;
				}
				// Coordinates travel as 5-byte integers scaled by 10^9, so 48123456789 becomes
				// 48.123456789 degrees.
				mLat = lLat / 1000000000.0;
				Int64 lLng;
				if (!lData.GetLong(5, out lLng)) {
					return false;
				}
				mLng = lLng / 1000000000.0;
			}
			if (!lData.GetString(out mTitle)) {
				return false;
			}
			if (!lData.GetString(out mSubTitle)) {
				return false;
			}
			if (!lData.GetString(out mImageUrl)) {
				return false;
			}
			String lString = "";
			if (!lData.GetString(out lString)) {
				return false;
			}
			// An unparseable date leaves Von at DateTime.MinValue.
			DateTime.TryParse(lString, out mVon);
			if (!lData.GetString(out mPrivat)) {
				return false;
			}
			Int64 lUnschaerfe = 1;
			if (!lData.GetLong(4, out lUnschaerfe)) {
				return false;
			}
			mUnschaerfe = (int)lUnschaerfe;
			// The blur value from the stream is kept only for private ("P") offers; all others get
			// 1.
			if (Privat != "P")
			{
				mUnschaerfe = 1;
			}
			// Runs the possible network check from IsOpen during decoding, once per offer.
			if(!IsOpen())
			{
			   mPreisText = "closed";	
			}
			return true;
		}

		/// <summary>
		/// The setter does not dispose the bitmap it replaces.
		/// </summary>
		public Compatibility.Bitmap Preview {
			get { return mPreview; }
			set { mPreview = value; }
		}

		public Int64 AngebotId {
			get { return mAngebotId; }
		}

		public Int64 AdressId {
			get { return mAdressId; }
		}

		public double Lng {
			get { return mLng; }
		}

		public double Lat {
			get { return mLat; }
		}

		public double MyLng {
			get { return mMyLng; }
		}

		public double MyLat {
			get { return mMyLat; }
		}

		public String PreisText {
			get { return mPreisText; }
		}

		public String AlterPreisText {
			get { return mAlterPreisText; }
		}

		public String RabattText {
			get { return mRabattText; }
		}

		public String Title {
			get { return mTitle; }
		}

		public String SubTitle
		{
			get { return mSubTitle; }
		}

		public String ImageUrl {
			get { return mImageUrl; }
		}

		public DateTime Von {
			get { return mVon; }
		}

		public String Privat {
			get { return mPrivat; }
		}
		
		public int Unschaerfe {
			get { return mUnschaerfe; }
		}

		public Angebote_Data Data {
			get { return mData; }
			set { mData = value; }
		}

		public void Dispose()
		{
			if (mData != null) {
				mData.Dispose();
			}
			if (mPreview != null) {
				mPreview.Dispose();
			}
		}
	}
}
