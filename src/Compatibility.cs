using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace garmetec
{
	/// <summary>
	/// The app's own view types for the layouts (garmetec.Compatibility.X) and the helpers every
	/// screen uses: showing and hiding views, alerts, logging and the main thread.
	/// </summary>
	public static class Compatibility
	{
		public class Activity : Android.App.Activity
		{
		}

		/// <summary>
		/// A plain container, so a whole mask of the layout can be shown or hidden as one view.
		/// </summary>
		public class View : Android.Widget.LinearLayout
		{
			public View(Context aContext) : base(aContext) { }
		}

		public class LinearLayout : Android.Widget.LinearLayout
		{
			public LinearLayout(Context aContext) : base(aContext) { }
		}

		public class ScrollView : Android.Widget.ScrollView
		{
			public ScrollView(Context aContext) : base(aContext) { }
		}

		public class ListView : Android.Widget.ListView
		{
			public ListView(Context aContext) : base(aContext) { }
		}

		public class ImageView : Android.Widget.ImageView
		{
			public ImageView(Context aContext) : base(aContext) { }

			public void SetImageBitmap(Bitmap aBitmap)
			{
				SetImageBitmap(aBitmap == null ? null : aBitmap.Graphic);
			}
		}

		public class ImageButton : Android.Widget.ImageButton
		{
			public ImageButton(Context aContext) : base(aContext) { }
		}

		public class ToggleButton : Android.Widget.ToggleButton
		{
			public ToggleButton(Context aContext) : base(aContext) { }
		}

		public class EditText : Android.Widget.EditText
		{
			public EditText(Context aContext) : base(aContext) { }
		}

		public class SeekBar : Android.Widget.SeekBar
		{
			public SeekBar(Context aContext) : base(aContext) { }
		}

		public class MyTextView : Android.Widget.TextView
		{
			public MyTextView(Context aContext) : base(aContext) { }
		}

		public class WebView : Android.Webkit.WebView
		{
			public WebView(Context aContext) : base(aContext) { }

			/// <summary>
			/// aTemplate is a string.Format pattern with the HTML text as {0}.
			/// </summary>
			public void SetHtmlData(string aData, string aTemplate)
			{
				LoadDataWithBaseURL(null, string.Format(aTemplate, aData), "text/html", "utf-8", null);
			}
		}

		/// <summary>
		/// Wraps an Android bitmap; a failed download leaves Graphic null with a size of 0.
		/// </summary>
		public class Bitmap : IDisposable
		{
			private Android.Graphics.Bitmap mGraphic;

			public Bitmap(Android.Graphics.Bitmap aGraphic)
			{
				mGraphic = aGraphic;
			}

			public Bitmap(byte[] aData, int aOffset, int aLength)
			{
				mGraphic = BitmapFactory.DecodeByteArray(aData, aOffset, aLength);
				if (mGraphic == null)
				{
					throw new ArgumentException("keine Bilddaten");
				}
			}

			public Android.Graphics.Bitmap Graphic
			{
				get { return mGraphic; }
			}

			public int Width
			{
				get { return (mGraphic == null) ? 0 : mGraphic.Width; }
			}

			public int Height
			{
				get { return (mGraphic == null) ? 0 : mGraphic.Height; }
			}

			public void Dispose()
			{
				if (mGraphic != null)
				{
					mGraphic.Dispose();
				}
			}

			public static Bitmap CreateBitmap(Bitmap aSource, int aX, int aY, int aWidth, int aHeight)
			{
				return new Bitmap(Android.Graphics.Bitmap.CreateBitmap(aSource.Graphic, aX, aY, aWidth, aHeight));
			}

			/// <summary>
			/// A URL without http:// is a path on the app server. The picture is scaled to aSize,
			/// its height when aSizeIsHeight, else its width, keeping the aspect ratio; null on any
			/// failure.
			/// </summary>
			public static Bitmap DownloadBitmap(string aUrl, int aSize, bool aSizeIsHeight)
			{
				try
				{
					if (!aUrl.StartsWith("http://") && !aUrl.StartsWith("https://"))
					{
						aUrl = "http://www.app-server.example" + aUrl;
					}
					Android.Graphics.Bitmap lBitmap;
					using (Stream lStream = new Java.Net.URL(aUrl).OpenStream())
					{
						lBitmap = BitmapFactory.DecodeStream(lStream);
					}
					if (lBitmap == null)
					{
						return null;
					}
					int lWidth = aSizeIsHeight ? Math.Max(1, lBitmap.Width * aSize / lBitmap.Height) : aSize;
					int lHeight = aSizeIsHeight ? aSize : Math.Max(1, lBitmap.Height * aSize / lBitmap.Width);
					return new Bitmap(Android.Graphics.Bitmap.CreateScaledBitmap(lBitmap, lWidth, lHeight, true));
				}
				catch (Exception e)
				{
					Log("DownloadBitmap", aUrl + ": " + e.Message);
					return null;
				}
			}
		}

		public static void Log(string aTag, string aText)
		{
			Android.Util.Log.Debug(aTag, aText);
		}

		public static void Show(Android.Views.View aView)
		{
			aView.Visibility = ViewStates.Visible;
		}

		public static void Hide(Android.Views.View aView)
		{
			aView.Visibility = ViewStates.Gone;
		}

		public static void SetVisible(Android.Views.View aView, bool aVisible)
		{
			if (aVisible)
			{
				Show(aView);
			}
			else
			{
				Hide(aView);
			}
		}

		/// <summary>
		/// A modal alert can only be closed with its OK button; the others also with back.
		/// </summary>
		public static void ShowAlert(Context aContext, string aText, bool aModal)
		{
			new AlertDialog.Builder(aContext)
				.SetMessage(aText)
				.SetCancelable(!aModal)
				.SetPositiveButton("OK", (sender, args) => { })
				.Show();
		}

		public static void RunOnMainThread(Android.App.Activity aActivity, Action aAction)
		{
			aActivity.RunOnUiThread(aAction);
		}
	}
}
