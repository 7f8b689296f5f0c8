/*
 * A background thread asks Google Maps for directions in dragdir output and cuts the encoded
 * polyline out of the response. It decodes that into a MapRoute and passes it to
 * Activity00Google.ShowRoute on the main thread. The constructor's second coordinate pair is the
 * destination, and it can be rounded by MakeUnsharp before the request.
 */
using System;
using System.IO;

using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Text.Style;
using Android.Text;
using Android.Graphics;
using Android.Content;
using Android.Content.Res;
using Android.OS;

namespace garmetec
{
	internal class MapThread : MyThread
	{
		Activity00Google mFather;
		double mLat1;
		double mLat2;
		double mLng1;
		double mLng2;
		int mUnsharp;

		public MapThread(Activity00Google aFather, double lat2, double lng2, double lat1, double lng1, int aUnsharp)
		{
			mFather = aFather;
			mLat1 = lat1;
			mLng1 = lng1;
			mLat2 = lat2;
			mLng2 = lng2;
			mUnsharp = aUnsharp;
		}


		private string MyFloat(double a)
		{
			// ToString follows the current culture; swapping a decimal comma keeps the URL
			// parseable, e.g. "51,34" becomes "51.34".
			return a.ToString().Replace(",", ".");
		}

		private string GetUrl()
		{
			// Only the destination is rounded; the start pair goes into saddr unchanged.
			double lD1Lat = MakeUnsharp(mLat1, mUnsharp);
			double lD1Lng = MakeUnsharp(mLng1, mUnsharp);

			string lUrl = "https://maps.google.com/maps?f=d&hl=en&saddr={0},{1}&daddr={2},{3}&ie=UTF8&0&om=0&output=dragdir";
			return string.Format(lUrl, MyFloat(mLat2), MyFloat(mLng2), MyFloat(lD1Lat), MyFloat(lD1Lng));
		}

		private Stream GetConnection(string url)
		{
			Stream lStream = null;

			try
			{
				System.Uri lUri = new System.Uri(url);
				Console.WriteLine(url);
				var lRequest = System.Net.WebRequest.Create(lUri);
				lRequest.Method = "GET";
				var lResponse = lRequest.GetResponse();
				lStream = lResponse.GetResponseStream();
			}
			catch (Java.Net.MalformedURLException e)
			{
				e.PrintStackTrace();
				Console.WriteLine("Maps:" + e.Message);
			}
			catch (System.IO.IOException e)
			{
				Compatibility.Log("GOOGLE", e.Message);
				Console.WriteLine("Maps:" + e.Message);
			}
			catch (Exception e)
			{
				Console.WriteLine("Maps:" + e.Message);
			}

			// Every exception is only logged, and null comes back.
			return lStream;
		}

		public override void Run()
		{
			Stream lStream = GetConnection(GetUrl());
			// On connection failure the thread returns without calling ShowRoute or Stop(false).
			if (lStream == null)
				return;

			MapRoute lRoad;
			using (lStream)
				lRoad = RoadFromDragDir(lStream);

			// lRoad is null when parsing failed, and ShowRoute receives it anyway.
			Compatibility.RunOnMainThread(mFather, () =>
			{
				mFather.ShowRoute(lRoad, mUnsharp);
			});

			Stop(false);
		}

		MapRoute RoadFromDragDir(Stream aInput)
		{
			StreamReader reader = new StreamReader(aInput);
			string total = "";
			String line;
			while ((line = reader.ReadLine()) != null)
			{
				total += line;
			}

			try
			{
				// Keeps the text after the first points:" up to the next comma; if the marker is
				// missing, indexing [1] throws and null is returned.
				total = total.Split(new String[] { "points:\"" }, StringSplitOptions.None)[1];
				total = total.Split(new Char[] { ',' })[0];
				total = total.Replace("\\\\", "\\");
				total = total.Replace("\"", "");
				total = total.Replace(" ", "");
				return new MapRoute(total);
			}
			catch (Exception ex)
			{
				Compatibility.Log("EX.MapThread.Maproute", ex.Message);
				return null;
			}
		}

		public double MakeUnsharp(double aValue, int aUnsharp)
		{
			if (aUnsharp == 1)
				return aValue;

			// aUnsharp 3 rounds to 3 decimals, e.g. 51.339512 becomes 51.34.
			return Math.Round(aValue, 6 - aUnsharp);

		}
	}
}
