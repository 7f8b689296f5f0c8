/*
 * Drives the app's add-pin flow through a simulated phone and checks both the screen and the log
 * of the test server. Each test starts its own phone. Most tests go through Form, which opens the
 * add tab and delivers a 1600×1200 camera photo. Uploads are matched in the server log by the
 * title that Saved builds into a savepin line, so each title carries a random six-character id.
 * One test points the process-wide default web proxy at a closed port and restores it in a finally
 * block, so later requests are not affected.
 */
using System.Net;
using Android.Provider;
using SkiaSharp;
using static garmetec.Activity00Google;

namespace garmetec.Tests;

public class AddPinTests
{
	/// <summary>
	/// Writes a plain steel-blue picture of w×h pixels into the phone's data directory and returns
	/// its path. The format follows the name: PNG for a ".png" suffix, otherwise JPEG at quality
	/// 90.
	/// </summary>
	static string Image(Phone phone, string name, int w, int h)
	{
		using var bmp = new SKBitmap(w, h);
		bmp.Erase(SKColors.SteelBlue);
		using var img = SKImage.FromBitmap(bmp);
		using var data = img.Encode(name.EndsWith(".png") ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 90);
		var path = Path.Combine(phone.DataDir, name);
		File.WriteAllBytes(path, data.ToArray());
		return path;
	}

	/// <summary>
	/// Reads the pixel size of the bitmap shown by the view with this id, as a (width, height)
	/// pair.
	/// </summary>
	static (int, int) Size(Phone phone, string id)
	{
		var bm = PinTests.Picture(phone.Device.Find(id));
		return (bm.Width, bm.Height);
	}

	/// <summary>
	/// Goes through the picker's camera entry and answers it with a 1600×1200 JPEG, the size the
	/// scaling assertions below start from.
	/// </summary>
	static void TakePhoto(Phone phone)
	{
		phone.Device.Tap("mAddButton");
		phone.Device.Dialog("Kamera");
		phone.Device.Picture(Image(phone, "foto.jpg", 1600, 1200));
	}

	/// <summary>
	/// The caller owns the returned phone and disposes it. The screen dump is the assertion
	/// message, so a failure shows where the flow stopped.
	/// </summary>
	static Phone Form(bool withFix = true)
	{
		var phone = Phone.Start(withFix: withFix);
		phone.Device.Tap("Tab9");
		TakePhoto(phone);
		Assert.True(phone.Shown("mAddPinView"), phone.Device.Screen());
		return phone;
	}

	/// <summary>
	/// Clearing the field first keeps a leftover text that already equals place from ending the
	/// wait before the new search has answered.
	/// </summary>
	static void Search(Phone phone, double lat, double lng, string place)
	{
		phone.Device.Location(lat, lng);
		phone.Device.Type("mSearchLocationText", "");
		phone.Device.Tap("mSearchLocationButton");
		phone.WaitFor(() => phone.Text("mSearchLocationText") == place, place);
	}

	/// <summary>
	/// Returns null when the server logged no savepin request for this title. The trailing ';'
	/// keeps one title from matching a longer one that starts with it.
	/// </summary>
	static string Saved(Phone phone, string title) =>
		phone.Server.Log.FirstOrDefault(l => l.Contains("/app/savepin/ V1;6;" + title + ";"));

