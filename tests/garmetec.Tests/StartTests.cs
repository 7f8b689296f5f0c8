/*
 * These tests start the simulated phone and check the first-start fuel-type question and the ten
 * tab buttons, each with its screen, caption and selection state. They also cover back navigation
 * between list and details, and the "new" mark on offers that started after the app was last
 * closed. A test either answers the start dialog itself or lets Phone.Start answer it. State is
 * read through view ids, phone.App and the server log. The new-mark test edits offer 4 in the
 * server database and puts it back in finally.
 */
using System.Globalization;
using Android.Views;
using Android.Widget;
using static garmetec.Activity00Google;

namespace garmetec.Tests;

public class StartTests
{
	[Fact]
	public void FirstStart_ShowsTopFourAndAsksForTheFuelType_NeinStoresIt()
	{
		// With answerQuestion false, the fuel-type dialog stays open so the test can answer it
		// itself.
		using var phone = Phone.Start(answerQuestion: false);
		Assert.Equal("Benzinart einstellen", phone.Device.TopDialog.Title);
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.Liste && phone.Offers().Count == 4, "the start page");
		Assert.Equal("Top-Angebote", phone.Text("MainCaption"));
		// "Nein" keeps Super as the fuel type and marks the question answered, so no dialog
		// appears after the relaunch.
		phone.Device.Dialog("Nein");
		Assert.Equal("Super", phone.App.SettingsBenzinArt);
		phone.Device.Quit();

		phone.Launch();
		Assert.Null(phone.Device.TopDialog);
	}

	/// <summary>"Ja" on the fuel question opens the settings tab; the start page keeps every tab button inactive.</summary>
	[Fact]
	public void FirstStart_Ja_OpensTheSettingsTab()
	{
		using var phone = Phone.Start(answerQuestion: false);
		// SelectedTab returns -1 when no tab button is selected, which is the case on the start
		// page.
		Assert.Equal(-1, SelectedTab(phone));
		phone.Device.Dialog("Ja");
		Assert.Equal(TabAction.SETTINGS, phone.App.CurrentTabAction);
		Assert.True(phone.Shown("Settings"));
		Assert.Equal("Einstellungen", phone.Text("MainCaption"));
		Assert.Equal(5, SelectedTab(phone));
	}

	/// <summary>
	/// Entry i is the view shown by tab i; tabs 0 to 4 share listView1, which is why the loop below
	/// uses Distinct when it checks that the other screens are hidden.
	/// </summary>
	static readonly string[] Screens = { "listView1", "listView1", "listView1", "listView1", "listView1",
		"Settings", "mainpinsmaske", "listview_kategorien", "lin_maskesearch", "mAddView" };
	static readonly string[] Captions = { "Angebote", "Top-Deal", "Favoriten", "Benzin", "News", "Einstellungen", "Pins", "Kategorien", "Suche", "Add" };

	/// <summary>Each tab button shows its own screen and caption and is the only one selected.</summary>
	[Fact]
	public void EachTab_ShowsItsScreenAndCaption_OnlyItsButtonSelected()
	{
		using var phone = Phone.Start();
		phone.WaitFor(() => phone.App.Favs.ContainsFiliale(1), "the preset favourite");
		for (int tab = 0; tab < 10; tab++)
		{
			phone.Device.Tap("Tab" + tab);
			var screen = Screens[tab];
			// Waiting also for the end of Loading keeps the caption and selection checks from
			// running while the tab is still switching.
			phone.WaitFor(() => phone.Shown(screen) && phone.App.CurrentState != ActivityState.Loading, screen + " of tab " + tab);
			// The list mask must be visible exactly on tabs 0 to 4 and hidden on tabs 5 to 9.
			Assert.True(phone.Shown("MainAngebotMaske") == tab < 5, "list mask on tab " + tab);
			foreach (var other in Screens.Distinct().Where(s => s != screen))
				Assert.False(phone.Shown(other), other + " shown on tab " + tab);
			Assert.Equal(Captions[tab], phone.Text("MainCaption"));
			Assert.Equal(tab, SelectedTab(phone));
		}
	}

	/// <summary>Back key and back button lead from details to the list; back on a tab's screen closes the app.</summary>
	[Fact]
	public void Back_FromDetailsToTheList_OnTheTabScreenClosesTheApp()
	{
		using var phone = Phone.Start();
		phone.OpenList(0);
		// Both back routes are tried in turn, and each pass reopens the details of row 0 first.
		foreach (var back in new Action[] { phone.Device.Back, () => phone.Device.Tap("BtnBack") })
		{
			phone.Device.Item("listView1", 0);
			phone.WaitFor(() => phone.App.CurrentState == ActivityState.Details && phone.Shown("AngebotDetail"), "the details");
			Assert.True(phone.Shown("BtnBack"));
			back();
			Assert.Equal(ActivityState.Liste, phone.App.CurrentState);
			Assert.True(phone.Shown("listView1"));
			Assert.False(phone.Shown("AngebotDetail") || phone.Shown("BtnBack"));
		}
		// On the list screen itself, back finishes the app instead of navigating.
		phone.Device.Back();
		Assert.True(phone.Device.Finished);
	}

	/// <summary>Closing stores the time; an offer that started after it shows the "new" mark, older ones don't.</summary>
	[Fact]
	public void Closing_StoresTheTime_OffersStartedAfterItShowTheNewMark()
	{
		using var phone = Phone.Start();
		phone.Device.Quit();
		// Von is set one second after the closing time just stored by Quit, so offer 4 counts as
		// started after it.
		var von = DateTime.Now.AddSeconds(1);
		phone.Server.Execute("UPDATE angebote SET Von=$1 WHERE ID=4", von.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
		try
		{
			// Spinning until past Von plus a margin makes sure offer 4 has already started when
			// the app relaunches.
			SpinWait.SpinUntil(() => DateTime.Now > von.AddSeconds(1.1));
			phone.Launch();
			var offers = phone.OpenList(0);
			Assert.Equal(ViewStates.Visible, NewMark(phone, offers.FindIndex(o => o.AngebotId == 4)));
			Assert.Equal(ViewStates.Gone, NewMark(phone, offers.FindIndex(o => o.AngebotId == 5)));
		}
		finally
		{
			// Puts offer 4's start back to one day and one hour ago, so other tests see it as an
			// older offer.
			phone.Server.Execute("UPDATE angebote SET Von=strftime('%Y-%m-%dT%H:%M:00','now','localtime','-1 days','-1 hours') WHERE ID=4");
		}
	}

	static ViewStates NewMark(Phone phone, int pos)
	{
		var list = phone.View<ListView>("listView1");
		// Passing null as convertView makes the adapter build a fresh row for that position, whose
		// mark visibility can then be read.
		var row = list.Adapter.GetView(pos, null, list);
		return row.FindViewById(Resource.Id.Angebote_PreviewNewImage).Visibility;
	}

	static int SelectedTab(Phone phone)
	{
		// All ten tab buttons are checked; more than one selected fails the test, and none yields
		// -1.
		var selected = Enumerable.Range(0, 10).Where(i => phone.Device.Find("Tab" + i).Selected).ToList();
		Assert.True(selected.Count <= 1, "several tabs selected: " + string.Join(",", selected));
		return selected.Count == 0 ? -1 : selected[0];
	}
}
