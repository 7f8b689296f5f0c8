using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Util;

namespace garmetec
{
	// Kann verschoben und auch gezoomed werden
	internal class MyZoomableImageView : View
	{
		// Primitive für das Zoomen
		class MyScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
		{
			private MyZoomableImageView mFather;

			public MyScaleListener(MyZoomableImageView aFather)
				: base()
			{
				mFather = aFather;
			}

			public override bool OnScale(ScaleGestureDetector detector)
			{
				// Skips scaling while the factor is still 0 after SetBitmap, until OnDraw has
				// computed the minimum scale.
				if (mFather.mScaleFactor > 0.00001)		// Abfrage auf 0 funktioniert nie, da immer ne Gleitkommaungenauigkeit entsteht
					mFather.OnScaleChanged(detector.ScaleFactor, detector.FocusX, detector.FocusY);
				return true;
			}
		}

		// Wenn zwei Finger auftreten, haben wir einen Zoom
		private float mScaleFactor = 1.0f;
		// Kleinstmöglicher Zoomeffekt (so dass ganzes Bild sichtbar ist)
		private float mMinScaleFactor = 1.0f;
		// Bei manchen Mobiltelefonen wandert das Bild waehrend des Zoomvorgangs gern etwas, was die Berechnungen gruendlich durcheinander bringt
		// Mit diesem Flag, dass die Koordinaten lockt, sind die Berechnungen nun stabil
		private int mActivePointerId = INVALID_POINTER_ID;

		private static int INVALID_POINTER_ID = -1;
		private Bitmap mBitmap;				// Diese Bitmap soll angezeigt werden
		private float mPosX, mPosY;
		private float mLastTouchX, mLastTouchY;

		// Detektor für die Zoomgesten
		private ScaleGestureDetector mScaleDetector;

		// Unser Konstruktor benötigt einen Context, um den Zoomdetektor anlegen zu können
		public MyZoomableImageView(Context context)
			: base(context)
		{
			mBitmap = null;
			Clickable = false;
			mScaleDetector = new ScaleGestureDetector(context, new MyScaleListener(this));
		}

		// Neues Bild setzen
		public void SetBitmap(Bitmap aBitmap)
		{
			Bitmap lOldBitmap = mBitmap;
			mBitmap = aBitmap;
			// The old bitmap is recycled after the swap, so callers must not keep drawing it
			// elsewhere; the same bitmap set again stays.
			if (lOldBitmap != null && lOldBitmap != aBitmap)
				lOldBitmap.Recycle();

			// A factor of 0 tells OnDraw to recompute the fit-to-screen scale and centring on the
			// next draw.
			mScaleFactor = 0;
			mPosX = 0;
			mPosY = 0;
			Invalidate();
		}

		// Irgendeine Beruehrung des Bildschirms ist aufgetreten
		public override bool OnTouchEvent(MotionEvent ev)
		{
			// The scale detector sees every event first, so IsInProgress is current for the Move
			// case below.
			mScaleDetector.OnTouchEvent(ev);

			switch (ev.Action & MotionEventActions.Mask)
			{
				// Finger auf den Schirm gesetzt
				case MotionEventActions.Down:
					mLastTouchX = ev.GetX();
					mLastTouchY = ev.GetY();
					mActivePointerId = ev.GetPointerId(0);
					break;
				// Finger ist verschoben
				case MotionEventActions.Move:
					// Position follows only the tracked pointer, so a second finger does not make
					// the image jump.
					int pointerIndex = ev.FindPointerIndex(mActivePointerId);
					float x0 = ev.GetX(pointerIndex);
					float y0 = ev.GetY(pointerIndex);
					// The last position is still updated while scaling, so panning resumes without
					// a jump afterwards.
					if (!mScaleDetector.IsInProgress) // Wenn Skalierung laeuft, bitte nicht verschieben
					{
						float lDeltaX = x0 - mLastTouchX;
						float lDeltaY = y0 - mLastTouchY;
						mPosX += lDeltaX;
						mPosY += lDeltaY;
						Invalidate();
					}
					mLastTouchX = x0;
					mLastTouchY = y0;
					break;
				// Finger losgelassen, dann mal die angezeigte Groesse bilanzieren
				// und wenn passend, das Bild in die Mitte des Displays rupfen
				case MotionEventActions.Up:
					mActivePointerId = INVALID_POINTER_ID;
					// Without a bitmap there is nothing to re-centre.
					if (mBitmap == null)
						break;
					// Margin is half the free width at minimum scale plus one pixel, e.g. width
					// 1080, bitmap 1000 at scale 1 gives 41.
					float x = 1 + (MeasuredWidth - mMinScaleFactor * mBitmap.Width) / 2;
					// Re-centres when the right edge has been dragged inside the margin or the
					// left edge past it.
					if (mPosX + (mBitmap.Width * mScaleFactor) < MeasuredWidth - x)
					{
						Android.Util.Log.Info("GAL","VOR mPosX=" + mPosX + ", Rand=" + x + ",BMWIDTH=" + mBitmap.Width * mScaleFactor + ", Measured=" + MeasuredWidth);
						ResetImagePosition();
						Invalidate();
					}
					if (mPosX > x)
					{
						Android.Util.Log.Info("GAL", "RCK mPosX=" + mPosX + ", Rand=" + x + ",BMWIDTH=" + mBitmap.Width * mScaleFactor + ", Measured=" + MeasuredWidth);
						ResetImagePosition();
						Invalidate();
					}
					break;
				// Geste wurde abgebrochen
				case MotionEventActions.Cancel:
					mActivePointerId = INVALID_POINTER_ID;
					break;
				// Irgend ein Finger wird von der Gruppe, die das Bild zoomt, abberufen.
				// Wir machen dann mit dem anderen Finger weiter
				case MotionEventActions.PointerUp:
					// Index of the lifted pointer comes from the action bits; if it was the
					// tracked one, tracking moves to the other of the first two pointers.
					int lLiftedPointerIndex = (int)(ev.Action & MotionEventActions.PointerIndexMask) >> (int)MotionEventActions.PointerIndexShift;
					int pointerId = ev.GetPointerId(lLiftedPointerIndex);
					if (pointerId == mActivePointerId)
					{
						int lNewPointerIndex;
						if (lLiftedPointerIndex == 0) lNewPointerIndex = 1; else lNewPointerIndex = 0;

						mLastTouchX = ev.GetX(lNewPointerIndex);
						mLastTouchY = ev.GetY(lNewPointerIndex);
						mActivePointerId = ev.GetPointerId(lNewPointerIndex);
					}
					break;
			}
			return true;
		}

