using System;
using Android.Views;
using Android.Widget;

namespace garmetec
{
	/// <summary>
	/// OnTouchListener, der die Änderung des Sliders überwacht, um dann die Kilometeranzeige jeweils aktuell aufzurufen
	/// </summary>
	internal class UmkreisOnTouchListener : Java.Lang.Object, View.IOnTouchListener
	{
		// Der Seekbar für Umkreissuche, der beobachtet werden soll
		SeekBar mUmkreisSlider;		
		// Textanzeige mit Kilometerangabe für den zugehörigen gerade eingestellte Umkreis
		TextView mUmkreisText;
		// Die möglichen Radien in Metern, jeweils passend zur Position des Sliders
		double[] mRadiuses;

		/// <summary>
		/// Slider position is used directly as an index into aRadiuses, so the array needs one
		/// entry for every slider position from 0 to Max.
		/// </summary>
		public UmkreisOnTouchListener(SeekBar aSeekBar, TextView aUmkreisText, double[] aRadiuses)
			: base()
		{
			mUmkreisText = aUmkreisText;
			mUmkreisSlider = aSeekBar;
			mRadiuses = aRadiuses;
		}

		/// <summary>
		/// Values below 1000 are shown in metres, the rest in kilometres, e.g. 500 gives "500 m"
		/// and 2500 gives "2.5 km" (decimal mark follows the current culture).
		/// </summary>
		public string EntfernungText(double d)
		{
			if (d < 1000)
				return String.Format("{0} m", d);
			else
			{
				d = d / 1000;
				return String.Format("{0} km", d);
			}
		}

		private void SetUmkreisText(double d)
		{
			mUmkreisText.Text = "Suchen im Radius von " + EntfernungText(d);
		}
		
		public void Update()
		{
			SetUmkreisText(mRadiuses[mUmkreisSlider.Progress]);
		}

		#region IOnTouchListener Member

		public bool OnTouch(View aView, MotionEvent aEvent)
		{
			if (aEvent.Action == MotionEventActions.Down || aEvent.Action == MotionEventActions.Move || aEvent.Action == MotionEventActions.Up)
			{
				Update();
			}
			// Returning false lets the SeekBar handle the touch as well, so the slider still
			// moves.
			return false;	// andere weiterschicken
		}

		#endregion
	}
}
