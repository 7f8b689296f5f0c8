using Android.App;
using Android.Content;
using PushSharp.Client;

namespace garmetec
{
	/// <summary>
	/// Receives the results of the push registration through PushHandlerBroadcastReceiver and hands
	/// them to CallBack: the registration id, "UNREGISTER" or "ERROR".
	/// </summary>
	[Service]
	public class PushHandlerService : PushHandlerServiceBase
	{
		public static MyConst.StringDelegate CallBack;

		public PushHandlerService() : base("YOUR_GCM_SENDER_ID")
		{
		}

		protected override void OnRegistered(Context context, string registrationId)
		{
			if (CallBack != null)
				CallBack(registrationId);
		}

		protected override void OnUnRegistered(Context context, string registrationId)
		{
			if (CallBack != null)
				CallBack("UNREGISTER");
		}

		protected override void OnMessage(Context context, Intent intent)
		{
			MyPreferences.PutBool(MyConst.LABEL_HAS_NEW_PUSH, true);
		}

		protected override void OnError(Context context, string errorId)
		{
			if (CallBack != null)
				CallBack("ERROR");
		}
	}
}
