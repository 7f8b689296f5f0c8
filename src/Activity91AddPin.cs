using System;

using Android.App;
using Android.Util;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;


using Android.Media;

namespace garmetec
{
	[Activity (Label = "Activity91AddPin")]			
	public abstract class Activity91AddPin : Activity90AddLocation
	{

		private Compatibility.LinearLayout mAddPinView;
		private Compatibility.ImageButton mAddPinButton;
		private Compatibility.ImageView mAddPinImage;
		private Compatibility.ImageButton mAddPinLocation;
		private Compatibility.EditText mAddPinTitle;
		private Compatibility.EditText mAddPinDescription;

		private Pins_DataThread mDataThread;

		private Android.Views.InputMethods.InputMethodManager imm; 

		protected override void OnCreate (Bundle bundle) {
			base.OnCreate (bundle);

			mAddPinView = FindViewById<Compatibility.LinearLayout> (Resource.Id.mAddPinView);
			mAddPinImage = FindViewById<Compatibility.ImageView> (Resource.Id.mAddPinImage);

			mAddPinLocation = FindViewById<Compatibility.ImageButton> (Resource.Id.mAddPinLocation);
			mAddPinLocation.Click += delegate {
				SetState(ActivityState.AddLocation);

			};

			mAddPinButton = FindViewById<Compatibility.ImageButton> (Resource.Id.mAddPinButton);
			mAddPinButton.Click += delegate {
				if (FillData()) {
					StartDataThread();
				}

			};


			// hier die felder befüllen
			mAddPinTitle = FindViewById<Compatibility.EditText> (Resource.Id.mAddPinTitle);
			mAddPinDescription = FindViewById<Compatibility.EditText> (Resource.Id.mAddPinDescription);


			// Recycles any bitmap the image view already holds from the layout so its pixel memory
			// is freed before a new picture is set; the view lets go of it first.
			if ((mAddPinImage.Drawable as BitmapDrawable) != null && (mAddPinImage.Drawable as BitmapDrawable).Bitmap != null) {
				Bitmap lPlaceholder = (mAddPinImage.Drawable as BitmapDrawable).Bitmap;
				mAddPinImage.SetImageDrawable(null);
				lPlaceholder.Recycle();
			}
			imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);
		}

		protected override void OnPause() {
			base.OnPause ();

			StopDataThread ();
		}

		/// <summary>
		/// Resets the form, hides the keyboard and returns to the Maske state before PinData is
		/// disposed; the alert reflects only the result flag, while the error text goes to the
		/// console.
		/// </summary>
		public void Finished(bool result, string errorMessage) {
			mAddPinTitle.Text = "";
			mAddPinDescription.Text = "";
			// Without a focused view the title field gives the window's token.
			View view = this.CurrentFocus ?? mAddPinTitle;
			imm.HideSoftInputFromWindow ( view.WindowToken,  0);
			SetState (ActivityState.Maske);
			PinData.Dispose ();
			if (result) {
				Compatibility.ShowAlert (this, "Speichern erfolgreich", true);
			}
			else {
				Compatibility.ShowAlert (this, "Fehler beim Speichervorgang", true);
			}

			if (! String.IsNullOrEmpty (errorMessage)) {
				Console.WriteLine(errorMessage);
			}
		}