	/// <summary>Add tab: the picture button offers gallery and camera; either picture opens the form with it at the display width; a cancelled camera stays.</summary>
	[Fact]
	public void Picture_FromCameraOrGallery_OpensTheFormScaledToTheDisplayWidth()
	{
		using var phone = Phone.Start();
		phone.Device.Tap("Tab9");
		Assert.True(phone.Shown("mAddView"));
		phone.Device.Tap("mAddButton");
		Assert.Equal("Bild wählen", phone.Device.TopDialog.Title);
		Assert.Contains("item 0: Galerie | item 1: Kamera", phone.Device.TopDialog.ToString());
		phone.Device.Dialog("Kamera");
		// Backing out of the capture intent stands for a cancelled camera: the add view must stay
		// and no form may open.
		Assert.Equal(MediaStore.ActionImageCapture, phone.Device.Intents.Last().Action);
		phone.Device.Back();
		Assert.True(phone.Shown("mAddView"));
		Assert.False(phone.Shown("mAddPinView"));

		TakePhoto(phone);
		Assert.Equal(ActivityState.AddPin, phone.App.CurrentState);
		Assert.False(phone.Shown("mAddView"));
		Assert.True(phone.Shown("mAddPinView"));
		// The 1600×1200 photo is scaled to the display width of 720, keeping its 4:3 ratio: 1200 ×
		// 720 / 1600 = 540.
		Assert.Equal((720, 540), Size(phone, "mAddPinImage"));

		phone.Device.Back();
		phone.Device.Tap("mAddButton");
		phone.Device.Dialog("Galerie");
		phone.Device.Picture(Image(phone, "bild.png", 300, 500));
		Assert.True(phone.Shown("mAddPinView"));
		// A smaller gallery picture is scaled up as well: 300×500 becomes 720×1200, a factor of
		// 2.4.
		Assert.Equal((720, 1200), Size(phone, "mAddPinImage"));
	}

	/// <summary>Place: search finds the Geocoder's place for the current fix ("Nicht gefunden" without a fix or a place); finish stores it in the pin.</summary>
	[Fact]
	public void Place_SearchFindsThePlaceOfTheFix_FinishStoresIt()
	{
		// Started without a location fix, so the first search has no position to look up.
		using var phone = Form(withFix: false);
		phone.Device.Tap("mAddPinLocation");
		Assert.Equal(ActivityState.AddLocation, phone.App.CurrentState);
		Assert.True(phone.Shown("mAddLocationView"));
		Assert.False(phone.Shown("mAddPinView"));

		phone.Device.Tap("mSearchLocationButton");
		Assert.Equal("Nicht gefunden", phone.Text("mSearchLocationText"));
		// A fix the geocoder has no place for gives the same "Nicht gefunden" as no fix at all.
		Search(phone, 48.14, 11.58, "Nicht gefunden");
		Search(phone, 52.4394, 9.74, "Langenhagen");
		Assert.Equal("Langenhagen", phone.Text("mLocationText"));

		phone.Device.Tap("mFinishButton");
		Assert.True(phone.Shown("mAddPinView"));
		var pin = phone.App.PinData;
		// The found place and the coordinates of the fix end up in the pin data once the place
		// screen is finished.
		Assert.Equal(("Langenhagen", 52.4394, 9.74), (pin.locationName, pin.lat, pin.lng));
	}

	/// <summary>Saving with fields missing names them in an alert and uploads nothing.</summary>
	[Fact]
	public void Save_WithFieldsMissing_NamesThem_AndUploadsNothing()
	{
		using var phone = Form();
		phone.Device.Type("mAddPinTitle", "Nur Titel");
		phone.Device.Tap("mAddPinButton");
		// The message names every empty field and ends with a space.
		Assert.Equal("Folgende Daten fehlen: Beschreibung ", phone.Device.TopDialog.Message);
		phone.Device.Dialog("OK");
		phone.Device.Type("mAddPinTitle", "");
		phone.Device.Type("mAddPinDescription", "Nur Beschreibung");
		phone.Device.Tap("mAddPinButton");
		Assert.Equal("Folgende Daten fehlen: Titel ", phone.Device.TopDialog.Message);
		Assert.DoesNotContain(phone.Server.Log, l => l.Contains("Nur Beschreibung"));
	}

