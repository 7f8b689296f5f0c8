using System.Net;
using System.Net.Sockets;
using Android.Views;
using Android.Widget;
using GarmetecServer;
using StandIn;
using static garmetec.Activity00Google;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace garmetec.Tests;

/// <summary>
/// The app on a stand-in device with a fresh data folder, talking through the proxy setting to
/// one backend stand-in that all tests share.
/// </summary>
public sealed class Phone : IDisposable
{
	static readonly Lazy<BackendServer> SharedServer = new(() =>
	{
		var server = BackendServer.Start();
		var proxy = new WebProxy("http://127.0.0.1:" + server.Port);
		HttpClient.DefaultProxy = proxy;
		WebRequest.DefaultWebProxy = proxy;
		return server;
	});

	public const double Lat = 52.374444, Lng = 9.738611;
	public readonly string DataDir;
	public Device Device;

	public Phone(string dataDir = null)
	{
		DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "garmetec-" + Guid.NewGuid().ToString("N"));
	}

	public BackendServer Server => SharedServer.Value;
	public Activity99Start App => (Activity99Start)Device.Activity;

	/// <summary>
	/// Launches the app; with answerQuestion the first start's fuel question is answered "Nein".
	/// </summary>
	public static Phone Start(bool answerQuestion = true, string dataDir = null, bool withFix = true)
	{
		var phone = new Phone(dataDir);
		phone.Launch(withFix);
		if (answerQuestion && phone.Device.TopDialog != null && phone.Device.TopDialog.Title == "Benzinart einstellen")
			phone.Device.Dialog("Nein");
		return phone;
	}

	public void Launch(bool withFix = true)
	{
		_ = Server;
		Device = withFix ? new Device(DataDir, Lat, Lng) : new Device(DataDir);
		Device.Launch(typeof(Activity99Start).Assembly);
	}

	public bool Until(Func<bool> condition, int timeoutMs = 15000) => Device.RunUntil(condition, timeoutMs);

	public void WaitFor(Func<bool> condition, string what, int timeoutMs = 15000)
	{
		Assert.True(Until(condition, timeoutMs), "timed out waiting for " + what + "\n" + Device.Screen());
	}

	public T View<T>(string id) where T : View => (T)Device.Find(id);

	public string Text(string id) => View<TextView>(id).Text;

	/// <summary>On the screen, visible itself and inside visible parents.</summary>
	public bool Shown(string id) => Device.Find(id)?.IsShown == true;

	public ArrayAdapter<T> Adapter<T>(string list) => (ArrayAdapter<T>)View<AdapterView>(list).Adapter;

	public List<Angebote_Preview> Offers()
	{
		var adapter = Adapter<Angebote_Preview>("listView1");
		return Enumerable.Range(0, adapter.Count).Select(adapter.GetItem).ToList();
	}

	/// <summary>Taps a tab and waits until its list has rows (or shows its empty text).</summary>
	public List<Angebote_Preview> OpenList(int tab)
	{
		Device.Tap("Tab" + tab);
		WaitFor(() => App.CurrentState == ActivityState.Liste, "the list of tab " + tab);
		Device.RunQueued(500);
		return Offers();
	}

	public void Dispose()
	{
		if (Device != null && !Device.Finished)
			Device.Quit();
	}
}

/// <summary>
/// A slow server: while it stands, the app's web requests (HttpWebRequest, WebClient) go to a local
/// port that takes the connection and answers nothing; closing, after holdMs or at Dispose, fails
/// them and puts the proxy back.
/// </summary>
public sealed class SilentProxy : IDisposable
{
	readonly TcpListener mListener = new(IPAddress.Loopback, 0);
	readonly List<TcpClient> mHeld = new();
	readonly IWebProxy mBefore = WebRequest.DefaultWebProxy;
	readonly Timer mTimer;

	public SilentProxy(int holdMs = Timeout.Infinite)
	{
		mListener.Start();
		new Thread(() =>
		{
			try { while (true) { var c = mListener.AcceptTcpClient(); lock (mHeld) mHeld.Add(c); } }
			catch (SocketException) { }
		}) { IsBackground = true }.Start();
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)mListener.LocalEndpoint).Port);
		mTimer = new Timer(_ => Dispose(), null, holdMs, Timeout.Infinite);
	}

	public void Dispose()
	{
		mTimer?.Dispose();
		WebRequest.DefaultWebProxy = mBefore;
		mListener.Stop();
		lock (mHeld) { mHeld.ForEach(c => c.Close()); mHeld.Clear(); }
	}
}
