/*
 * Decodes a Google encoded polyline into GeoPoints and tracks their bounding box, whose span and
 * center in microdegrees let the map fit the route.
 */
using System.Collections.Generic;
using System.Linq;

namespace garmetec
{
	public class MapRoute : List<Android.GoogleMaps.GeoPoint>
	{

		private int mMaxLngE6;
		private int mMinLngE6;
		private int mMaxLatE6;
		private int mMinLatE6;

		public MapRoute(string aStr)
		{
			int n = 0;
			int len = aStr.Count();
			int lat = 0;
			int lng = 0;

			while (n < len)
			{
				int b;
				int shift = 0;
				int result = 0;

				do
				{
					b = (int)aStr[n++] - 63;
					// Each character minus 63 gives 6 bits: the low 5 are data, least significant
					// chunk first, and 0x20 means another chunk follows.
					result |= (b & 0x1F) << shift;
					shift += 5;
				}
				while (b >= 0x20);

				// Zigzag sign: odd values are negative, e.g. 3 gives ~1 = -2 and 4 gives 2.
				int dlat = ((result & 1) != 0 ? ~(result >> 1) : (result >> 1));
				// Values are deltas, summed into absolute coordinates in 1e-5 degrees.
				lat += dlat;
				
				shift = 0;
				result = 0;

				do
				{
					b = (int)aStr[n++] - 63;
					result |= (b & 0x1F) << shift;
					shift += 5;
				}
				while (b >= 0x20);

				int dlng = ((result & 1) != 0 ? ~(result >> 1) : (result >> 1));
				lng += dlng;

				// Scales 1e-5 degrees to microdegrees, e.g. 3851 becomes 38510.
				Android.GoogleMaps.GeoPoint p = new Android.GoogleMaps.GeoPoint((int)(lat / 1E5 * 1E6), (int)(lng / 1E5 * 1E6));

				// The first point seeds all four extremes; an empty string yields no points and
				// spans and centers of 0.
				if (Count == 0)
				{
					mMaxLatE6 = p.LatitudeE6;
					mMinLatE6 = p.LatitudeE6;
					mMaxLngE6 = p.LongitudeE6;
					mMinLngE6 = p.LongitudeE6;
				}
				else
				{
					if (mMaxLatE6 < p.LatitudeE6) mMaxLatE6 = p.LatitudeE6;
					if (mMinLatE6 > p.LatitudeE6) mMinLatE6 = p.LatitudeE6;
					if (mMaxLngE6 < p.LongitudeE6) mMaxLngE6 = p.LongitudeE6;
					if (mMinLngE6 > p.LongitudeE6) mMinLngE6 = p.LongitudeE6;
				}

				this.Add(p);
			}
		}

		public int LngSpanE6 { get { return mMaxLngE6 - mMinLngE6; } }
		public int LatSpanE6 { get { return mMaxLatE6 - mMinLatE6; } }

		public int LatCenterE6 { get { return (mMaxLatE6 + mMinLatE6) / 2; } }
		public int LngCenterE6 { get { return (mMaxLngE6 + mMinLngE6) / 2; } }
	}

}
