// Stand-in for Android's android.net (Uri, ConnectivityManager, NetworkInfo) for the stand-in device,
// which is always on Wi-Fi.
using System.Text;

namespace Android.Net
{
	/// <summary>An immutable URI reference: "scheme:rest"; Path is decoded and null for opaque URIs (tel:, geo:).</summary>
	public class Uri : Java.Lang.Object
	{
		readonly string _s;
		Uri(string s) { _s = s; }

		/// <summary>
		/// A null string throws ArgumentNullException here, where Android's Uri.parse throws
		/// NullPointerException.
		/// </summary>
		public static Uri Parse(string uriString) => new Uri(uriString ?? throw new System.ArgumentNullException(nameof(uriString)));
		public static Uri FromFile(Java.IO.File file)
		{
			var sb = new StringBuilder("file://");
			foreach (byte b in Encoding.UTF8.GetBytes(file.AbsolutePath))
				if (char.IsAsciiLetterOrDigit((char)b) || "/-_.~!*'()".IndexOf((char)b) >= 0) sb.Append((char)b);
				else sb.Append('%').Append(b.ToString("X2"));
			return new Uri(sb.ToString());
		}

		int SchemeEnd
		{
			get
			{
				int i = _s.IndexOf(':');
				return i > 0 && _s.IndexOfAny(new[] { '/', '?', '#' }, 0, i) < 0 ? i : -1;
			}
		}
		bool IsOpaque => SchemeEnd > 0 && !_s.Substring(SchemeEnd + 1).StartsWith("/");
		public string Path
		{
			get
			{
				if (IsOpaque) return null;
				var rest = Strip(Strip(_s.Substring(SchemeEnd + 1), "#"), "?");
				if (rest.StartsWith("//")) { int i = rest.IndexOf('/', 2); rest = i < 0 ? "" : rest.Substring(i); }
				return System.Uri.UnescapeDataString(rest);
			}
		}
		static string Strip(string s, string from) { int i = s.IndexOf(from, System.StringComparison.Ordinal); return i < 0 ? s : s.Substring(0, i); }

		public override string ToString() => _s;
		public override bool Equals(object o) => o is Uri u && u._s == _s;
		public override int GetHashCode() => _s.GetHashCode();
	}

	public enum ConnectivityType { Mobile = 0, Wifi = 1 }

	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo(bool up) { IsAvailable = up; }
		public bool IsAvailable { get; }
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo GetNetworkInfo(ConnectivityType networkType) => new NetworkInfo(networkType == ConnectivityType.Wifi);
	}
}
