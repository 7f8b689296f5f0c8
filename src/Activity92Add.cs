/*
 * Lets the user start a new pin from a gallery picture or a camera photo. The add button resets
 * PinData and opens a two-item dialog: item 0 launches a content chooser, and item 1 launches the
 * camera with an output file in a public Pictures subfolder. OnActivityResult uses the request
 * code to load the image through the matching SetBitmap overload, then moves to the AddPin state.
 * The add panel is visible only in the Maske state while the ADD tab is active.
 */
using System;
using Android.App;
using Android.Util;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Provider;

using garmetec;
using Java.IO;
using Android.Graphics.Drawables;

using System.IO;

namespace garmetec
{
	[Activity (Label = "Activity91Add")]			
	public abstract class Activity92Add : Activity91AddPin
	{

		private Compatibility.LinearLayout mAddView;
		private Compatibility.ImageButton mAddPinButton;

		private readonly string[] GalleryOrCamera = { "Galerie", "Kamera" };

		/// <summary>
		/// Static holder shared by all instances; _file keeps the camera's target file between
		/// starting the capture and OnActivityResult.
		/// </summary>
		public static class App {
			public static Java.IO.File _file;
			public static Java.IO.File _dir;
		}

		protected override void OnCreate (Bundle bundle) {
			base.OnCreate (bundle);
			mAddView = FindViewById<Compatibility.LinearLayout> (Resource.Id.mAddView);

			mAddPinButton = FindViewById<Compatibility.ImageButton> (Resource.Id.mAddButton);
			mAddPinButton.Click += delegate {
				BtnAddPinClick();
			};

			CreateDirectoryForPictures ();
		}

		public void BtnAddPinClick(){
			// A new pin of its own, so a pin viewed on the wall is not overwritten and uploaded again.
			PinData = new PinModel();
			Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder (this);
			alert.SetTitle ("Bild wählen");
			// The clicked index follows the order of GalleryOrCamera, so 0 is the gallery and 1
			// the camera; listItemClicked reuses these indices as request codes.
			alert.SetItems (GalleryOrCamera, listItemClicked);
			alert.Show ();
		}

		// Dieses Bild-Verzeichnis ist zur Verbesserung des Endergebnisses sehr hilfreich.
		// Die Bilder sind auf diesem Gerät sichtbar, erleichtert die Entwicklung
		private void CreateDirectoryForPictures () {
			App._dir = new Java.IO.File (
				Android.OS.Environment.GetExternalStoragePublicDirectory (
					Android.OS.Environment.DirectoryPictures), "DieHannoverApp");


			if (!App._dir.Exists ()) {
				App._dir.Mkdirs ();
			}
		}

		private void listItemClicked(object sender, DialogClickEventArgs args){
			switch (args.Which){
			case 0:
				var imageIntent = new Intent ();
				imageIntent.SetType ("image/*");
				imageIntent.SetAction (Intent.ActionGetContent);
				StartActivityForResult (Intent.CreateChooser (imageIntent, "Bild wählen"), 0);
				break;
			case 1:
				// A new Guid for each capture gives every photo its own file name in the pictures
				// folder.
				App._file = new Java.IO.File (App._dir, string.Format ("myPhoto_{0}.jpg", Guid.NewGuid ()));

				Intent intent = new Intent (MediaStore.ActionImageCapture);
				intent.PutExtra (MediaStore.ExtraOutput, Android.Net.Uri.FromFile (App._file));
				StartActivityForResult (intent, 1);

				break;
			}
		}


		protected override void OnActivityResult (int requestCode, Result resultCode, Android.Content.Intent data) {
			// A cancelled or failed result leaves the state as it was.
			if (resultCode == Result.Ok) {
				switch (requestCode) {


				case 1:
					// For the camera, the image is read from the file passed as the output extra,
					// not from the returned intent.
					SetBitmap (App._file.Path);


					SetState(ActivityState.AddPin);

					break;
				case 0:
					// For the gallery, the returned intent's Data carries the URI of the chosen
					// image.
					SetBitmap (data.Data);
					SetState(ActivityState.AddPin);
					break;
				}
			}
		}

		public override void SetState (ActivityState aState) {
			base.SetState (aState);
			if (aState == ActivityState.Maske 
			    && base.CurrentTabAction == TabAction.ADD) {
				Compatibility.Show (mAddView);
			} else {
				Compatibility.Hide (mAddView);
			}
		}
	}
}
