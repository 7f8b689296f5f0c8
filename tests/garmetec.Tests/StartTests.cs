using static garmetec.Activity00Google;

namespace garmetec.Tests;

public class StartTests
{
	[Fact]
	public void FirstStart_ShowsTopFourAndAsksForTheFuelType_NeinStoresIt()
	{
		using var phone = Phone.Start(answerQuestion: false);
		Assert.Equal("Benzinart einstellen", phone.Device.TopDialog.Title);
		phone.WaitFor(() => phone.App.CurrentState == ActivityState.Liste && phone.Offers().Count == 4, "the start page");
		Assert.Equal("Top-Angebote", phone.Text("MainCaption"));
		phone.Device.Dialog("Nein");
		Assert.Equal("Super", phone.App.SettingsBenzinArt);
		phone.Device.Quit();

		phone.Launch();
		Assert.Null(phone.Device.TopDialog);
	}
}
