/*
 * Receives push registration, message and retry broadcasts and hands them to PushHandlerService
 * through the PushSharp base class.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using PushSharp.Client;

namespace garmetec
{
	/// <summary>
	/// The Permission on the receiver limits who may send to it. The three filters cover retries,
	/// registration results and incoming messages.
	/// </summary>
	[IntentFilter(new[] { "com.google.android.gcm.intent.RETRY" }, Categories = new string[] { "ixneria.diehannoverapp" })]
	[IntentFilter(new[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new string[] { "ixneria.diehannoverapp" })]
	[IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new string[] { "ixneria.diehannoverapp" })]
	[BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
	public class PushHandlerBroadcastReceiver : PushSharp.Client.PushHandlerBroadcastReceiverBase<PushHandlerService>
	{
		public const string TAG = "DieHannoverApp";
	}
}