	// Bild wird angezeigt
	protected override void OnDraw(Canvas canvas)
	{
		base.OnDraw(canvas);

        // Fit scale needs measured sizes, so it is computed lazily here rather than in SetBitmap.
        if (mBitmap != null && mScaleFactor <= 0.0001)		// glaeich 0 funktioniert nicht, da bei Gleitkommazahlen immer mal eine Ungenauigkeit entsteht
		{
			// Minimalen Skalierwert holen, so dass das Bild gerade noch voellig reinpasst
			if (MeasuredHeight*mBitmap.Width < MeasuredWidth*mBitmap.Height)
				mMinScaleFactor = (float)MeasuredHeight / mBitmap.Height;
			else
				mMinScaleFactor = (float)MeasuredWidth / mBitmap.Width;
			ResetImageScale();
		}

		canvas.Save();
		canvas.Translate(mPosX, mPosY);
		canvas.Scale(mScaleFactor, mScaleFactor);

		if (mBitmap != null)
			canvas.DrawBitmap(mBitmap, 0, 0, null);

		canvas.Restore();
	}

	// Zoomfaktor auf den Wert zuruecksetzen, bei dem das komplette Bild gerade im Display passt, und Bild zentrieren
	private void ResetImageScale()
	{
		mScaleFactor = mMinScaleFactor;
		// Centres along the axis with spare room; the fitted axis starts at 0.
		if (MeasuredHeight*mBitmap.Width < MeasuredWidth*mBitmap.Height)
		{
			mPosX = (float)(int)Math.Round((MeasuredWidth - mBitmap.Width * mScaleFactor) / 2f);
			mPosY = 0;
		}
		else
		{
			mPosY = (float)(int)Math.Round((MeasuredHeight - mBitmap.Height * mScaleFactor) / 2f);
			mPosX = 0;
		}
	}

	// Bild wird mittig im Display eingestellt
	private void ResetImagePosition()
	{
		mPosX = (float)(int)System.Math.Round((MeasuredWidth - mBitmap.Width * mScaleFactor) / 2f);
		mPosY = (float)(int)System.Math.Round((MeasuredHeight - mBitmap.Height * mScaleFactor) / 2f);
	}

		// Wird vom Zoomkomponent bei jeder Bildanpassung gerufen, um die Groesse anzupassen und alles neu zu zeichnen
		private void OnScaleChanged(float aScaleChange, float aFocusX, float aFocusY)
		{
			mScaleFactor *= aScaleChange;
			// Keeps the point under the gesture focus fixed while scaling.
			mPosX = (mPosX - aFocusX) * aScaleChange + aFocusX;
			mPosY = (mPosY - aFocusY) * aScaleChange + aFocusY;

			// Wird das Bild kleiner als die Mindestgroesse, wird es auf die Mindestgroesse zurueckgestellt
			if (mScaleFactor < mMinScaleFactor)
				ResetImageScale();

			Invalidate();
		}
	}
}
