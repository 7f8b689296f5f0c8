/*
 * Names a list of Angebote_Preview items as a type of its own, with no added members.
 */
using System.Collections.Generic;

using Android.Locations;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Content;
using Android.Views;
using Android.Graphics;


namespace garmetec {
	public class Angebote_PreviewList : List<Angebote_Preview>
	{
	}
}
