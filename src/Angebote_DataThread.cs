/*
 * Fetches the detail record for one preview on a worker thread and hands it to the details
 * activity. Run makes a single request and stores the result in the preview, which may be null. It
 * then posts ShowAngebotDetails to the UI thread and stops the thread.
 */
using System;

namespace garmetec
{
	internal class Angebote_DataThread : MyWebRequestThread
	{
		private Activity50Details _father;
		private Angebote_Preview mPreview;
		private int mImgWidth;
		private int mImgHeight;
		private int mLogoHeight;

		public Angebote_DataThread(Activity50Details aFather, Angebote_Preview aPreview, int aImgWidth, int aImgHeight, int aLogoHeight)
			: base(aFather)
		{
			_father = aFather;
			mPreview = aPreview;
			mImgWidth = aImgWidth;
			mImgHeight = aImgHeight;
			mLogoHeight = aLogoHeight;
		}

		private String RequestBuildArguments()
		{
			// Invariant culture keeps '.' as the decimal separator, and coordinates use 8
			// decimals, so a latitude of 48.1 becomes "48.10000000".
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, "V3;{0};{1};{2};{3};{4};{5};{6};{7:0.00000000};{8:0.00000000}", 
			                     6,
			                     mPreview.AngebotId,
			                     mPreview.AdressId,
			                     mImgWidth,
			                     mImgHeight,
			                     mLogoHeight,
			                     _father.AppID,
			                     _father.Lat,
			                     _father.Lng);
		}

		public override void Run()
		{
			if (!Terminated) {
				// Null when the network is unavailable or any step fails; ShowAngebotDetails is
				// still posted in that case.
				mPreview.Data = RequestDetailData();
				Compatibility.RunOnMainThread(_father, 
					delegate {
						_father.ShowAngebotDetails(mPreview);
					}
					);
			}
			Stop(false);
		}

		private Angebote_Data RequestDetailData()
		{
			if (!IsNetworkAvailable()) {
				return null;
			}
			string urlString = RequestEncode(@"http://www.offers-app.example/app/details/", RequestBuildArguments());
			Console.WriteLine(urlString);
			MyWebRequestData lData = RequestExecuteBin(urlString);
			if (lData == null) {
				return null;
			}
			if (!lData.Decode()) {
				return null;
			}
			// Skips the 4 salt bytes and the 2-byte length header that Decode has just checked.
			lData.Index = 6;
			Angebote_Data lDetailData = new Angebote_Data();

			if (!lDetailData.Decode(lData, mImgWidth, mImgHeight)) {
				return null;
			}
			return lDetailData;
		}
	}
}
