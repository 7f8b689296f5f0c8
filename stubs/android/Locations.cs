// Stand-in for Android's android.location (LocationManager, Location, listeners, Geocoder) for the
// stand-in device: fixes are the device's input (SetFix); the geocoder knows a small table of places
// around Hannover and answers with the nearest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;

namespace Android.Locations
{
	public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }
	public enum Accuracy { NoRequirement = 0, Fine = 1, Coarse = 2 }

	public class Criteria : Java.Lang.Object
	{
		public Accuracy Accuracy { get; set; }
	}

	public class Location : Java.Lang.Object
	{
		public Location(string provider) { Provider = provider; }
		public string Provider { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		/// <summary>UTC time of the fix in ms since 1970.</summary>
		public long Time { get; set; }
		public override string ToString() => FormattableString.Invariant($"Location[{Provider} {Latitude:0.######},{Longitude:0.######}]");
	}

	public interface ILocationListener
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, Availability status, Bundle extras);
	}

	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps", NetworkProvider = "network";
		static readonly string[] Providers = { GpsProvider, NetworkProvider };

		readonly object _lock = new object();
		readonly Dictionary<string, Location> _last = new Dictionary<string, Location>();
		readonly List<(string Provider, ILocationListener Listener)> _listeners = new List<(string, ILocationListener)>();

		/// <summary>
		/// Both providers always count as enabled here. On Android the answer follows the device's
		/// location settings.
		/// </summary>
		public bool IsProviderEnabled(string provider) => Array.IndexOf(Providers, provider) >= 0;
		/// <summary>
		/// The criteria and enabledOnly are ignored, and both providers are always listed. Android
		/// filters its providers by them.
		/// </summary>
		public IList<string> GetProviders(Criteria criteria, bool enabledOnly) => Providers.ToList();

		public Location GetLastKnownLocation(string provider)
		{
			Check(provider);
			lock (_lock) return _last.TryGetValue(provider, out var l) ? l : null;
		}

		/// <summary>
		/// minTime and minDistance are ignored, so every SetFix reaches the listener. On Android
		/// they limit how often updates arrive.
		/// </summary>
		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
		{
			Check(provider);
			if (listener == null) throw new Java.Lang.IllegalArgumentException("a listener is needed, not null");
			lock (_lock) if (!_listeners.Contains((provider, listener))) _listeners.Add((provider, listener));
		}

		public void RemoveUpdates(ILocationListener listener)
		{
			lock (_lock) _listeners.RemoveAll(r => r.Listener == listener);
		}

		/// <summary>
		/// The device's input: a new fix on both providers. It becomes their last-known location, and
		/// every listener registered then is called on the main thread (unless removed by that time).
		/// </summary>
		public void SetFix(double lat, double lng)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			List<(string Provider, ILocationListener Listener)> targets;
			lock (_lock)
			{
				foreach (var p in Providers) _last[p] = new Location(p) { Latitude = lat, Longitude = lng, Time = now };
				targets = _listeners.ToList();
			}
			foreach (var t in targets)
			{
				var loc = new Location(t.Provider) { Latitude = lat, Longitude = lng, Time = now };
				StandIn.Device.Current.Post(() =>
				{
					bool still;
					lock (_lock) still = _listeners.Contains(t);
					if (still) t.Listener.OnLocationChanged(loc);
				});
			}
		}

		static void Check(string provider)
		{
			if (provider == null) throw new Java.Lang.IllegalArgumentException("a provider name is needed, not null");
			if (Array.IndexOf(Providers, provider) < 0) throw new Java.Lang.IllegalArgumentException("there is no location provider named \"" + provider + "\"");
		}
	}

	public class Address : Java.Lang.Object
	{
		public string Locality { get; set; }
		public string SubLocality { get; set; }
		public override string ToString() => Locality + (SubLocality != null ? " " + SubLocality : "");
	}

	/// <summary>Reverse geocoding from a small table: places within 25 km of the point, nearest first.</summary>
	public class Geocoder : Java.Lang.Object
	{
		// locality, district (null for a town of its own), lat, lng
		static readonly (string Town, string District, double Lat, double Lng)[] Places =
		{
			("Hannover", "Mitte", 52.374444, 9.738611),
			("Hannover", "List", 52.3905, 9.7510),
			("Hannover", "Linden-Mitte", 52.3650, 9.7160),
			("Hannover", "Südstadt", 52.3600, 9.7550),
			("Hannover", "Kleefeld", 52.3740, 9.7920),
			("Langenhagen", null, 52.4394, 9.7400),
			("Laatzen", null, 52.3150, 9.7980),
			("Garbsen", null, 52.4180, 9.5980),
			("Hemmingen", null, 52.3236, 9.7256),
			("Ronnenberg", null, 52.3194, 9.6556),
			("Seelze", null, 52.3961, 9.5981),
			("Isernhagen", null, 52.4342, 9.8600),
			("Lehrte", null, 52.3725, 9.9769),
			("Sehnde", null, 52.3150, 9.9640),
			("Burgdorf", null, 52.4450, 10.0060),
			("Wunstorf", null, 52.4236, 9.4356),
			("Barsinghausen", null, 52.3000, 9.4600),
			("Hildesheim", null, 52.1500, 9.9500),
		};
		const double MaxKm = 25;

		public Geocoder(Content.Context context) { }

		public Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults)
		{
			if (latitude < -90 || latitude > 90) throw new Java.Lang.IllegalArgumentException("latitude outside -90..90: " + latitude);
			if (longitude < -180 || longitude > 180) throw new Java.Lang.IllegalArgumentException("longitude outside -180..180: " + longitude);
			return Task.Run(() => Lookup(latitude, longitude, maxResults));
		}

		static IList<Address> Lookup(double latitude, double longitude, int maxResults) =>
			Places
				.Select(p => (p, d: Km(latitude, longitude, p.Lat, p.Lng)))
				.Where(x => x.d <= MaxKm).OrderBy(x => x.d).Take(Math.Max(0, maxResults))
				.Select(x => new Address { Locality = x.p.Town, SubLocality = x.p.District })
				.ToList();

		static double Km(double lat1, double lng1, double lat2, double lng2)
		{
			double r = Math.PI / 180, dLat = (lat2 - lat1) * r, dLng = (lng2 - lng1) * r;
			double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
			return 6371 * 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
		}
	}
}
