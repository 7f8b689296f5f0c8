/*
 * Base classes for background work that talks to the server. MyThread wraps a system thread with
 * volatile started and terminated flags; Run must poll Terminated to stop cooperatively.
 * MyWebRequestThread adds a network check, a blocking HTTP GET that buffers the whole body, and a
 * retry loop that waits for connectivity and the parent activity's request lock. It also builds
 * request URLs by appending an MD5-based hex encoding of the arguments.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using Java.Util.Zip;

namespace garmetec
{
	abstract class MyThread
	{
		private volatile bool mTerminated;
		private volatile bool mRunning;
		private System.Threading.Thread mThread;

		protected MyThread()
		{
		}

		public bool Terminated
		{
			get
			{
				return mTerminated;
			}
		}

		public bool Started
		{
			get
			{
				return mRunning;
			}
		}

		public abstract void Run();

		/// <summary>
		/// mRunning is set before the new thread starts, so Stop right after Start still signals
		/// termination.
		/// </summary>
		public void Start()
		{
			mTerminated = false;
			mRunning = true;
			mThread = new System.Threading.Thread(Execute);
			mThread.Start();
		}

		public void Stop(bool wait)
		{
			// Calling Stop before Start, or after Run has returned, does nothing.
			if (!mRunning)
				return;

			// Stop only sets the flag; Run has to notice it, and with wait set to true the caller
			// blocks until Run returns.
			mTerminated = true;

			if (wait)
				mThread.Join();
		}

		public void Wait()
		{
			mThread.Join();
		}

		public void Execute()
		{
			mRunning = true;
			Run();
			// Cleared after Run so Started reports false and a later Stop returns early.
			mRunning = false;
		}

	}

	abstract class MyWebRequestThread : MyThread
	{
		private const string TAG = "WebRequestThread";
		private Activity25Data mFatherActivity;
		private List<MyAsyncWebRequest> mPendingRequests = new List<MyAsyncWebRequest>();


		public MyWebRequestThread(Activity25Data aFather)
		{
			this.mFatherActivity = aFather;
		}

		protected bool IsNetworkAvailable()
		{
			Android.Net.ConnectivityManager cm = (Android.Net.ConnectivityManager)mFatherActivity.GetSystemService(Android.Content.Context.ConnectivityService);
			Android.Net.NetworkInfo wifi = cm.GetNetworkInfo(Android.Net.ConnectivityType.Wifi);
			Android.Net.NetworkInfo mobile = cm.GetNetworkInfo(Android.Net.ConnectivityType.Mobile);

			// Being available on either Wi-Fi or mobile is enough to try a request.
			return (wifi != null && wifi.IsAvailable) || (mobile != null && mobile.IsAvailable);
		}

		protected MyWebRequestData RequestExecute(string aUrl)
		{
			byte[] lBuffer = new byte[8192];

			Compatibility.Log(TAG, "RequestExecute " + aUrl);
			try
			{
				HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(aUrl);
				// A timeout throws, falls into the catch below and returns null, which the retry
				// loop treats as a failed attempt.
				request.Timeout = 20000;
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				using (Stream responseStream = response.GetResponseStream())
				{
					// instead of responseStream.CopyTo(ms); for Compact Framework
					using (MemoryStream ms = new MemoryStream())
					{
						int count;
						do
						{
							// The loop stops after Read returns 0 at the end of the stream; that
							// last pass writes nothing.
							count = responseStream.Read(lBuffer, 0, lBuffer.Length);
							ms.Write(lBuffer, 0, count);
						} while (count != 0);

						return new MyWebRequestData(ms, aUrl);
					}
				}
			}
			catch (Exception e)
			{
				Compatibility.Log(TAG, "WebRequest Exception " + e.Message);
				Compatibility.Log(TAG, aUrl);
				return null;
			}
		}



		private MyAsyncWebRequest GetFinished()
		{
			foreach (MyAsyncWebRequest r in mPendingRequests)
			{
				if (r.IsFinished)
					return r;
			}
			return null;
		}

		private DateTime GetLastUpdate()
		{
			// Starting value for the maximum; if no pending request is later, this value is
			// returned.
			DateTime result = new DateTime(2000, 1, 1);

			foreach (MyAsyncWebRequest r in mPendingRequests)
			{
				if (r.LastUpdate > result)
					result = r.LastUpdate;
			}
			return result;
		}

		private void StopAll()
		{
			foreach (MyAsyncWebRequest r in mPendingRequests)
				r.Stopped = true;
		}



		protected MyWebRequestData RequestExecuteBin(string aUrl)
		{
			Compatibility.Log(TAG, "Trying " + aUrl);

			while (!this.Terminated)
			{
				while (!IsNetworkAvailable() && !this.Terminated)
					System.Threading.Thread.Sleep(50);

				// The lock is taken on each attempt and released in finally even if RequestExecute
				// throws. A refused lock or a null result waits 50 ms and tries again until the
				// thread is terminated.
				if (!this.Terminated && mFatherActivity.GetWebRequestLock())
				{
					try
					{
						MyWebRequestData data = RequestExecute(aUrl);
						if (data != null)
							return data;
					}
					finally
					{
						mFatherActivity.FreeWebRequestLock();
					}
				}
				System.Threading.Thread.Sleep(50);
			}
			
			Compatibility.Log(TAG, "Terminated " + aUrl);
			return null;
		}

		protected string RequestEncode(string aUrl, string aArgs)
		{
			MyMD5 md5 = new MyMD5("REQUEST_KEY_PLACEHOLDER");
			// Only the arguments are encoded; the URL passed in is used as a fixed prefix.
			return aUrl + md5.StrEncodeHexStr(aArgs);
		}

		protected Compatibility.Activity FatherActivity
		{
			get
			{
				return mFatherActivity;
			}
		}
	}
}
