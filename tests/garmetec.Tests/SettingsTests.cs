/*
 * These tests drive a simulated phone (Phone.Start) on the settings tab, Tab5, by tapping and
 * sliding views by id. They then check three things: the settings the app stores, what the same
 * views show after a Quit and Launch, and the request lines the test server logs. Each test
 * disposes its phone through using. The push tests read the stored registration id back through
 * MyPreferences. The first-start test runs under a German default thread culture and restores the
 * previous culture afterwards.
 */
using System.Globalization;
using Android.Widget;
using static garmetec.Activity00Google;

namespace garmetec.Tests;

public class SettingsTests
{
	/// <summary>Radius, fuel type and closed stations are stored, shown again after a restart, and the lists send the radius with their search.</summary>
	[Fact]
	public void Settings_AreStoredShownAfterRestartAndUsedBySearches()
	{
		using var phone = Phone.Start();
		phone.Device.Tap("Tab5");
		Assert.Equal("Suchen im Radius von 40 km", phone.Text("Settings_Umkreis_Text"));
		// Moving the slider to step 5 changes the caption from 40 km to 850 m, and step 5 is what
		// the app stores as SettingsUmkreisIndex.
		phone.Device.Slide("Settings_Umkreis_Slider", 5);
		Assert.Equal("Suchen im Radius von 850 m", phone.Text("Settings_Umkreis_Text"));
		phone.Device.Item("Spinner_Benzinarten", 2);
		phone.Device.Tap("geschlossebne_tankstellen");
		Assert.Equal(5, phone.App.SettingsUmkreisIndex);
		Assert.Equal("Diesel", phone.App.SettingsBenzinArt);
		Assert.False(phone.App.SettingsGeschlosseneTankstellen);

		// Quit followed by Launch restarts the app over the same stored preferences, so the
		// slider, spinner and checkbox must be filled again from storage.
		phone.Device.Quit();
		phone.Launch();
		phone.Device.Tap("Tab5");
		Assert.Equal(5, phone.View<SeekBar>("Settings_Umkreis_Slider").Progress);
		Assert.Equal("Suchen im Radius von 850 m", phone.Text("Settings_Umkreis_Text"));
		Assert.Equal(2, phone.View<Spinner>("Spinner_Benzinarten").SelectedItemPosition);
		Assert.False(phone.View<CompoundButton>("geschlossebne_tankstellen").Checked);

		// The log count taken before opening the list lets Skip ignore every request sent by
		// earlier steps.
		int requests = phone.Server.Log.Count;
		phone.OpenList(0);
		var search = phone.Server.Log.Skip(requests).First(l => l.Contains("angebote.PetrolStation=false"));
		// Field 6 of the semicolon-separated search line carries the radius in km; a comma is
		// turned into a point so either separator parses, and 850 m must come out as 0.85.
		Assert.Equal(0.85, double.Parse(search.Split(';')[6].Replace(',', '.'), CultureInfo.InvariantCulture));
	}

	/// <summary>Push on: registered, id stored, success alert, favourites sent with AppID and id; off: warning, id cleared.</summary>
	[Fact]
	public void PushNotifications_OnRegistersAndSendsTheFavourites_OffUnregisters()
	{
		using var phone = Phone.Start();
		// Waiting until FirstTime is cleared puts the preset favourites in place before push is
		// switched on.
		phone.WaitFor(() => !phone.App.Favs.FirstTime, "the preset");
		phone.Device.Tap("Tab5");
		phone.Device.Tap("Settings_FavoritNotify");
		phone.WaitFor(() => phone.Device.TopDialog?.Message?.Contains("erfolgreich") == true, "the success alert");
		string id = PushId();
		Assert.NotEqual("", id);
		Assert.True(phone.App.SettingsFavoritNotify);
		// The favourites line must carry the AppID followed by the push id that was just stored.
		phone.WaitFor(() => phone.Server.Log.Any(l => l.Contains($"/app/favoriten/ V2;6;A;{phone.App.AppID};{id};1;")), "favourites with AppID and push id");

		// The success alert is dismissed first, so the second tap reaches the toggle and switches
		// push off.
		phone.Device.Dialog("OK");
		phone.Device.Tap("Settings_FavoritNotify");
		Assert.Contains("Achtung", phone.Device.TopDialog.Message);
		// The id may be cleared after the warning appears, so the test polls instead of asserting
		// at once.
		phone.WaitFor(() => PushId() == "", "the id cleared");
		Assert.Contains(phone.Device.Records, r => r.StartsWith("push unregister"));
		Assert.False(phone.App.SettingsFavoritNotify);
	}

	/// <summary>A failed registration shows the error alert and turns the toggle back off.</summary>
	[Fact]
	public void PushNotifications_FailedRegistration_ShowsTheErrorAndTurnsTheToggleOff()
	{
		using var phone = Phone.Start();
		// Set before the tap, so the registration started by the toggle fails.
		phone.Device.PushRegistrationFails = true;
		phone.Device.Tap("Tab5");
		phone.Device.Tap("Settings_FavoritNotify");
		phone.WaitFor(() => phone.Device.TopDialog?.Message?.Contains("Fehler") == true, "the error alert");
		Assert.False(phone.View<CompoundButton>("Settings_FavoritNotify").Checked);
		Assert.False(phone.App.SettingsFavoritNotify);
	}

	/// <summary>First start on a German phone: preset favourites from the server (branch 1, AppID, FirstTime "no", coordinates with a decimal point); a later start asks no more.</summary>
	[Fact]
	public void FirstStart_StoresThePresetFavourite_LaterStartsDontAskAgain()
	{
		// The previous default culture is kept so the finally block can restore it and de-DE does
		// not leak into other tests.
		var culture = CultureInfo.DefaultThreadCurrentCulture;
		CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
		try { FirstStart(); }
		finally { CultureInfo.DefaultThreadCurrentCulture = culture; }
	}

	static void FirstStart()
	{
		using var phone = Phone.Start();
		phone.WaitFor(() => !phone.App.Favs.FirstTime && phone.App.Favs.ContainsFiliale(1), "the preset");
		// After the preset, the first-time flag is stored as "no", which is what stops later
		// starts from asking again.
		Assert.Equal("no", MyPreferences.GetString(MyConst.LABEL_FIRST_TIME, ""));
		phone.Device.Quit();

		int requests = phone.Server.Log.Count;
		phone.Launch();
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.Liste, "the start page");
		// Running queued work for 500 gives any preset request from the second start time to reach
		// the log before it is checked.
		phone.Device.RunQueued(500);
		string app = phone.App.AppID;
		// Even under de-DE, the preset request must write its coordinates with a decimal point,
		// and the server line must end with branch 1 and this AppID.
		Assert.Contains(phone.Server.Log, l => l.Contains("/app/favoritenpreset/ V2;6;52.37444400;9.73861100;A") && l.EndsWith($"(branch 1, AppID {app})"));
		var later = phone.Server.Log.Skip(requests).ToList();
		// Only the requests sent after the restart are checked: a TOP4 request with the AppID, and
		// no favoritenpreset request.
		Assert.Contains(later, l => l.Contains(";TOP4;" + app + " "));
		Assert.DoesNotContain(later, l => l.Contains("favoritenpreset"));
		Assert.True(phone.App.Favs.ContainsFiliale(1));
	}

	/// <summary>
	/// The empty default means "" stands for no registration id stored.
	/// </summary>
	static string PushId() => MyPreferences.GetString(MyConst.LABEL_PUSHREGISTRATIONID, "");
}
