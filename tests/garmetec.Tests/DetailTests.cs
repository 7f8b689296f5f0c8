/*
 * Drives the offer details screen, its picture gallery, the provider page, the call, mail and map
 * buttons, favourites and sharing on a simulated device through Phone. Checks run against views,
 * recorded intents, dialogs and the request log of the backend that all tests share. Small static
 * helpers start the app, open list rows, read texts and bitmaps, and watch dialogs from a side
 * thread. Each test starts its own Phone and disposes it. Tests that change the backend's database
 * restore it in a finally block, so later tests see the same data.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Webkit;
using Android.Widget;
using static garmetec.Activity00Google;

namespace garmetec.Tests;

public class DetailTests
{
	/// <summary>
	/// Waits until the list shows exactly four offers and branch 1 is already a favourite, so row
	/// indexes and the favourite toggles start from a known state.
	/// </summary>
	static Phone StartPage()
	{
		var phone = Phone.Start();
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.Liste && phone.Offers().Count == 4 && phone.App.Favs.ContainsFiliale(1), "the start page and the preset favourite");
		return phone;
	}

	/// <summary>
	/// Taps a row of listView1 and blocks until the app reaches the details state; if that never
	/// happens, WaitFor fails the test with a screen dump.
	/// </summary>
	static void Open(Phone phone, int row)
	{
		phone.Device.Item("listView1", row);
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.Details, "the details of row " + row);
	}

	/// <summary>
	/// Checks the app state and that the named view is actually on screen; on failure the message
	/// includes the device's screen dump.
	/// </summary>
	static void State(Phone phone, ActivityState state, string shown)
	{
		Assert.Equal(state, phone.App.CurrentState);
		Assert.True(phone.Shown(shown), shown + " hidden\n" + phone.Device.Screen());
	}

	/// <summary>
	/// Reads the text of each id in order, so a whole group of labels can be compared as one array.
	/// </summary>
	static string[] Texts(Phone phone, params string[] ids) => ids.Select(phone.Text).ToArray();

	/// <summary>
	/// Returns null instead of throwing when the view is missing, is not an ImageView, or has no
	/// bitmap yet, so WaitFor conditions can poll it before a picture arrives.
	/// </summary>
	static Bitmap Bmp(object view) => ((view as ImageView)?.Drawable as BitmapDrawable)?.Bitmap;

	/// <summary>
	/// The intent the device recorded most recently; throws if none was recorded.
	/// </summary>
	static Intent LastIntent(Phone phone) => phone.Device.Intents.Last();

	// The gallery adapter's own download thread (MyThread.Started).
	static bool WorkerRuns(object adapter)
	{
		// Reads the private field mThread by reflection, so renaming that field or its Started
		// property breaks this helper only at run time.
		var worker = adapter.GetType().GetField("mThread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(adapter);
		return (bool)worker.GetType().GetProperty("Started").GetValue(worker);
	}

	/// <summary>The dialog messages shown while act runs (seen from another thread).</summary>
	static List<string> Watch(Phone phone, Action act)
	{
		// A progress dialog can open and close before act returns, so a side thread samples the
		// top dialog every millisecond and keeps each distinct message once.
		var seen = new List<string>();
		bool done = false;
		var t = new Thread(() =>
		{
			// Volatile access makes the loop see the flag that the calling thread sets in finally.
			while (!Volatile.Read(ref done))
			{
				if (phone.Device.TopDialog?.Message is string m && !seen.Contains(m)) seen.Add(m);
				Thread.Sleep(1);
			}
		});
		t.Start();
		// The finally block stops and joins the poller even when act throws, so no polling thread
		// outlives the test.
		try { act(); }
		finally { Volatile.Write(ref done, true); t.Join(); }
		return seen;
	}

	/// <summary>Details: "Laden ..." while loading, then the offer with pictures, prices, the HTML text, provider and favourite state; back to the list.</summary>
	[Fact]
	public void Details_ShowTheTappedOffer()
	{
		using var phone = Phone.Start();
		phone.WaitFor(() => phone.App.Favs.ContainsFiliale(1), "the preset favourite");
		var ids = phone.OpenList(0).Select(o => o.AngebotId).ToList();
		// Row 4 must hold offer 3; the expected texts below belong to that offer.
		Assert.Equal(3, ids[4]);
		// Watch catches the "Laden ..." message shown while the tap loads the details.
		Assert.Contains("Laden ...", Watch(phone, () => phone.Device.Item("listView1", 4)));
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.Details, "the details");
		// Once the details are on screen, the progress dialog must be gone.
		Assert.Null(phone.Device.TopDialog);
		Assert.Equal(["Erdbeertorte", "Ganze Torte, 12 Stück", "500 m entfernt", "22,90 €", "14,90 €", "-35 %", "Bäckerei Kornblume", "Georgstraße 10", "30159 Hannover"],
			Texts(phone, "AngeboteTitle", "AngeboteSubTitle", "AngeboteEntfernung", "AngeboteAlterPreis", "AngebotePreis", "AngeboteRabatt",
				"AngeboteAnbieterName", "AngeboteAnbieterStrasse", "AngeboteAnbieterOrt"));
		// The old price is drawn with a strike-through flag.
		Assert.True(phone.View<TextView>("AngeboteAlterPreis").PaintFlags.HasFlag(PaintFlags.StrikeThruText));
		// The HTML text is filled in after the other fields, so it is polled rather than read
		// once.
		phone.WaitFor(() => (phone.Device.Find("AngeboteText") as WebView)?.PlainText ==
			"Unsere Erdbeertorte\nMit frischen Erdbeeren und Sahne. Nur solange der Vorrat reicht.", "the offer text in AngeboteText");
		Assert.NotNull(Bmp(phone.Device.Find("BtnErstesAngebotBild")));
		// Only the first two of the four picture buttons are shown for this offer.
		Assert.Equal([true, true, false, false], new[] { 1, 2, 3, 4 }.Select(i => phone.Shown("BtnAngebot" + i)));
		Assert.NotNull(Bmp(phone.Device.Find("BtnAngebot2")));
		Assert.True(phone.View<ToggleButton>("BtnFavorit").Checked);
		Assert.True(phone.Shown("BtnAnbieter") && phone.Shown("BtnBack") && !phone.Shown("listView1"));

		// Shown twice within the text's 200 ms delay: the text stays in the details once.
		phone.App.ShowAngebotDetails(phone.App.Preview);
		phone.App.ShowAngebotDetails(phone.App.Preview);
		// Runs the delayed work queued by both ShowAngebotDetails calls before the visibility
		// check.
		phone.Device.RunQueued();
		Assert.True(phone.Shown("AngeboteText"));

		phone.Device.Back();
		State(phone, ActivityState.Liste, "listView1");
		// Back restores the same offers in the same order as before the details were opened.
		Assert.Equal(ids, phone.Offers().Select(o => o.AngebotId));
	}

	/// <summary>Online shop: the address opens the shop (others open nothing); fuel: no provider button; private: no street/town.</summary>
	[Fact]
	public void Details_ShopFuelAndPrivateOffers()
	{
		using var phone = Phone.Start();
		phone.OpenList(0);
		Open(phone, 0);
		// Row 0 of tab 0 is an online shop: the distance field says "Onlineshop" and the street
		// field holds a web address.
		Assert.Equal(["Onlineshop", "Shop Example", "www.shop.example"], Texts(phone, "AngeboteEntfernung", "AngeboteAnbieterName", "AngeboteAnbieterStrasse"));
		int n = phone.Device.Intents.Count;
		phone.Device.Tap("AngeboteAnbieterStrasse");
		// Tapping the address records exactly one new intent.
		Assert.Equal(n + 1, phone.Device.Intents.Count);
		Assert.Equal("android.intent.action.VIEW data=http://www.shop.example", LastIntent(phone).ToString());
		phone.Device.Back();
		// Gives the shop address a path on the shared server to check that the path survives into
		// the intent; the finally block restores the address for other tests.
		phone.Server.Execute("UPDATE kunden_adressen SET Strasse='www.shop.example/Sommer-Aktion' WHERE ID=0");
		try
		{
			// The list is opened again so the changed address is fetched.
			phone.OpenList(0);
			Open(phone, 0);
			phone.Device.Tap("AngeboteAnbieterStrasse");
			Assert.Equal("android.intent.action.VIEW data=http://www.shop.example/Sommer-Aktion", LastIntent(phone).ToString());
		}
		finally { phone.Server.Execute("UPDATE kunden_adressen SET Strasse='www.shop.example' WHERE ID=0"); }
		phone.Device.Back();
		// Row 2 is not an online shop, so tapping its street must record no intent.
		Open(phone, 2);
		int before = phone.Device.Intents.Count;
		phone.Device.Tap("AngeboteAnbieterStrasse");
		Assert.Equal(before, phone.Device.Intents.Count);

		// For the offer at row 0 of tab 3, the details hide the provider button.
		phone.OpenList(3);
		Open(phone, 0);
		Assert.Equal("Super", phone.Text("AngeboteTitle"));
		Assert.False(phone.Shown("BtnAnbieter"));

		// A search on Tab8 must yield exactly one offer, from a private provider; its street and
		// town stay empty both in the details and on the provider page.
		phone.Device.Tap("Tab8");
		phone.Device.Type("ET_SuchText", "gebraucht");
		phone.Device.Tap("ImageButton1123");
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.Liste && phone.Offers().Count == 1, "offer 38");
		Open(phone, 0);
		Assert.Equal(["Fahrrad 28 Zoll", "Privatanbieter", "", ""], Texts(phone, "AngeboteTitle", "AngeboteAnbieterName", "AngeboteAnbieterStrasse", "AngeboteAnbieterOrt"));
		phone.Device.Tap("BtnAnbieter");
		Assert.Equal(["Privatanbieter", "", ""], Texts(phone, "AnbieterInfoName1", "AnbieterInfoStrasse", "AnbieterInfoOrt"));
	}

	/// <summary>Details that can't be read leave the list as it was and close the progress dialog; once readable they open.</summary>
	[Fact]
	public void Details_UnreadableAnswer_LeavesTheList()
	{
		using var phone = Phone.Start();
		var ids = phone.OpenList(0).Select(o => o.AngebotId).ToList();
		// Row 3 holds offer 2, the offer whose text is made oversized.
		Assert.Equal(2, ids[3]);
		// A 70000-character text makes the details answer unreadable for the app; the finally
		// block sets the text back to NULL.
		phone.Server.Execute("UPDATE angebote SET Text=$1 WHERE ID=2", new string('x', 70000));
		try
		{
			Assert.Contains("Laden ...", Watch(phone, () => phone.Device.Item("listView1", 3)));
			// Waits until the server has logged the details request for offer 2 from this app's
			// id, so the failure has happened before the checks.
			phone.WaitFor(() => phone.Server.Log.Any(l => l.Contains("/details/ V3;6;2;1;") && l.Contains(phone.App.AppID)), "the details request");
			// Lets queued UI work run for up to 500 ms so the error handling can close the dialog.
			phone.Device.RunQueued(500);
			Assert.Null(phone.Device.TopDialog);
			State(phone, ActivityState.Liste, "listView1");
			Assert.Equal(ids, phone.Offers().Select(o => o.AngebotId));
		}
		finally { phone.Server.Execute("UPDATE angebote SET Text=NULL WHERE ID=2"); }
		// With the text reset, the same row opens normally.
		Open(phone, 3);
		Assert.Equal("Butter-Croissant", phone.Text("AngeboteTitle"));
	}

	/// <summary>Gallery: a picture opens the gallery at its index (preview + detail pictures); loading picture, then download or error picture; back to details.</summary>
	[Fact]
	public void Gallery_ShowsTheOfferPictures()
	{
		using var phone = Phone.Start();
		phone.OpenList(0);
		Open(phone, 2);
		// Row 2 is offer 1, whose picture count is changed below.
		Assert.Equal(1, phone.App.Preview.AngebotId);
		// With this picture count the gallery asks for a picture that the server answers with 404,
		// as the log check below shows; the finally block restores the count.
		phone.Server.Execute("UPDATE angebote SET Bilder=1 WHERE ID=1");
		try
		{
			var gallery = phone.View<Gallery>("GalleryAngebote");
			phone.Device.Tap("BtnAngebot2");
			State(phone, ActivityState.Gallery, "GalleryAngebote");
			Assert.False(phone.Shown("AngeboteTitle"));
			// Three items, the preview plus detail pictures; tapping BtnAngebot2 selects index 2.
			Assert.Equal((3, 2), (gallery.Count, gallery.SelectedItemPosition));
			var app = phone.App;
			// GetView is called directly to get a view for a position that may not be on screen.
			var last = gallery.Adapter.GetView(2, null, gallery);
			phone.WaitFor(() => Bmp(last) == app.mErrorBitmap, "the error picture for the missing picture 2");
			var first = gallery.Adapter.GetView(0, null, gallery);
			// Before its download finishes, the first item shows the shared loading bitmap.
			Assert.Same(app.mLoadingBitmap, Bmp(first));
			// The downloaded preview is recognised by its 320-pixel width.
			phone.WaitFor(() => Bmp(first) is { Width: 320 } b && b != app.mErrorBitmap, "the downloaded preview picture");
			Assert.Contains(phone.Server.Log, l => l.StartsWith("GET www.offers-app.example/img/offer/1/2.png") && l.Contains("-> 404"));
			phone.Device.Back();
			State(phone, ActivityState.Details, "AngeboteTitle");
			Assert.False(phone.Shown("GalleryAngebote"));

			// Opened again: the old pictures' worker ends, the shared loading and error pictures stay.
			var old = gallery.Adapter;
			// Opening the gallery again creates a new adapter.
			phone.Device.Tap("BtnAngebot2");
			Assert.NotSame(old, gallery.Adapter);
			// The old adapter's download thread must stop.
			phone.WaitFor(() => !WorkerRuns(old), "the old gallery worker to end");
			// The loading and error bitmaps are shared, so they must survive while the old
			// adapter's downloaded bitmap is recycled.
			Assert.False(app.mErrorBitmap.IsRecycled || app.mLoadingBitmap.IsRecycled);
			Assert.True(Bmp(first).IsRecycled);
		}
		finally { phone.Server.Execute("UPDATE angebote SET Bilder=2 WHERE ID=1"); }
	}

	/// <summary>Provider page: the provider page with its texts, logo, HTML texts, call/mail buttons as the data allows and its favourite state; back to details.</summary>
	[Fact]
	public void ProviderPage_ShowsTheProvider()
	{
		using var phone = StartPage();
		// The provider of row 3 is opened from the details page.
		Open(phone, 3);
		phone.Device.Tap("BtnAnbieter");
		State(phone, ActivityState.Anbieter, "AnbieterInfo");
		Assert.False(phone.Shown("AngebotDetail"));
		Assert.Equal(["Bäckerei Kornblume", "Backstube seit 1921", "Georgstraße 10", "30159 Hannover", "500 m entfernt"],
			Texts(phone, "AnbieterInfoName1", "AnbieterInfoName2", "AnbieterInfoStrasse", "AnbieterInfoOrt", "AnbieterInfoEntfernung"));
		Assert.NotNull(Bmp(phone.Device.Find("AnbieterInfoLogo")));
		Assert.Equal("Handwerkliches Brot und Gebäck aus Hannover.", phone.View<WebView>("AnbieterBeschreibung").PlainText);
		Assert.Equal("Mo-Sa 06:30-19:00\nSo 08:00-12:00", phone.View<WebView>("AnbieterOeffnungszeiten").PlainText);
		// The provider's own favourite toggle is off, even though the preset favourite is a
		// branch.
		Assert.False(phone.View<ToggleButton>("Favorit").Checked);
		phone.Device.Back();
		State(phone, ActivityState.Details, "AngebotDetail");
		Assert.False(phone.Shown("AnbieterInfo"));
		// Returns from the details to the list for the loop below.
		phone.Device.Back();

		// offer 22: phone but no mail; offer 30: mail but no phone
		foreach (var (row, call) in new[] { (0, true), (1, false), (3, true) })
		{
			// Each tuple gives a row and whether a phone number is offered; a mail button is
			// expected for every row except 0.
			Open(phone, row);
			// The details page and the provider page must show the same call and mail buttons.
			Assert.Equal((call, row != 0), (phone.Shown("BtnAnrufen"), phone.Shown("BtnMailen")));
			phone.Device.Tap("BtnAnbieter");
			Assert.Equal((call, row != 0), (phone.Shown("Anruf"), phone.Shown("Mail")));
			// Two backs lead from the provider page to the details and then to the list, so the
			// next iteration opens its row from the list.
			phone.Device.Back();
			phone.Device.Back();
		}
	}

	/// <summary>Buttons: call asks with the digits and calls on "Ja"; mail and feedback send through a chooser; the map opens geo:.</summary>
	[Fact]
	public void Buttons_StartTheirIntents()
	{
		using var phone = StartPage();
		Open(phone, 3);
		// "Nein" must record no intent and "Ja" exactly one, each time after a confirmation dialog
		// with the number.
		foreach (var answer in new[] { "Nein", "Ja" })
		{
			int n = phone.Device.Intents.Count;
			phone.Device.Tap("BtnAnrufen");
			Assert.Equal(("Anrufen", "Wollen Sie die folgende Nummer wirklich anrufen: 0511123450 ?"), (phone.Device.TopDialog.Title, phone.Device.TopDialog.Message));
			phone.Device.Dialog(answer);
			Assert.Null(phone.Device.TopDialog);
			Assert.Equal(answer == "Ja" ? n + 1 : n, phone.Device.Intents.Count);
		}
		// The number is dialled as a tel: URI in a CALL intent.
		Assert.Equal("android.intent.action.CALL data=tel:0511123450", LastIntent(phone).ToString());

		// The expected body uses CRLF line ends, with a line holding a single space between the
		// offer lines and the provider lines.
		const string text = "Laugenbrezel\r\n3 Stück\r\n \r\nBäckerei Kornblume\r\nGeorgstraße 10\r\n30159 Hannover\r\n";
		// Both buttons send the same body under different subjects.
		foreach (var (button, subject) in new[] { ("BtnMailen", "VelteVan: Laugenbrezel"), ("BtnFeedback", "An die Geschäftsleitung - VelteVan Kundenmitteilung") })
		{
			phone.Device.Tap(button);
			var chooser = LastIntent(phone);
			Assert.Equal(Intent.ActionChooser, chooser.Action);
			// The send intent itself travels inside the chooser's ExtraIntent.
			var mail = chooser.GetExtra<Intent>(Intent.ExtraIntent);
			Assert.Equal((Intent.ActionSend, "message/rfc822", subject, text), (mail.Action, mail.Type, mail.GetStringExtra(Intent.ExtraSubject), mail.GetStringExtra(Intent.ExtraText)));
			Assert.Equal(["info@kornblume.example"], mail.GetExtra<string[]>(Intent.ExtraEmail));
		}
		phone.Device.Tap("btnShowMap");
		var map = LastIntent(phone);
		Assert.Equal(Intent.ActionView, map.Action);
		// Only the first four decimals of each coordinate are fixed, so later digits may vary; the
		// query is form-encoded, with spaces as + and other characters percent-escaped.
		Assert.Matches(@"^geo:52\.3771\d*,9\.7386\d*\?q=30159\+Hannover%2C\+Georgstra%C3%9Fe\+10$", map.Data.ToString());
	}

	/// <summary>Favourites: branch and provider toggles store and send the favourites (warning while push is off); the Favoriten tab lists their offers.</summary>
	[Fact]
	public void Favourites_TogglesStoreSendAndList()
	{
		using var phone = StartPage();
		const string warning = "Achtung, Push Nachrichten deaktiviert! Bitte aktivieren um immer aktuell informiert zu sein.";
		Open(phone, 3);
		// Removing the preset favourite branch shows no warning and leaves the stored branch list
		// empty.
		phone.Device.Tap("BtnFavorit");
		Assert.False(phone.View<ToggleButton>("BtnFavorit").Checked);
		Assert.Null(phone.Device.TopDialog);
		Assert.Equal("", MyPreferences.GetString("FavoritenFilialen", "?"));
		phone.Device.Back();

		Open(phone, 1);
		// Adding a favourite while push is off shows the warning, which must be dismissed before
		// the next tap.
		phone.Device.Tap("BtnFavorit");
		Assert.Equal(warning, phone.Device.TopDialog?.Message);
		phone.Device.Dialog("OK");
		phone.Device.Back();
		Open(phone, 0);
		phone.Device.Tap("BtnAnbieter");
		// On the provider page the toggle is the one named Favorit, not BtnFavorit.
		phone.Device.Tap("Favorit");
		Assert.Equal(warning, phone.Device.TopDialog?.Message);
		phone.Device.Dialog("OK");
		// One branch and one provider remain, stored as their ids.
		Assert.Equal(("10", "4"), (MyPreferences.GetString("FavoritenFilialen", ""), MyPreferences.GetString("FavoritenAnbieter", "")));
		string app = phone.App.AppID;
		// Waits until the server log shows this app's favourites request answered with 200.
		phone.WaitFor(() => phone.Server.Log.Any(l => l.Contains($"/app/favoriten/ V2;6;A;{app};;10;4 -> 200")), "the favourites on the server");

		phone.OpenList(2);
		// The offers are sorted before comparing, so only the set of favourite offers is checked,
		// not their order.
		Assert.Equal([21, 22, 23, 24, 25, 30, 31, 32], phone.Offers().Select(o => o.AngebotId).Order());
	}

	/// <summary>Sharing: the Facebook button signs in, posts title, subtitle, link and picture and confirms; a second share keeps the session.</summary>
	[Fact]
	public void Share_PostsTheOfferOnFacebook()
	{
		using var phone = StartPage();
		Open(phone, 3);
		// Two shares in a row, each ending in a confirmation dialog that must be dismissed.
		for (int i = 0; i < 2; i++)
		{
			phone.Device.Tap("BtnFacebook");
			phone.WaitFor(() => phone.Device.TopDialog != null, "the share confirmation");
			Assert.Equal("Facebook: Das Angebot wurde geteilt...", phone.Device.TopDialog.Message);
			phone.Device.Dialog("OK");
		}
		const string post = "facebook POST me/feed name=DieLeipzigApp caption=Laugenbrezel description=3 Stück link=http://www.facebook.example/kornblume picture=http://www.offers-app.example/img/offer/7/0.png";
		// Both posts are recorded with the same content.
		Assert.Equal(2, phone.Device.Records.Count(r => r == post));
		// Only one sign-in is recorded, so the second share reuses the session.
		Assert.Single(phone.Device.Records, r => r.StartsWith("facebook authorize"));
	}
}
