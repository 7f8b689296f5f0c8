/*
 * Listens for Android location fixes and forwards each non-null one to a delegate, and fills
 * recycled list rows with offer previews. MyLocationListener registers itself with the
 * LocationManager in its constructor. In one-shot mode it unregisters on the first fix, before the
 * callback runs. Angebote_Adapter keeps a single viewer position, set through SetLatLng, and
 * copies it into each preview it renders, so the distance label is measured from that point. Each
 * row view keeps a view holder in its Tag, so child views are looked up only once per inflated
 * row.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace garmetec
{
	using System;
	
	/// <summary>
	/// Signature of the callback that receives each accepted location fix.
	/// </summary>
	internal delegate void LocationDelegate(Android.Locations.Location aLocation);

	internal class MyLocationListener : Java.Lang.Object, Android.Locations.ILocationListener
	{
		private LocationDelegate mCallBack;
		private Android.Locations.LocationManager mLocationManager;
		private bool mOnlyOnce;
		private string mProvider;

		public MyLocationListener(Android.Locations.LocationManager lm, string provider, LocationDelegate callback, bool onlyonce)
		{
			this.mLocationManager = lm;
			this.mCallBack = callback;
			this.mOnlyOnce = onlyonce;
			this.mProvider = provider;
			// Updates are requested at the end of construction, so all fields, the provider in
			// particular, must already be assigned.
			this.StartUpdates();
		}

		public void StartUpdates()
		{
			// A minimum time of 0 and a minimum distance of 0 ask the provider for every fix it
			// produces.
			this.mLocationManager.RequestLocationUpdates(mProvider, 0, 0, this);
		}

		public void StopUpdates()
		{
			this.mLocationManager.RemoveUpdates(this);
		}

		public void OnLocationChanged(Android.Locations.Location location)
		{
			if (location != null) {
				// In one-shot mode updates are removed before the callback is invoked, so the
				// callback can safely start other work.
				if (this.mOnlyOnce) {
					this.StopUpdates();
				}
				this.mCallBack(location);
			}
		}

		/// <summary>
		/// Provider enable, disable and status events are ignored; only location fixes matter.
		/// </summary>
		public void OnProviderDisabled(string provider)
		{
		}

		public void OnProviderEnabled(string provider)
		{
		}

		public void OnStatusChanged(string provider, Android.Locations.Availability status, Android.OS.Bundle extras)
		{
		}
	}
	
	internal class Angebote_Adapter : ArrayAdapter<Angebote_Preview>
	{
		private readonly Context mContext;
		/// <summary>
		/// Viewer position stays 0/0 until SetLatLng is called and is copied into every preview in
		/// GetView.
		/// </summary>
		private double mLat = 0;
		private double mLng = 0;

		/// <summary>
		/// Every preview is disposed, releasing its bitmaps and detail data, before the base list
		/// drops it, so no caller may keep using items after Clear.
		/// </summary>
		public override void Clear()
		{
			for (int i = 0; i < Count; i++) {
				GetItem(i).Dispose();
			}
			base.Clear();
		}

		/// <summary>
		/// Affects only rows rendered afterwards; rows already on screen keep their old distance
		/// text until the list redraws them.
		/// </summary>
		public void SetLatLng(double Lat, double Lng)
		{
			mLat = Lat;
			mLng = Lng;
		}

		public Angebote_Adapter(Context context, Angebote_PreviewList values)
			: base(context, Resource.Layout.preview_liste_item_layout, values)
		{
			mContext = context;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View rowView = convertView;
			// A recycled convertView is reused; a new row is inflated only when none is supplied.
			if (rowView == null) {
				var inflater = (LayoutInflater)mContext.GetSystemService(Context.LayoutInflaterService);
				rowView = inflater.Inflate(Resource.Layout.preview_liste_item_layout, parent, false);
			}
			// A freshly inflated row has no Tag yet, so its holder is built once here and reused
			// on every later recycle.
			Angebote_AdapterViewholder holder = (Angebote_AdapterViewholder)rowView.Tag;
			if (holder == null) {
				holder = new Angebote_AdapterViewholder(rowView);
				rowView.Tag = holder;
			}
			Angebote_Preview preview = GetItem(position);
			holder.PreviewImage.SetImageBitmap(preview.Preview.Graphic);
			// Rows alternate: odd positions (1, 3, …) get light grey 242 and the alternate
			// drawable, while even positions get near-white 254.
			bool ungerade = (position % 2 == 1);
			if (ungerade) {
				rowView.SetBackgroundColor(Android.Graphics.Color.Rgb(242, 242, 242));
				holder.PreviewImage.SetBackgroundResource(Resource.Drawable.angeboteback_ungerade);
			} else {
				rowView.SetBackgroundColor(Android.Graphics.Color.Rgb(254, 254, 254));
				holder.PreviewImage.SetBackgroundResource(Resource.Drawable.angeboteback);
			}

			// Must run before Entfernung below, so the distance is computed from the adapter's
			// current position.
			preview.SetMyLocation(mLat, mLng);
			// With no stored value the current time is used, so only offers starting later than
			// now count as new. If parsing fails, lLastClose becomes DateTime.MinValue and every
			// offer with a real start date shows the badge.
			String s = MyPreferences.GetString(MyConst.LABEL_LAST_CLOSE, 
			                           System.DateTime.Now.ToString());
			DateTime lLastClose;
			DateTime.TryParse(s, out lLastClose);
			if (lLastClose < preview.Von) {
				holder.PreviewNewImage.Visibility = ViewStates.Visible;
			} else {
				holder.PreviewNewImage.Visibility = ViewStates.Gone;
			}
			if (preview.Privat == "P") {
				holder.PreviewPrivatImage.Visibility = ViewStates.Visible;
			} else {
				holder.PreviewPrivatImage.Visibility = ViewStates.Gone;
			}
			holder.PreviewTitle.Text = preview.Title;
			holder.PreviewSubTitle.Text = preview.SubTitle;
			holder.PreviewEntfernung.Text = preview.Entfernung();
			holder.PreviewAlterPreis.Text = preview.AlterPreisText;
			// The strike-through flag is OR-ed into the existing flags, so applying it again to a
			// recycled row changes nothing.
			holder.PreviewAlterPreis.PaintFlags = holder.PreviewAlterPreis.PaintFlags | Android.Graphics.PaintFlags.StrikeThruText;
			holder.PreviewPreis.Text = preview.PreisText;
			holder.PreviewRabatt.Text = preview.RabattText;
			return rowView;
		}
		
	}
	/// <summary>
	/// Holds the child views of one row; it derives from Java.Lang.Object so it can be stored in
	/// View.Tag.
	/// </summary>
	internal class Angebote_AdapterViewholder: Java.Lang.Object {
		public TextView PreviewTitle;
		public TextView PreviewSubTitle;
		public TextView PreviewEntfernung;
		public TextView PreviewAlterPreis;
		public TextView PreviewPreis;
		public TextView PreviewRabatt;
		public ImageView PreviewImage;
		public ImageView PreviewNewImage;
		public ImageView PreviewPrivatImage;

		public Angebote_AdapterViewholder (View aView) {
			PreviewImage = aView.FindViewById<ImageView>(Resource.Id.Angebote_PreviewImage);
			PreviewTitle = aView.FindViewById<TextView>(Resource.Id.Angebote_PreviewTitle);
			PreviewSubTitle = aView.FindViewById<TextView>(Resource.Id.Angebote_PreviewSubTitle);
			PreviewEntfernung = aView.FindViewById<TextView>(Resource.Id.Angebote_PreviewEntfernung);
			PreviewAlterPreis = aView.FindViewById<TextView>(Resource.Id.Angebote_PreviewAlterPreis);
			PreviewPreis = aView.FindViewById<TextView>(Resource.Id.Angebote_PreviewPreis);
			PreviewRabatt = aView.FindViewById<TextView>(Resource.Id.Angebote_PreviewRabatt);
			PreviewNewImage = aView.FindViewById<ImageView>(Resource.Id.Angebote_PreviewNewImage);
			PreviewPrivatImage = aView.FindViewById<ImageView>(Resource.Id.Angebote_PreviewPrivatImage);		
		}
	}
}
