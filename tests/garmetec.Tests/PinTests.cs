/*
 * Tests the pin wall and pin details: the two-column layout and paging, likes and dislikes,
 * comments, error pictures and zoom, all driven through Phone against the shared backend. Ready
 * starts the app at a chosen position and lets early offer pages settle, and Wall opens Tab6. Pins
 * and Comments read adapter items, while Row, RowText and RowHeight read rendered or freshly built
 * row views. Tests that change the pins table restore it in a finally block. SilentProxy stands in
 * for a server that accepts connections and never answers.
 */
using System.Text.RegularExpressions;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using static garmetec.Activity00Google;

namespace garmetec.Tests;

public class PinTests
{
	internal static Phone Ready(double lat = Phone.Lat, double lng = Phone.Lng)
	{
		var phone = Phone.Start();
		// Location is set only when it differs from the fix the device starts with.
		if (lat != Phone.Lat || lng != Phone.Lng) phone.Device.Location(lat, lng);
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.Liste, "the start page");
		phone.Device.RunQueued(1000); // an offer page arriving after a tab tap would take over that tab (Activity60Liste.AddAngebote)
		return phone;
	}

	internal static void Wall(Phone phone)
	{
		phone.Device.Tap("Tab6");
		// Waits for pins in the right column, not only for the state change, so the first page has
		// been placed.
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.PinListe && Pins(phone, "pinlist_right").Count > 0, "the pin wall");
	}

	internal static List<PinModel> Pins(Phone phone, string list)
	{
		var a = phone.Adapter<PinModel>(list);
		return Enumerable.Range(0, a.Count).Select(a.GetItem).ToList();
	}

	static View Row(Phone phone, string list, int pos)
	{
		var lv = phone.View<ListView>(list);
		// GetChildAt counts only visible children, so the adapter position is offset by
		// FirstVisiblePosition; a row scrolled out of view gives null.
		return lv.GetChildAt(pos - lv.FirstVisiblePosition);
	}

	static string RowText(Phone phone, string list, int pos, int id) => ((TextView)Row(phone, list, pos).FindViewById(id)).Text;

	internal static Android.Graphics.Bitmap Picture(View v) => ((v as ImageView)?.Drawable as BitmapDrawable)?.Bitmap;

	static int RowHeight(Phone phone, string list, int pos)
	{
		// A position of -1 means FindIndex did not find the pin in this column, so the pin was
		// placed in the other one.
		Assert.True(pos >= 0, "the pin belongs in " + list);
		var lv = phone.View<ListView>(list);
		var row = lv.Adapter.GetView(pos, null, lv);
		// The row is measured without limits and its space view's height is subtracted, leaving
		// the height of the content alone.
		int free = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
		row.Measure(free, free);
		return row.MeasuredHeight - row.FindViewById(Resource.Id.space).LayoutParameters.Height;
	}

	static List<PinComments> Comments(Phone phone)
	{
		var a = phone.Adapter<PinComments>("listViewComments");
		return Enumerable.Range(0, a.Count).Select(a.GetItem).ToList();
	}

	static PinModel OpenDetails(Phone phone, string list)
	{
		var pin = Pins(phone, list)[0];
		// Log entries from before the tap are skipped, so only a details request caused by this
		// tap counts.
		int before = phone.Server.Log.Count;
		phone.Device.Tap(list + "/0/pinPreviewImageButton");
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.PinDetails && Picture(phone.Device.Find("ImageZoom")) != null
			&& phone.Server.Log.Skip(before).Any(l => l.Contains($"/app/pindetails/ {pin.pinID};0;")), "the details of pin " + pin.pinID);
		// Lets the UI updates from the answers finish before the caller checks the screen.
		phone.Device.RunQueued();
		return pin;
	}

	/// <summary>Pins tab: rows with picture, texts and counts in two columns, each pin to the shorter one; scrolling asks for the next page.</summary>
	[Fact]
	public void PinsTab_ShowsPinsInTwoColumns_EachToTheShorter_ScrollingLoadsTheNextPage()
	{
		using var phone = Ready();
		int start = phone.Server.Log.Count;
		Wall(phone);
		// At least twelve pins means a second page arrived.
		phone.WaitFor(() => Pins(phone, "pinlist_left").Count + Pins(phone, "pinlist_right").Count >= 12, "the second page");
		phone.Device.RunQueued();
		Assert.True(phone.Shown("pinlist_left") && phone.Shown("pinlist_right"));
		Assert.False(phone.Shown("tv_keine_pins"));
		var left = Pins(phone, "pinlist_left");
		var right = Pins(phone, "pinlist_right");
		var pin = right[0];
		Assert.Equal(pin.title, RowText(phone, "pinlist_right", 0, Resource.Id.pinPreviewTitle));
		Assert.Equal(pin.description, RowText(phone, "pinlist_right", 0, Resource.Id.pinPreviewDescription));
		Assert.Equal(pin.likes.ToString(), RowText(phone, "pinlist_right", 0, Resource.Id.pinPreviewLikeText));
		Assert.Equal(pin.dislikes.ToString(), RowText(phone, "pinlist_right", 0, Resource.Id.pinPreviewDislikeText));
		// The preview picture in the first right row is 324 pixels wide.
		Assert.Equal(324, Picture(Row(phone, "pinlist_right", 0).FindViewById(Resource.Id.pinPreviewImageButton)).Width);

		// Pin ids are taken from the picture downloads in the order the server logged them since
		// the start.
		var arrived = phone.Server.Log.Skip(start).Select(l => Regex.Match(l, @"/pins/(\d+)\.jpg ->")).Where(m => m.Success)
			.Select(m => long.Parse(m.Groups[1].Value)).ToList();
		// Every downloaded picture belongs to a shown pin, and every shown pin has one download.
		Assert.Equal(left.Count + right.Count, arrived.Count);
		int hl = 0, hr = 0;
		foreach (var id in arrived)
		{
			// Replays the layout: a pin goes left while the left height is not greater than the
			// right, so ties go left. For example, with 0 and 0 the first pin goes left; once the
			// left column is 300 high and the right 0, the next goes right.
			if (hl <= hr)
				hl += RowHeight(phone, "pinlist_left", left.FindIndex(p => p.pinID == id));
			else
				hr += RowHeight(phone, "pinlist_right", right.FindIndex(p => p.pinID == id));
		}

		// The number of pins already shown must appear as the offset in the next page request.
		int shown = left.Count + right.Count, before = phone.Server.Log.Count;
		phone.Device.Scroll("pinlist_left", left.Count - 1);
		phone.WaitFor(() => phone.Server.Log.Skip(before).Any(l => l.Contains($"/app/getpins/ V1;6;{shown};4;")), "the next page");
	}

	/// <summary>A pin whose picture can't be read shows the error picture, also each time the wall loads again.</summary>
	[Fact]
	public void UnreadablePinPicture_ShowsTheErrorPicture_AfterEachLoad()
	{
		using var phone = Ready();
		Wall(phone);
		long id = Pins(phone, "pinlist_left")[0].pinID;
		// A single zero byte is not a readable image; the finally block resets the picture.
		phone.Server.Execute("UPDATE pins SET Bild=X'00' WHERE ID=$1", id);
		try
		{
			for (int i = 0; i < 2; i++)
			{
				int before = phone.Server.Log.Count;
				phone.Device.Tap("Tab6");
				// Each Tab6 tap must send a new request starting at offset 0.
				phone.WaitFor(() => phone.Server.Log.Skip(before).Any(l => l.Contains("/app/getpins/ V1;6;0;")), "the wall loading again");
				phone.WaitFor(() => phone.App.CurrentState == ActivityState.PinListe && Pins(phone, "pinlist_left").Count > 0, "the wall");
				phone.Device.RunQueued();
			}
		}
		finally { phone.Server.Execute("UPDATE pins SET Bild=NULL WHERE ID=$1", id); }
		var picture = Pins(phone, "pinlist_left").Concat(Pins(phone, "pinlist_right")).Single(p => p.pinID == id).myImageSmall;
		Assert.Equal((72, 72), (picture.Width, picture.Height)); // the error picture (the app's icon)
		// The error picture is still usable after the second load released the first load's
		// pictures.
		Assert.False(picture.Graphic.IsRecycled);
	}

	/// <summary>Like and dislike: the count goes up by one and the server stored the rating.</summary>
	[Fact]
	public void LikeAndDislike_CountGoesUp_AndTheServerStoresIt()
	{
		using var phone = Ready();
		Wall(phone);
		var pin = Pins(phone, "pinlist_left")[0];
		long likes = pin.likes, dislikes = pin.dislikes;

		phone.Device.Tap("pinlist_left/0/pinPreviewLikeButton");
		phone.Device.Tap("pinlist_left/0/pinPreviewDislikeButton");

		// Each tap raised its own counter by exactly one.
		Assert.Equal((likes + 1).ToString(), RowText(phone, "pinlist_left", 0, Resource.Id.pinPreviewLikeText));
		Assert.Equal((dislikes + 1).ToString(), RowText(phone, "pinlist_left", 0, Resource.Id.pinPreviewDislikeText));
		// The server log shows both ratings, True and False, answered true.
		Assert.Contains(phone.Server.Log, l => l.Contains($"/app/saverating/ {pin.pinID};True => true"));
		Assert.Contains(phone.Server.Log, l => l.Contains($"/app/saverating/ {pin.pinID};False => true"));
	}

	/// <summary>The server refuses a rating of a pin it no longer has and an empty comment: the toast "Fehler beim Speichern", nothing counted.</summary>
	[Fact]
	public void RefusedRatingOrComment_ToastsFehlerBeimSpeichern()
	{
		using var phone = Ready();
		Wall(phone);
		var pin = Pins(phone, "pinlist_left")[0];
		// Moving the pin's id makes the server no longer know the rated pin; the id is restored
		// right after the tap, so the details request later finds the pin.
		phone.Server.Execute("UPDATE pins SET ID=ID+1000000 WHERE ID=$1", pin.pinID);
		try { phone.Device.Tap("pinlist_left/0/pinPreviewLikeButton"); }
		finally { phone.Server.Execute("UPDATE pins SET ID=ID-1000000 WHERE ID=$1", pin.pinID + 1000000); }
		// The refused rating gives exactly one toast and no change to the like count.
		Assert.Equal(["Fehler beim Speichern"], phone.Device.Toasts);
		Assert.Equal(pin.likes.ToString(), RowText(phone, "pinlist_left", 0, Resource.Id.pinPreviewLikeText));

		OpenDetails(phone, "pinlist_left");
		int count = Comments(phone).Count;
		phone.Device.Tap("AddComment");
		// Sending without typing anything sends an empty comment.
		phone.Device.Tap("SendComment");
		phone.Device.RunQueued(500);
		// A second toast with the same text has appeared, and no comment was added.
		Assert.Equal(2, phone.Device.Toasts.Count(t => t == "Fehler beim Speichern"));
		Assert.Equal(count, Comments(phone).Count);
	}

	/// <summary>A pin's picture opens its details: the picture at the display width, the description, the comments newest first under their header, page by page.</summary>
	[Fact]
	public void TappingAPinPicture_ShowsItsDetails_CommentsNewestFirst_PageByPage()
	{
		using var phone = Ready(52.379, 9.742); // at pin 9, so pin 1 (7 comments) comes second: right/0
		Wall(phone);
		int before = phone.Server.Log.Count;
		var pin = OpenDetails(phone, "pinlist_right");
		// At this position the first right row holds pin 1.
		Assert.Equal(1, pin.pinID);

		var big = Picture(phone.Device.Find("ImageZoom"));
		// The big picture is 720 by 540.
		Assert.Equal((720, 540), (big.Width, big.Height));
		Assert.Equal(pin.description, phone.Text("PinTextView"));
		Assert.False(phone.Shown("mainpinsmaske"));
		var list = phone.View<ListView>("listViewComments");
		// The list has one more row than comments: the "Kommentare" header at the top.
		Assert.Equal(Comments(phone).Count + 1, list.Count);
		Assert.Equal("Kommentare", ((TextView)list.GetChildAt(0)).Text);

		// Seven comments need two pages, so the test waits for the second.
		phone.WaitFor(() => Comments(phone).Count >= 7, "the second page of comments");
		var times = Comments(phone).Select(c => c.datumUndZeit).ToList();
		Assert.Equal(times.OrderByDescending(t => t), times);
		// The two requests differ only in their middle field, 0 and then 4, one for each page.
		Assert.Contains(phone.Server.Log.Skip(before), l => l.Contains("/app/pindetails/ 1;0;4 "));
		Assert.Contains(phone.Server.Log.Skip(before), l => l.Contains("/app/pindetails/ 1;4;4 "));
	}

	/// <summary>A picture that can't be loaded: the details show with the error picture and the comments; back returns to the wall.</summary>
	[Fact]
	public void PictureFails_DetailsShowTheErrorPicture_BackReturnsToTheWall()
	{
		using var phone = Ready(52.379, 9.742); // pin 1 (7 comments) at right/0
		Wall(phone);
		var pin = Pins(phone, "pinlist_right")[0];
		// With the id moved, the picture request for the old id gets 404; the finally block moves
		// the id back.
		phone.Server.Execute("UPDATE pins SET ID=ID+1000000 WHERE ID=$1", pin.pinID);
		try
		{
			phone.Device.Tap("pinlist_right/0/pinPreviewImageButton");
			phone.WaitFor(() => phone.App.CurrentState == ActivityState.PinDetails && Comments(phone).Count > 0
				&& phone.Server.Log.Any(l => l.Contains($"/pins/{pin.pinID}.jpg ") && l.Contains("-> 404")), "the details without their picture");
			phone.Device.RunQueued();
		}
		finally { phone.Server.Execute("UPDATE pins SET ID=ID-1000000 WHERE ID=$1", pin.pinID + 1000000); }
		var big = Picture(phone.Device.Find("ImageZoom"));
		// The big view shows a picture the size of the app's error bitmap.
		Assert.Equal((phone.App.mErrorBitmap.Width, phone.App.mErrorBitmap.Height), (big.Width, big.Height));
		Assert.True(phone.Shown("ImageZoom") && phone.Shown("listViewComments"));
		Assert.Equal(pin.description, phone.Text("PinTextView"));

		phone.Device.Back();
		Assert.Equal(ActivityState.PinListe, phone.App.CurrentState);
		Assert.True(phone.Shown("pinlist_right"));
		// Leaving the details must not recycle the shared error bitmap.
		Assert.False(phone.App.mErrorBitmap.IsRecycled);
	}

	/// <summary>Writing a comment: text field and send button appear; sending stores it, hides the keyboard and reloads the list with it on top.</summary>
	[Fact]
	public void Comment_IsStored_AndTheListReloadsWithItOnTop()
	{
		using var phone = Ready();
		Wall(phone);
		var pin = OpenDetails(phone, "pinlist_left");
		phone.Device.Tap("AddComment");
		// Tapping AddComment replaces itself with the text field and the send button.
		Assert.True(phone.Shown("AddCommentTextEdit") && phone.Shown("SendComment"));
		Assert.False(phone.Shown("AddComment"));

		// A random suffix keeps the text unique on the shared server, so the top comment is surely
		// this one.
		string text = "Gesehen " + Guid.NewGuid().ToString("N")[..6];
		phone.Device.Type("AddCommentTextEdit", text);
		phone.Device.Tap("SendComment");

		// The reloaded list must show the new comment first.
		phone.WaitFor(() => Comments(phone).FirstOrDefault()?.kommentar == text, "the new comment on top");
		Assert.Contains(phone.Server.Log, l => l.Contains($"/app/savecomment/ {pin.pinID};{text};") && l.Contains("=> true"));
		Assert.True(phone.Shown("AddComment"));
		Assert.False(phone.Shown("AddCommentTextEdit"));
		// The device records the keyboard being hidden.
		Assert.Contains("keyboard hidden", phone.Device.Records);
	}

	/// <summary>A slow server doesn't hold the screen while a comment is sent: the form closes at once.</summary>
	[Fact]
	public void Comment_SlowServer_TheScreenDoesNotWait()
	{
		using var phone = Ready();
		Wall(phone);
		OpenDetails(phone, "pinlist_left");
		phone.Device.Tap("AddComment");
		phone.Device.Type("AddCommentTextEdit", "Langsam");
		var watch = System.Diagnostics.Stopwatch.StartNew();
		// For up to 4000 ms requests go to a port that never answers; the tap must return within
		// 2000 ms and close the form.
		using (new SilentProxy(4000))
			phone.Device.Tap("SendComment");
		Assert.True(watch.ElapsedMilliseconds < 2000, "the send button held the screen for " + watch.ElapsedMilliseconds + " ms");
		Assert.True(phone.Shown("AddComment"));
		Assert.False(phone.Shown("AddCommentTextEdit"));
	}

	/// <summary>Comments that arrive after the user went on to another tab leave that tab on the screen.</summary>
	[Fact]
	public void LateComments_LeaveTheTabTheUserWentTo()
	{
		using var phone = Ready();
		Wall(phone);
		var pin = Pins(phone, "pinlist_left")[0];
		int before = phone.Server.Log.Count;
		// The details request hangs until the using block ends, while Tab5 is tapped in the
		// meantime.
		using (new SilentProxy())
		{
			phone.Device.Tap("pinlist_left/0/pinPreviewImageButton");
			phone.Device.Tap("Tab5");
		}
		// Waits until the details request reaches the server after the proxy is gone.
		phone.WaitFor(() => phone.Server.Log.Skip(before).Any(l => l.Contains($"/app/pindetails/ {pin.pinID};0;")), "the late comments");
		phone.Device.RunQueued(500);
		// The late comments must leave the app on the Tab5 screen with Settings shown.
		Assert.Equal(ActivityState.Maske, phone.App.CurrentState);
		Assert.True(phone.Shown("Settings"));
	}

	/// <summary>Tapping the big picture zooms it full screen; back returns to the details, back again to the wall.</summary>
	[Fact]
	public void Zoom_ShowsThePictureFullScreen_BackReturnsToDetailsThenWall()
	{
		using var phone = Ready();
		Wall(phone);
		OpenDetails(phone, "pinlist_left");

		phone.Device.Tap("ImageZoom");
		// Zooming replaces the whole layout, so CanvasLayout is gone and the screen dump starts
		// with the zoom view.
		Assert.Null(phone.Device.Find("CanvasLayout"));
		Assert.StartsWith("MyZoomableImageView", phone.Device.Screen());

		phone.Device.Back();
		Assert.True(phone.Shown("ImageZoom"));
		Assert.Equal(ActivityState.PinDetails, phone.App.CurrentState);
		phone.Device.Tap("ImageZoom");
		Assert.StartsWith("MyZoomableImageView", phone.Device.Screen());
		phone.Device.Back();
		// After two rounds of zoom and back, the big picture is still not recycled.
		Assert.False(Picture(phone.Device.Find("ImageZoom")).IsRecycled);

		// BtnBack leads from the details to the wall.
		phone.Device.Tap("BtnBack");
		Assert.Equal(ActivityState.PinListe, phone.App.CurrentState);
		Assert.True(phone.Shown("pinlist_left"));
	}
}
