/*
 * Background worker that loads a pin's comments in pages. Callers queue page sizes with AddJob.
 * Run takes one job at a time, retries the request every 50 ms until it decodes, and passes the
 * list to the details activity on the main thread. mPosition grows by the number of comments
 * received, so each request carries on from where the last one ended.
 */
using System;
using System.Collections.Generic;
using Android.Locations;
using Java.Util.Zip;

namespace garmetec
{
	class Comments_DataThread : MyWebRequestThread
	{
		private Activity61PinDetails _father;

		private PinModel mPin;
		/// <summary>
		/// Run sets this to true while the queue is empty and to false as soon as it takes a job.
		/// </summary>
		public bool IsSleeping = false;
		private int mPosition;
		private System.Collections.Concurrent.ConcurrentQueue<int> Jobs = new System.Collections.Concurrent.ConcurrentQueue<int>();

		public Comments_DataThread(Activity61PinDetails aFather, PinModel aPin) : base(aFather)
		{
			_father = aFather;
			this.mPin = aPin;
			this.mPosition = 0;
		}

		public void AddJob(int anzahl)
		{
			Jobs.Enqueue(anzahl);
		}

		public bool HasJobs()
		{
			return (Jobs.Count > 0);
		}

		private string RequestBuildArguments(int anzahl)
		{
			// For example, pin 42 with 20 comments already loaded and a page size of 10 gives
			// "42;20;10".
			return mPin.pinID.ToString() + ";" + mPosition + ";" + anzahl;
		}

		public override void Run() {
			while (!Terminated) {
					if (Jobs.Count > 0) {
						IsSleeping = false;
						Jobs.TryDequeue (out int aktuelleAnzahl);
						List<PinComments> liste = null;
						// The position is captured before the request moves it forward, so the
						// flag passed on the main thread is true only for the first page.
						var lOldPos = mPosition;
						while (liste == null) {
							liste = this.RequestComments (aktuelleAnzahl);
							// Terminated is checked after each attempt, so stopping the thread
							// abandons the job without calling back into the activity.
							if (Terminated) {
								return;
							}

							if (liste == null)
								System.Threading.Thread.Sleep (50);
						}
	
						Compatibility.RunOnMainThread (_father, delegate {
							_father.AddComments (liste, lOldPos == 0);
						});
					} else {
						System.Threading.Thread.Sleep (50);
						IsSleeping = true;
					}
			}
		}

		private List<PinComments> DecodePreview(MyWebRequestData lData) {
			if (!lData.Decode ()) {
				return null;
			}

			List<PinComments> liste = new List<PinComments>();
			// Reading starts at offset 6 with a count byte and a per-entry length byte, followed
			// by that many entries; if any entry fails, the whole page is dropped.
			lData.Index = 6;
			var AnzahlImBlock = lData.NextByte ();
			var pinCommentsLaenge = lData.NextByte ();
			for (int i = 0; i < AnzahlImBlock; i++) {
				PinComments pinComment = new PinComments ();
				if (!pinComment.Decode (lData, pinCommentsLaenge)) {
					return null;
				}
				liste.Add (pinComment);
			}

			return liste;
		}

		private List<PinComments> RequestComments(int anzahl)
		{
			if (!this.IsNetworkAvailable())
				return null;

			var lArguments = this.RequestBuildArguments (anzahl);
			string lUrl = this.RequestEncode("http://www.pin-service.example/app/pindetails/", lArguments);
			MyWebRequestData lData = this.RequestExecuteBin(lUrl);

			if (lData == null)
				return null;

			var liste = this.DecodePreview (lData);

			if (liste != null) { 
				// antwort kam sofort und kann weiterverarbeitet werden
				// in jedem Fall soll die Thread-Schleife weiter durchlaufen
				mPosition += liste.Count;
			}
			return liste;
		}

	}
}
