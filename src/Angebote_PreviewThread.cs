/*
 * Pages offer previews from the server on a worker thread and delivers them to the list activity.
 * Callers queue offer counts with AddJob. Run checks the queue every 50 ms and requests that many
 * offers starting at mPosition. A failed request is retried every 50 ms until a list arrives or
 * the thread is terminated. The list is then posted to AddAngebote on the UI thread, flagged as
 * the first batch when it started at offset 0. mPosition advances by the number received, so
 * consecutive jobs continue where the previous one ended.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;

namespace garmetec
{
	internal class Angebote_PreviewThread : MyWebRequestThread
	{
		private const string TAG = "DECODE_ANGEBOTE";
		private Activity60Liste _father;
		private double mLat;
		private double mLng;
		private double mMaxDist;
		private int mImgWidth;
		private int mImgHeight;
		private String mQueryParams;
		private int mPosition;
		private System.Collections.Concurrent.ConcurrentQueue<int> Jobs = new System.Collections.Concurrent.ConcurrentQueue<int>();
		/// <summary>
		/// The first job loads 8 previews and each later job loads 4.
		/// </summary>
		public const int JOB_FIRST = 2 * Angebote_Preview.ANGEBOTE_PRO_SEITE;
		public const int JOB_NEXT = Angebote_Preview.ANGEBOTE_PRO_SEITE;

		public void AddJob(int anzahl)
		{
			Jobs.Enqueue(anzahl);
		}

		public bool HasJobs()
		{
			return (Jobs.Count > 0);
		}

		public Angebote_PreviewThread(Activity60Liste aFather,
		                              double lat, double lng, double MaxDist, int ImgWidth, int ImgHeight, String QueryParams)
			: base(aFather)
		{
			_father = aFather;
			mLat = lat;
			mLng = lng;
			// The maximum distance arrives in metres and is sent in km with two decimals, so 2500
			// becomes "2.50".
			mMaxDist = MaxDist / 1000.0;
			mImgWidth = ImgWidth;
			mImgHeight = ImgHeight;
			mQueryParams = QueryParams;
			mPosition = 0;
		}

		private String RequestBuildArguments(int aAnzahl)
		{
			return String.Format(System.Globalization.CultureInfo.InvariantCulture, "V4;{0};{1};{2};{3:0.00000000};{4:0.00000000};{5:0.00};{6};{7};{8};{9}", 
			                     6, mPosition, aAnzahl, 
			                     mLat, mLng, 
			                     mMaxDist, mImgWidth, mImgHeight, mQueryParams, _father.AppID);
		}

		private Angebote_PreviewList DecodePreview(MyWebRequestData lData)
		{
			if (!lData.Decode()) {
				return null;
			}
			Angebote_PreviewList lPreviewList = new Angebote_PreviewList();
			// Skips the salt and length header, then reads the count and version bytes.
			lData.Index = 6;
			int lCount = lData.NextByte();
			int lVersion = lData.NextByte();
			DateTime lLastUpdate = DateTime.Now;
			// Only version 3 carries a last-update timestamp; every other version records the
			// current time.
			if (lVersion ==  3) {
				string s = "";
				if (!lData.GetString(out s))
				{
					return null;
				}
				if (!DateTime.TryParse(s, out lLastUpdate)) {
				   lLastUpdate = DateTime.Now;
				} 
			}
			// Written once the header is decoded, even if decoding a later preview fails.
			MyPreferences.PutString(MyConst.LABEL_LAST_ANGEBOT_UPDATE, 
			                         lLastUpdate.ToString());
			for (int i = 0; i < lCount; i++) {
				Angebote_Preview lPreview = new Angebote_Preview();
				if (!lPreview.Decode(lData, lVersion)) {
					return null;
				}
				lPreviewList.Add(lPreview);
			}
			Compatibility.Bitmap lBitmap;
			// All previews share one strip lCount tiles wide; 4 offers at width 200 need 800 px,
			// and tile i starts at x = i·200.
			if (!lData.GetBitmap(out lBitmap, mImgWidth * lCount, mImgHeight)) {
				return null;
			}
			// A null strip comes from a zero-size image with a non-positive expected area, for
			// example lCount 0; the previews are returned without images.
			if (lBitmap == null) {
				return lPreviewList;
			}
			for (int i = 0; i < lCount; i++) {
				lPreviewList[i].Preview = Compatibility.Bitmap.CreateBitmap(lBitmap, i * mImgWidth, 0, mImgWidth, mImgHeight);
			}
			return lPreviewList;
		}

		public Angebote_PreviewList RequestAngebote(int aAnzahl)
		{
			string urlString = RequestEncode(@"http://www.offers-app.example/app/angebote/", RequestBuildArguments(aAnzahl));
			MyWebRequestData lData = RequestExecuteBin(urlString);
			if (lData == null) {
				return null;
			}
			Angebote_PreviewList lResult = DecodePreview(lData);
			if (lResult != null) {
				// mPosition advances only on success, so a retry requests the same offset again.
				mPosition += lResult.Count;
			}
			return lResult;
		}

		public override void Run()
		{
			while (!Terminated) {
				if (Jobs.Count > 0) {
					// Only Run dequeues, so the dequeue after a positive count always yields a
					// job.
					Jobs.TryDequeue(out int lAnzahl);
					Angebote_PreviewList liste = null;
					// Captured before the request changes mPosition, so the first-batch flag below
					// reflects where this job started.
					int lOldPos = mPosition;
					// Keeps retrying without limit; only termination ends the loop for a job that
					// keeps failing.
					while (liste == null) {
						liste = RequestAngebote(lAnzahl);
						if (Terminated)		// schneller abbruch moeglich...
						{
							return;
						}
						if (liste == null) {
							System.Threading.Thread.Sleep(50);
						}
					}
					Compatibility.RunOnMainThread(_father, 
					                              delegate { _father.AddAngebote(liste, lOldPos == 0); });
				} else {
					System.Threading.Thread.Sleep(50);
				}
			}
		}
	}
}