	/// <summary>A complete form is uploaded with its place, emptied, the keyboard hidden, "Speichern erfolgreich"; the pin wall then shows the pin (a ';' in the title, the field separator, as ',').</summary>
	[Fact]
	public void Save_Complete_UploadsThePin_AndTheWallShowsIt()
	{
		using var phone = Form();
		phone.Device.Tap("mAddPinLocation");
		Search(phone, 52.4394, 9.74, "Langenhagen");
		phone.Device.Tap("mFinishButton");
		// The typed title contains ';', the field separator of the upload, and is expected back
		// with ',' in its place.
		string id = Guid.NewGuid().ToString("N")[..6], title = "Neu, " + id;
		phone.Device.Type("mAddPinTitle", "Neu; " + id);
		phone.Device.Type("mAddPinDescription", "Mit Bild und Ort");
		phone.Device.Tap("mAddPinButton");

		phone.WaitFor(() => phone.Device.TopDialog?.Message == "Speichern erfolgreich", "the upload");
		// Coordinates are sent with eight decimals, so 52.4394 becomes 52.43940000.
		Assert.Contains(";Mit Bild und Ort;Langenhagen;52.43940000;9.74000000;", Saved(phone, title));
		Assert.Contains("=> true", Saved(phone, title));
		Assert.Equal("", phone.Text("mAddPinTitle"));
		Assert.Equal("", phone.Text("mAddPinDescription"));
		Assert.Contains("keyboard hidden", phone.Device.Records);
		phone.Device.Dialog("OK");
		Assert.True(phone.Shown("mAddView"));

		PinTests.Wall(phone);
		var pin = PinTests.Pins(phone, "pinlist_left")[0];
		Assert.Equal((title, "Langenhagen"), (pin.title, pin.locationName));
		// The wall's small picture keeps the 4:3 ratio of the 1600×1200 photo.
		Assert.Equal((324, 243), (pin.myImageSmall.Width, pin.myImageSmall.Height));
	}

	/// <summary>An upload that fails says "Fehler beim Speichervorgang".</summary>
	[Fact]
	public void Save_UploadFails_SaysFehlerBeimSpeichervorgang()
	{
		using var phone = Form();
		string title = "Offline " + Guid.NewGuid().ToString("N")[..6];
		phone.Device.Type("mAddPinTitle", title);
		phone.Device.Type("mAddPinDescription", "Kein Netz");
		var proxy = WebRequest.DefaultWebProxy;
		// Nothing listens on port 1, so every request that goes through the default proxy fails to
		// connect. The old proxy is put back in the finally block, even if the wait times out.
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
		try
		{
			phone.Device.Tap("mAddPinButton");
			phone.WaitFor(() => phone.Device.TopDialog?.Message == "Fehler beim Speichervorgang", "the failed upload");
		}
		finally { WebRequest.DefaultWebProxy = proxy; }
		// The server never saw the request, so no log line has the title.
		Assert.Null(Saved(phone, title));
	}

	/// <summary>A pin saved after looking at another pin's details does not get that pin's place.</summary>
	[Fact]
	public void Save_AfterViewingAPin_DoesNotTakeThatPinsPlace()
	{
		// Starts at these coordinates, so the wall has pins with places. The first pin's details
		// are opened before the add form is filled.
		using var phone = PinTests.Ready(52.392, 9.698);
		PinTests.Wall(phone);
		var seen = PinTests.Pins(phone, "pinlist_left")[0];
		phone.Device.Tap("pinlist_left/0/pinPreviewImageButton");
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.PinDetails, "the pin details");
		phone.Device.Tap("Tab9");
		TakePhoto(phone);
		string title = "Eigener " + Guid.NewGuid().ToString("N")[..6];
		phone.Device.Type("mAddPinTitle", title);
		phone.Device.Type("mAddPinDescription", "Eigene Beschreibung");
		phone.Device.Tap("mAddPinButton");

		phone.WaitFor(() => phone.Device.TopDialog?.Message == "Speichern erfolgreich", "the upload");
		Assert.Contains(";Eigene Beschreibung;", Saved(phone, title));
		// No place was chosen on the form, so the upload must not carry the viewed pin's place.
		Assert.DoesNotContain(";" + seen.locationName + ";", Saved(phone, title));
	}
}
