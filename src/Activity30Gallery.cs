using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;

namespace garmetec
{
	/// <summary>
	/// Shows the pictures of the chosen offer in a gallery: the preview picture first, then the
	/// pictures of its details.
	/// </summary>
	[Activity(Label = "Activity30Gallery")]
	public abstract class Activity30Gallery : Activity25Data
	{
		private Gallery mGallery;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			mGallery = FindViewById<Gallery>(Resource.Id.GalleryAngebote);
		}

		public void ShowGallery(int aIndex)
		{
			List<string> lUrls = new List<string>();
			lUrls.Add(Preview.ImageUrl);
			lUrls.AddRange(Preview.Data.ImgUrls);
			if (mGallery.Adapter != null)
				mGallery.Adapter.Dispose();
			mGallery.Adapter = new Gallery_Adapter(this, string.Join("|", lUrls), WindowManager.DefaultDisplay.Width);
			mGallery.SetSelection(aIndex);
			SetState(ActivityState.Gallery);
		}

		public override void SetState(ActivityState aState)
		{
			base.SetState(aState);
			Compatibility.SetVisible(mGallery, aState == ActivityState.Gallery);
		}
	}
}