		// alle daten für ein pin befüllen, 
		// sollte es fehler geben, diese abfangen und informieren
		// sprich: alert einblendem und anzeigen, welche Eingaben fehlen
		// true falls alle daten gefüllt, andernfalls false
		private bool FillData() {

			string missingData = "Folgende Daten fehlen: ";
			bool hasError = false;
			// titel füllen
			if (!String.IsNullOrEmpty (mAddPinTitle.Text)) {
				// Line breaks are stripped from title and description before they are stored in
				// PinData.
				PinData.title = mAddPinTitle.Text.Replace ("\n", "");
			} else {
				missingData += "Titel ";
				hasError = true;
			}

			// bitmap füllen
			if ((mAddPinImage.Drawable as BitmapDrawable) != null && (mAddPinImage.Drawable as BitmapDrawable).Bitmap != null) {
				// The picture counts as present only when the image view holds a BitmapDrawable
				// with a bitmap, so only an image set through SetBitmap passes.
				PinData.myImageBig = new Compatibility.Bitmap(((BitmapDrawable)mAddPinImage.Drawable).Bitmap);
			}else {
				missingData += "Bild ";
				hasError = true;
			}

			// beschreibung füllen
			if (!String.IsNullOrEmpty (mAddPinDescription.Text)) {
				PinData.description = mAddPinDescription.Text.Replace ("\n", "");
			} else {
				missingData += "Beschreibung ";
				hasError = true;
			}

			if (hasError) {
				Compatibility.ShowAlert(this, missingData, true);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Any earlier upload thread is stopped and waited for before a new one starts with the
		/// same PinData.
		/// </summary>
		private void StartDataThread () {
			ShowProgressDialog ("Laden ...");
			if (mDataThread != null) {
				mDataThread.Stop(true);
			}

			mDataThread = new Pins_DataThread(this, PinData);
			mDataThread.Start ();
		}

		/// <summary>
		/// Called on pause so no upload keeps running while the activity is not visible; the
		/// reference is dropped even if the thread had already ended.
		/// </summary>
		private void StopDataThread () {
			if (mDataThread != null) {
				if (mDataThread.Started) {
					mDataThread.Stop(true);
				}
				mDataThread = null;
			}
		}

		/// <summary>
		/// Scales the picture to the display width and keeps the aspect ratio, e.g. 3000x2000 on a
		/// 1080 wide display becomes 1080x720, and the view height is set to match.
		/// </summary>
		public void SetBitmap (string path) {
			Bitmap bmp = LoadAndResizeBitmap (path, WindowManager.DefaultDisplay.Width);

			double width = WindowManager.DefaultDisplay.Width;
			double ratio = width / bmp.Width * bmp.Height;

			bmp = Bitmap.CreateScaledBitmap(bmp, Convert.ToInt32(width), Convert.ToInt32(ratio), true);
			mAddPinImage.LayoutParameters.Height = Convert.ToInt32(ratio);
			mAddPinImage.SetImageBitmap(bmp);
		}

		public void SetBitmap (Android.Net.Uri imgUri) {
			Bitmap bmp = DecodeUri (this, imgUri, WindowManager.DefaultDisplay.Width);

			double width = WindowManager.DefaultDisplay.Width;
			double ratio = width / bmp.Width * bmp.Height;

			bmp = Bitmap.CreateScaledBitmap(bmp, Convert.ToInt32(width), Convert.ToInt32(ratio), true);
			mAddPinImage.LayoutParameters.Height = Convert.ToInt32(ratio);
			mAddPinImage.SetImageBitmap(bmp);
		}

		/// <summary>
		/// Opens the stream twice: the first pass reads only the size, the second decodes with the
		/// sample size computed from it.
		/// </summary>
		public static Bitmap DecodeUri (Context c, Android.Net.Uri uri, int width) {
			BitmapFactory.Options options = new BitmapFactory.Options ();
			options.InJustDecodeBounds = true;
			using (System.IO.Stream lStream = c.ContentResolver.OpenInputStream(uri))
				BitmapFactory.DecodeStream (lStream, null, options);

			int height = options.OutHeight;
			int imageWidth = options.OutWidth;

			// Target height at display width, e.g. a 4000x3000 source at width 1080 gives 810.
			double ratio = (double) width / imageWidth * height;
			options.InSampleSize = CalculateInSampleSize (options, width, Convert.ToInt32(ratio));



			options.InJustDecodeBounds = false;

			using (System.IO.Stream lStream = c.ContentResolver.OpenInputStream (uri))
				return BitmapFactory.DecodeStream (lStream, null, options);
		}

		public static Bitmap LoadAndResizeBitmap(string fileName, int width) {

			// load the image dimensions without loading its content
			BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
			BitmapFactory.DecodeFile(fileName, options);
			// extract the image dimension

			int height = options.OutHeight;
			int imageWidth = options.OutWidth;



			double ratio = (double) width / imageWidth * height;
			// calculate the scale factor
			options.InSampleSize = CalculateInSampleSize(options, width, Convert.ToInt32(ratio));
			// set the scale factor and set to false the inJustDecodeBounds
			// that means you don't want the BitmapFactory decode the 
			// image bounds but the content
			options.InJustDecodeBounds = false;
			// decode the file with the new options and return the resized Bitmap
			return BitmapFactory.DecodeFile(fileName, options);         
		}

		/// <summary>
		/// Returns the largest power of two that keeps both halved sides above the requested size,
		/// e.g. 4000x3000 to 1080x810 gives 2, decoding at 2000x1500; images already small enough
		/// give 1.
		/// </summary>
		public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight) {
			// get the real image dimension
			int height = options.OutHeight;
			int width = options.OutWidth;
			// initialize the inSampleSize variable (and the scale factor) to 1
			int inSampleSize = 1;

			// compare the real dimension with the required dimension 
			// and set the scale factor ad 2 the power of the old inSampleSize
			// value if one of the th real image dimension is greater than one of the 
			// required dimension
			if (height > reqHeight || width > reqWidth) {
				int halfHeight = height / 2;
				int halfWidth = width / 2;
				while ((halfHeight / inSampleSize) > reqHeight && (halfWidth / inSampleSize) > reqWidth) {
					inSampleSize *= 2;
				}
			}
			return inSampleSize;
		}

		public override void SetState (ActivityState aState) {
			base.SetState (aState);
			// Each layer of the activity chain toggles only its own view after the base call, so
			// exactly the view matching the state stays visible.
			Compatibility.SetVisible(this.mAddPinView, aState == ActivityState.AddPin);
		}
	}
}
