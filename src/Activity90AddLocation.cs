/*
 * Adds a location step to pin creation. While the activity is resumed, it listens for updates from
 * the first enabled fine-accuracy provider and keeps the newest fix. On request it turns that fix
 * into a locality name with the geocoder. The finish button copies the entered name, and the
 * coordinates if a fix exists, into PinData and moves to the AddPin state.
 * InitializeLocationManager runs in OnCreate so that the provider it picks is ready when OnResume
 * requests updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Util;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;

using Android.Locations;


using Android.Media;

namespace garmetec
{
	[Activity (Label = "Activity90AddLocation")]			
	public abstract class Activity90AddLocation : Activity80Suche, ILocationListener
	{
		private Compatibility.LinearLayout mAddLocationView;
		private Compatibility.ImageButton mSearchLocationButton;
		private Compatibility.ImageButton mFinishButton;
		private Compatibility.EditText mSearchLocationText;
		private Compatibility.EditText mLocationText;

		/// <summary>
		/// Holds the latest fix from OnLocationChanged and stays null until the first update
		/// arrives; the finish and search handlers both check for that.
		/// </summary>
		private Location _currentLocation;
		LocationManager _locationManager;

		string _locationProvider;


		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			mAddLocationView = FindViewById<Compatibility.LinearLayout> (Resource.Id.mAddLocationView);
			mSearchLocationText = FindViewById<Compatibility.EditText> (Resource.Id.mSearchLocationText);
			mLocationText = FindViewById<Compatibility.EditText> (Resource.Id.mLocationText);
			mSearchLocationButton = FindViewById<Compatibility.ImageButton> (Resource.Id.mSearchLocationButton);
			mSearchLocationButton.Click += AddressButton_OnClick;
			mFinishButton = FindViewById<Compatibility.ImageButton> (Resource.Id.mFinishButton);
			mFinishButton.Click += delegate {
				PinData.locationName = mLocationText.Text;
				// Without a fix, whatever coordinates PinData already held are left unchanged.
				if (_currentLocation != null) {
					PinData.lat = _currentLocation.Latitude;
					PinData.lng = _currentLocation.Longitude;
				}
				SetState (ActivityState.AddPin);
			};
			InitializeLocationManager ();
		}

		private async void AddressButton_OnClick (object sender, EventArgs eventArgs) {

			// With no fix there is nothing to geocode, so the not-found text is shown at once.
			if (_currentLocation == null) {
				mSearchLocationText.Text = "Nicht gefunden";
				return;
			}
			Geocoder geocoder = new Geocoder(this);
			// Up to 10 addresses are requested but only the first is used; an empty list or a
			// failing geocoder gives a null address and lands in the "Nicht gefunden" branch.
			IList<Address> addressList = null;
			try {
				addressList = await geocoder.GetFromLocationAsync(_currentLocation.Latitude, _currentLocation.Longitude, 10);
			} catch (Exception) {
			}

			Address address = addressList?.FirstOrDefault();

			if (address != null) {
				mSearchLocationText.Text = address.Locality;
				mLocationText.Text = address.Locality;
			}
			else {
				mSearchLocationText.Text = "Nicht gefunden";
			}
		}

		#region ILocationListener implementation

		public void OnLocationChanged(Android.Locations.Location location)
		{
			_currentLocation = location;
		}

		#endregion

		#region ILocationListener implementation

		public void OnProviderDisabled(string provider)
		{
		}

		#endregion

		#region ILocationListener implementation

		public void OnProviderEnabled(string provider)
		{
		}

		#endregion

		#region ILocationListener implementation

		public void OnStatusChanged(string provider, Availability status, Bundle extras)
		{
		}

		#endregion

		/* Get Location from GPS */
		private void InitializeLocationManager ()
		{
			_locationManager = (LocationManager) GetSystemService (Context.LocationService);
			// Fine accuracy together with enabledOnly true keeps only enabled providers that meet
			// that accuracy; an empty list leaves the provider as an empty string.
			Criteria criteriaForLocationService = new Criteria { Accuracy = Accuracy.Fine };
			IList<string> acceptableLocationProviders = _locationManager.GetProviders (criteriaForLocationService, true);

			if (acceptableLocationProviders.Any ()) {
				_locationProvider = acceptableLocationProviders.First ();
			} else {
				_locationProvider = string.Empty;
			}
		}

		/* Get Location from GPS */
		protected override void OnResume ()
		{
			base.OnResume ();
			// An empty provider name means no updates are requested, so _currentLocation stays
			// null and both buttons fall back to their no-fix paths.
			if (!String.IsNullOrEmpty (_locationProvider)) {
				// A minimum time and distance of 0 ask for every update the provider delivers.
				_locationManager.RequestLocationUpdates (_locationProvider, 0, 0, this);
			}
		}

		/* Get Location from GPS */
		protected override void OnPause ()
		{
			base.OnPause ();
			// Updates stop while paused and are requested again in OnResume, as long as a provider
			// was found.
			if (_locationManager != null) {
				_locationManager.RemoveUpdates (this);
			}
		}

		public override void SetState (ActivityState aState) {
			base.SetState (aState);
			// Base classes handle their own panels first, so each level of the SetState chain
			// toggles only its own view.
			Compatibility.SetVisible (mAddLocationView, aState == ActivityState.AddLocation);
		}
	}	
}
