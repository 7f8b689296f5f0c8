/*
 * Each test starts a simulated phone, opens list tabs by their position in the tab bar of
 * Activity00Google (0 LOCAL_BASED "Angebote", 1 TOP_DEAL, 2 FAVORITEN, 3 BENZIN, 4 NEWS, 5
 * SETTINGS) and checks what the list shows. Rows are checked by asking the list's adapter for
 * them. Server traffic is checked by counting the server log lines that contain "/app/angebote/".
 * One test changes the server's data and restores it.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using static garmetec.Activity00Google;

namespace garmetec.Tests;

public class ListTests
{
	/// <summary>Angebote rows: picture, title, distance or "Onlineshop", struck old price, alternate shading.</summary>
	[Fact]
	public void AngeboteTab_ShowsOfferRows()
	{
		using var phone = Phone.Start();
		// Index 0 is the LOCAL_BASED tab, captioned "Angebote".
		var offers = phone.OpenList(0);
		Assert.True(offers.Count >= 8, "first page");
		Assert.True(phone.Shown("listView1") && !phone.Shown("KeineAngebote"));
		var rows = Enumerable.Range(0, 3).Select(i => Row(phone, i)).ToList();
		Assert.NotNull(((ImageView)rows[0].FindViewById(Resource.Id.Angebote_PreviewImage)).Drawable);
		Assert.Equal("Bluetooth-Lautsprecher", RowText(rows[0], Resource.Id.Angebote_PreviewTitle));
		Assert.Equal("Onlineshop", RowText(rows[0], Resource.Id.Angebote_PreviewEntfernung));
		Assert.Equal("500 m entfernt", RowText(rows[2], Resource.Id.Angebote_PreviewEntfernung));
		var old = (TextView)rows[2].FindViewById(Resource.Id.Angebote_PreviewAlterPreis);
		Assert.Equal("3,99 €", old.Text);
		Assert.True(old.PaintFlags.HasFlag(PaintFlags.StrikeThruText));
		// Shading alternates with the row position: rows 0 and 2 share a background and row 1
		// differs.
		Assert.Equal(Background(rows[0]), Background(rows[2]));
		Assert.NotEqual(Background(rows[0]), Background(rows[1]));
	}

	/// <summary>Scrolling near the end loads the next page until a short page comes, each offer once; private offers are marked.</summary>
	[Fact]
	public void Scrolling_LoadsNextPagesUntilAShortPage()
	{
		using var phone = Phone.Start();
		var counts = new List<int> { phone.OpenList(0).Count };
		int requests = OfferRequests(phone).Count;
		while (counts.Count < 12)
		{
			// Scrolling to the last row loaded so far (for example row 7 of 8) is what asks for
			// the next page.
			phone.Device.Scroll("listView1", counts[^1] - 1);
			// If a page brings no new offers within 3 seconds, the loop ends. Otherwise the cap of
			// 12 counts bounds it.
			if (!phone.Until(() => phone.Offers().Count > counts[^1], 3000)) break;
			counts.Add(phone.Offers().Count);
		}
		Assert.True(counts.Count > 2, "pages: " + string.Join(",", counts));
		var offers = phone.Offers();
		// The count of distinct ids equals the count of offers, so no offer came twice across
		// pages.
		Assert.Equal(offers.Count, offers.Select(o => o.AngebotId).Distinct().Count());
		var pages = OfferRequests(phone).Skip(requests).ToList();
		// The last page request must be short: its log line has to end in "(0 offers)" up to "(3
		// offers)".
		Assert.Matches(@"\([0-3] offers\)$", pages[^1]);

		// Once the short page has come, scrolling to the end again must send no further request.
		phone.Device.Scroll("listView1", offers.Count - 1);
		phone.Device.RunQueued(500);
		Assert.Equal(requests + pages.Count, OfferRequests(phone).Count);

		// Offer 38 must show the private marker and the row before it must not.
		int priv = offers.FindIndex(o => o.AngebotId == 38);
		Assert.Equal(ViewStates.Visible, Row(phone, priv).FindViewById(Resource.Id.Angebote_PreviewPrivatImage).Visibility);
		Assert.Equal(ViewStates.Gone, Row(phone, priv - 1).FindViewById(Resource.Id.Angebote_PreviewPrivatImage).Visibility);
	}

	/// <summary>Top-Deal, News, Favoriten (the preset branch) and Benzin (the stored fuel type, closed station "closed").</summary>
	[Fact]
	public void OtherTabs_ListTheirOffers()
	{
		using var phone = Phone.Start();
		phone.WaitFor(() => phone.App.Favs.ContainsFiliale(1), "the preset favourite");

		var deals = phone.OpenList(1);
		Assert.NotEmpty(deals);
		// Each Top-Deal costs at most 70 % of its old price. For example, an old price of "3,99 €"
		// allows at most about 2.79.
		Assert.All(deals, o => Assert.True(Price(o.PreisText) <= 0.7 * Price(o.AlterPreisText), o.Title));

		var news = phone.OpenList(4);
		Assert.NotEmpty(news);
		Assert.All(news, o => Assert.Contains(o.AngebotId, new long[] { 8, 10, 15, 20, 25, 29, 32, 33, 34, 35 }));

		var favs = phone.OpenList(2);
		// The Favoriten list holds the preset branch 1. Scrolling to its end loads the rest, until
		// all ten offers are there.
		phone.Device.Scroll("listView1", favs.Count - 1);
		phone.WaitFor(() => phone.Offers().Count == 10, "branch 1's ten offers");
		Assert.All(phone.Offers(), o => Assert.Equal(1, o.AdressId));

		var petrol = phone.OpenList(3);
		Assert.All(petrol, o => Assert.Equal("Super", o.Title));
		// Station 23 is the closed one. Only its row may read "closed", and its price text is
		// checked in the row itself.
		int closed = petrol.FindIndex(o => o.AdressId == 23);
		Assert.Equal("closed", RowText(Row(phone, closed), Resource.Id.Angebote_PreviewPreis));
		Assert.DoesNotContain(petrol.Where(o => o.AdressId != 23), o => o.PreisText == "closed");
	}

	/// <summary>Without favourites the Favoriten tab shows the empty text instead of the list.</summary>
	[Fact]
	public void Favoriten_WithoutFavourites_ShowsTheEmptyText()
	{
		using var phone = Phone.Start();
		phone.WaitFor(() => phone.App.Favs.ContainsFiliale(1), "the preset favourite");
		phone.OpenList(2);
		// The first favourite opens its details with BtnFavorit checked. Tapping the button
		// unchecks it and drops branch 1, and back returns to the list.
		phone.Device.Item("listView1", 0);
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.Details, "the details");
		Assert.True(phone.View<CompoundButton>("BtnFavorit").Checked);
		phone.Device.Tap("BtnFavorit");
		phone.Device.Back();

		Assert.Empty(phone.OpenList(2));
		Assert.True(phone.Shown("KeineAngebote"));
		Assert.False(phone.Shown("listView1"));
	}

	/// <summary>Benzin leaves closed stations out when settings say so.</summary>
	[Fact]
	public void Benzin_FollowsTheClosedStationsSetting()
	{
		using var phone = Phone.Start();
		// Tab5 is the settings tab (TAB_ACTIONS index 5). The tap below flips the closed-stations
		// setting before Benzin is opened.
		phone.Device.Tap("Tab5");
		phone.Device.Tap("geschlossebne_tankstellen");
		var petrol = phone.OpenList(3);
		Assert.NotEmpty(petrol);
		Assert.DoesNotContain(petrol, o => o.AdressId == 23 || o.PreisText == "closed");
	}

	/// <summary>A new fix while the list shows searches again from there.</summary>
	[Fact]
	public void NewFix_SearchesAgainFromThere()
	{
		using var phone = Phone.Start();
		phone.OpenList(0);
		var before = Enumerable.Range(0, 8).Select(i => RowText(Row(phone, i), Resource.Id.Angebote_PreviewEntfernung)).ToList();
		int requests = OfferRequests(phone).Count;
		phone.Device.Location(52.40, 9.70);
		// The new search is recognised by the new fix's coordinates, written with eight decimals,
		// in the request line.
		phone.WaitFor(() => OfferRequests(phone).Skip(requests).Any(l => l.Contains(";0;8;52.40000000;9.70000000;")), "a search from the new fix");
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.Liste && phone.Offers().Count >= 8, "the new list");
		phone.Device.RunQueued(500);
		var after = Enumerable.Range(0, 8).Select(i => RowText(Row(phone, i), Resource.Id.Angebote_PreviewEntfernung)).ToList();
		Assert.NotEqual(before, after);
		// The 500 m row seen from the first fix must not appear in the new list.
		Assert.DoesNotContain("500 m entfernt", after);

		// Tab after tab, then the app closes: a fix afterwards starts no search.
		phone.OpenList(1);
		phone.OpenList(0);
		// After the app quits, a new fix must add no offer request to the log.
		phone.Device.Quit();
		int closed = OfferRequests(phone).Count;
		phone.Device.Location(52.41, 9.71);
		phone.Device.RunQueued(1000);
		Assert.Equal(closed, OfferRequests(phone).Count);
	}

	/// <summary>An offer exactly where the phone stands reads "50 m entfernt".</summary>
	[Fact]
	public void OfferAtThePhonesOwnPlace_Reads50mEntfernt()
	{
		const double lat = 52.370325504, lng = 9.738599424; // here the distance's cosine sum rounds above one
		string distance = null;
		Exception error = null;
		var server = new Phone().Server;
		// This moves address 1 onto the phone's place on the server. The finally block puts it
		// back, so other tests see the usual coordinates.
		server.Execute("UPDATE kunden_adressen SET Lat=$1, Lng=$2 WHERE ID=1", lat, lng);
		try
		{
			// On a thread of its own, so a list that never finishes its rows fails the test instead of holding it.
			var t = new Thread(() =>
			{
				try
				{
					using var phone = Phone.Start();
					phone.Device.Location(lat, lng);
					var offers = phone.OpenList(0);
					distance = RowText(Row(phone, offers.FindIndex(o => o.AdressId == 1)), Resource.Id.Angebote_PreviewEntfernung);
				}
				catch (Exception e) { error = e; }
			}) { IsBackground = true };
			t.Start();
			// The phone runs on its own thread, which gets at most 60 seconds. After that the test
			// fails on the join and does not hang.
			Assert.True(t.Join(60000), "the list hung on the distance");
		}
		finally { server.Execute("UPDATE kunden_adressen SET Lat=52.3771, Lng=9.7386 WHERE ID=1"); }
		Assert.Null(error);
		// A distance of zero must still read as "50 m entfernt".
		Assert.Equal("50 m entfernt", distance);
	}

	static List<string> OfferRequests(Phone phone) => phone.Server.Log.Where(l => l.Contains("/app/angebote/")).ToList();

	/// <summary>
	/// German prices are parsed by dropping " €" and the thousands dots and then turning the comma
	/// into a point. For example, "1.234,50 €" becomes "1234.50", which is 1234.5.
	/// </summary>
	static double Price(string text) => double.Parse(text.Replace(" €", "").Replace(".", "").Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);

	static View Row(Phone phone, int pos)
	{
		var list = phone.View<ListView>("listView1");
		// Passing null as the view to reuse makes the adapter build a fresh row for any position,
		// even one that is not scrolled into view.
		return list.Adapter.GetView(pos, null, list);
	}

	static string RowText(View row, int id) => ((TextView)row.FindViewById(id)).Text;

	// The stand-in keeps a row's background colour internal.
	static object Background(View row) => typeof(View).GetField("BackgroundColor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(row);
}
