/*
 * Drives the category list and the search mask of a simulated phone and checks them against the
 * offer ids and the query text that the test server logs. Names holds the eight category names in
 * the order the server delivers them. Search fills in text, category and radius, runs the query
 * and returns the found offer ids sorted, so the tests don't depend on list order. The spinner
 * only lists the server's categories after the category tab has been opened. Without that it
 * offers "alle" alone.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using static garmetec.Activity00Google;

namespace garmetec.Tests;

public class CategorySearchTests
{
	static readonly string[] Names = ["Lebensmittel & Backwaren", "Mode & Schuhe", "Essen & Trinken", "Technik & Elektro",
		"Gesundheit & Beauty", "Freizeit & Kultur", "Prospekte", "Neuigkeiten"];

	static void OpenCategories(Phone phone)
	{
		phone.Device.Tap("Tab7");
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.Maske && phone.Shown("listview_kategorien"), "the categories");
	}

	static string[] Spinner(Phone phone)
	{
		// Collects the label of each spinner entry in adapter order.
		var adapter = phone.Adapter<Kategorie>("SP_SucheKat");
		return Enumerable.Range(0, adapter.Count).Select(i => adapter.GetItem(i).Bezeichnung).ToArray();
	}

	static long[] Search(Phone phone, string text, int category, int radius, string caption)
	{
		phone.Device.Type("ET_SuchText", text);
		phone.Device.Item("SP_SucheKat", category);
		phone.Device.Slide("Seekbar_umkreis", radius);
		// The slider position sets the radius text before searching. Position 0 shows "50 m", 10
		// shows "3 km" and 18 shows "40 km".
		Assert.Equal("Suchen im Radius von " + caption, phone.Text("Seekbar_bereich"));
		phone.Device.Tap("ImageButton1123");
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.Liste, "the search result");
		// Lets queued work run before the offers are read from the list.
		phone.Device.RunQueued(500);
		return phone.Offers().Select(o => o.AngebotId).Order().ToArray();
	}

	/// <summary>Categories: the categories from the server under the partner header, each with name and icon; a tap lists its offers under its name.</summary>
	[Fact]
	public void Categories_ListedWithIcons_TapListsTheirOffers()
	{
		using var phone = Phone.Start();
		OpenCategories(phone);
		var list = phone.View<ListView>("listview_kategorien");
		// The list view counts one row more than there are categories, for the partner header. Its
		// adapter holds the categories alone.
		Assert.Equal(Names.Length + 1, list.Count);
		Assert.True(phone.Shown("IV_Partnerlogo"));
		Assert.NotNull(phone.Device.Find("TV_PartnerInfo"));
		Assert.False(phone.Shown("TV_PartnerInfo"));
		Assert.Equal(Names, Enumerable.Range(0, list.Adapter.Count).Select(i => phone.Adapter<Kategorie>("listview_kategorien").GetItem(i).Bezeichnung));
		for (int i = 0; i < Names.Length; i++)
		{
			// Builds each row fresh, without a view to reuse, so name and icon come from the
			// adapter's own binding.
			var row = list.Adapter.GetView(i, null, list);
			Assert.Equal(Names[i], row.FindViewById<TextView>(Resource.Id.KategorieText).Text);
			var icon = row.FindViewById<ImageView>(Resource.Id.KategorieBild);
			Assert.True(icon.Visibility == ViewStates.Visible && (icon.Drawable as BitmapDrawable)?.Bitmap != null, "icon of " + Names[i]);
		}

		// Position 2 of the list view is the second category, because the header takes position 0.
		// That is why the caption is Names[1] and the logged query has KategorieID=2.
		phone.Device.Item("listview_kategorien", 2);
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.Liste, "the offers of category 2");
		phone.Device.RunQueued(500);
		Assert.Equal(Names[1], phone.Text("MainCaption"));
		Assert.Equal([16, 17, 18, 19], phone.Offers().Select(o => o.AngebotId).Order());
		Assert.Contains(phone.Server.Log, l => l.Contains($";(angebote_seiten.KategorieID=2 and Art='A');{phone.App.AppID} -> 200"));
	}

	/// <summary>Search: text, category and radius find the matching offers within the radius.</summary>
	[Fact]
	public void Search_TextCategoryAndRadius_ListMatches()
	{
		using var phone = Phone.Start();
		OpenCategories(phone);
		phone.Device.Tap("Tab8");
		Assert.True(phone.Shown("lin_maskesearch"));
		// After the categories have loaded, the spinner offers "alle" first and then every
		// category.
		Assert.Equal(["alle", .. Names], Spinner(phone));
		Assert.Equal("Suchen im Radius von 40 km", phone.Text("Seekbar_bereich"));
		// Spinner entry 3 is "Essen & Trinken", and the logged condition uses KategorieId=3.
		// Slider position 10 is sent as a radius of 3.00.
		Assert.Equal([11, 12, 15], Search(phone, "pizza", 3, 10, "3 km"));
		Assert.Equal("Suche", phone.Text("MainCaption"));
		Assert.Contains(phone.Server.Log, l => l.Contains(";3.00;126;126;angebote.PetrolStation=false AND angebote.Suchworte like '%pizza%' AND KategorieId=3;"));
	}

	/// <summary>Search branches: a word no offer has shows KeineAngebote; an empty text searches all within the radius.</summary>
	[Fact]
	public void Search_NoMatchAndEmptyText()
	{
		using var phone = Phone.Start();
		phone.Device.Tap("Tab8");
		// This phone never opened the category tab, so the spinner has only "alle".
		Assert.Equal(["alle"], Spinner(phone));
		Assert.Empty(Search(phone, "d'oh", 0, 18, "40 km"));
		Assert.True(phone.Shown("KeineAngebote"));
		Assert.False(phone.Shown("listView1"));
		// The apostrophe is doubled in the logged condition. With category 0 the condition gets no
		// KategorieId part.
		Assert.Contains(phone.Server.Log, l => l.Contains(";40.00;126;126;angebote.PetrolStation=false AND angebote.Suchworte like '%d''oh%';") && l.Contains("-> 200"));

		phone.Device.Tap("Tab8");
		// An empty text adds no Suchworte condition. Only the 50 m radius, logged as 0.05, limits
		// the result.
		Assert.Equal([36, 37], Search(phone, "", 0, 0, "50 m"));
		Assert.False(phone.Shown("KeineAngebote"));
		Assert.Contains(phone.Server.Log, l => l.Contains($";0.05;126;126;angebote.PetrolStation=false;{phone.App.AppID} -> 200"));
	}
}
