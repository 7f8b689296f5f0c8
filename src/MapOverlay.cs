/*
 * Draws a route on a map as green line segments with start and end markers. The drawing goes to an
 * offscreen bitmap, which is redrawn only when the first route point moves on screen and is copied
 * to the canvas on every Draw. The constructor takes the marker bitmaps from the owning
 * Activity00Google and centers and zooms the map on the route's bounding box. mUnsharp picks the
 * end marker: 3 and 4 draw a gray circle of 200 or 1000 meters instead of the flag bitmap.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.GoogleMaps;
using Android.OS;



namespace garmetec
{
	public class MapOverlay : Overlay
	{
		MapRoute mPoints;
		Paint mPaint;
		Bitmap mBitmap;
		Android.Graphics.Point mPoint = new Android.Graphics.Point();
		/// <summary>
		/// Screen position of the first point when the cache was last drawn; -1 forces a redraw on
		/// the first Draw unless the point projects exactly there.
		/// </summary>
		int mOldX = -1;
		int mOldY = -1;
		Bitmap mMarkerSrc;
		Bitmap mMarkerDst;
		int mDX;
		int mDY;
		int mUnsharp;


		public MapOverlay(MapRoute aRoute, MapView mv, Context aContext, int aUnsharp, Compatibility.Activity aFather)
		{
			// aFather must be an Activity00Google, otherwise the cast yields null and this line
			// throws.
			mMarkerSrc = (aFather as Activity00Google).mMarkerSrc;
			mMarkerDst = (aFather as Activity00Google).mMarkerDst;

			// Marker offsets scale with density: at density 2.0 a marker is drawn 20 px left of
			// and 68 px above its point.
			mDX = (int)(Math.Round(10 * aContext.Resources.DisplayMetrics.Density));
			mDY = (int)(Math.Round(34 * aContext.Resources.DisplayMetrics.Density));

			mPaint = new Paint();
			mPaint.Color = Android.Graphics.Color.Green;
			mPaint.SetStyle(Paint.Style.Stroke);
			mPaint.StrokeWidth = 3;

			mPoints = aRoute;
			mUnsharp = aUnsharp;
			int l = mPoints.Count;
			// Maps of one point or none are left where they are; larger routes get a span 1.5
			// times their bounding box, which leaves a margin.
			if (l > 1)
			{
				// am mittelpunkt des raumes zentrieren
				GeoPoint lGpCenter = new GeoPoint(aRoute.LatCenterE6, aRoute.LngCenterE6);
				MapController lMc = mv.Controller;
				lMc.SetCenter(lGpCenter);

				// die route fuellt immer den ganzen raum
				lMc.ZoomToSpan((int)(aRoute.LatSpanE6 * 1.5), (int)(aRoute.LngSpanE6 * 1.5));
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// The bitmap is created lazily in Draw, so it is null if Draw never ran.
			if (mBitmap != null)
				mBitmap.Recycle();
		}

		public override void Draw(Canvas canvas, MapView mv, bool shadow)
		{
			base.Draw(canvas, mv, shadow);
			MapController lMc = mv.Controller;

			// Sized from the view at the first draw and kept after that.
			if (mBitmap == null)
				mBitmap = Bitmap.CreateBitmap(mv.Width, mv.Height, Bitmap.Config.Argb8888);

			if (mPoints.Count > 0)
			{
				mv.Projection.ToPixels(mPoints[0], mPoint);
				// Only a shift of the first point's projection triggers a redraw; otherwise the
				// cached bitmap is reused as it is.
				if (mPoint.X != mOldX || mPoint.Y != mOldY)
				{
					mBitmap.EraseColor(Color.Transparent);
					Canvas lCanvas = new Canvas(mBitmap);
					DrawPath(mv, lCanvas);
					mOldX = mPoint.X;
					mOldY = mPoint.Y;
				}
			}

			canvas.DrawBitmap(mBitmap, 0, 0, null);
		}

		public void DrawPath(MapView mv, Canvas canvas)
		{
			int x0 = -1;
			int y0 = -1;
			int x1 = -1;
			int y1 = -1;

			for (int i = 0; i < mPoints.Count; i++)
			{
				// mPoint serves as scratch output for every projection, so no Point is allocated
				// per vertex.
				mv.Projection.ToPixels(mPoints[i], mPoint);
				x1 = mPoint.X;
				y1 = mPoint.Y;
				if (i > 0)
				{
					canvas.DrawLine(x0, y0, x1, y1, mPaint);
				}
				x0 = x1;
				y0 = y1;
			}

			if (mPoints.Count > 0)
			{
				mv.Projection.ToPixels(mPoints[mPoints.Count - 1], mPoint);

				// 1 and any value not listed draw the destination bitmap.
				switch (mUnsharp)
				{
					case 1:
						canvas.DrawBitmap(mMarkerDst, mPoint.X - mDX, mPoint.Y - mDY, null);
						break;
					case 3:
						drawCircle(mv, canvas, mPoint, 200, mPoints[mPoints.Count - 1]);
						break;
					case 4:
						drawCircle(mv, canvas, mPoint, 1000, mPoints[mPoints.Count - 1]);
						break;
					default:
						canvas.DrawBitmap(mMarkerDst, mPoint.X - mDX, mPoint.Y - mDY, null);
						break;
				}

				// gruene flagge beim Start
				mv.Projection.ToPixels(mPoints[0], mPoint);
				// The start marker is drawn last, so it sits on top of the line and the end
				// marker.
				canvas.DrawBitmap(mMarkerSrc, mPoint.X - mDX, mPoint.Y - mDY, null);
			}
		}

		public void drawCircle(MapView mv, Canvas canvas, Point point, int aRadius, GeoPoint geopoint)
		{
			var paint = new Paint();
			paint.Color = Color.Argb(128, 128, 128, 128);
			paint.StrokeWidth = 3.0f;
			paint.SetStyle(Paint.Style.FillAndStroke);
			// The radius in meters is converted at the latitude of the end point.
			int lRadius = metersToRadius(aRadius, mv, geopoint.LatitudeE6 / (double)1E6);

			Paint lgray = new Paint();
			// Clear mode first punches a transparent hole, so the half-transparent gray is not
			// blended with route lines under it.
			lgray.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Clear));
			canvas.DrawCircle(point.X, point.Y, lRadius, lgray);

			canvas.DrawCircle(point.X, point.Y, lRadius, paint);
		}

		public static int metersToRadius(float meters, MapView map, double latitude)
		{
			// MetersToEquatorPixels holds at the equator; dividing by cos(latitude) corrects for
			// Mercator stretch: at 60° the factor is 2.
			return (int)(map.Projection.MetersToEquatorPixels(meters) * (1 / Math.Cos(DegToRad(latitude))));
		}
		public static double DegToRad(double angle)
		{
			return (Math.PI * angle / 180.0);
		}
	}
}
