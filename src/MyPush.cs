using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using PushSharp.Client;

namespace garmetec
{
	/// <summary>
	/// Kapselungsklasse für den "PushClient.Register", "PushClient.CheckDevice" und "PushClient.UnRegister"-Aufruf
	/// 
	/// Des Öfteren gibt es dabei einen Fehler, wenn der Vorgang aufgerufen wird, bwz. da ist einfach eine "Exception"!
	/// 
	/// Momentane Lösung, wir klemmen die insgesamt 3 notwendigen Glieder in eine "Try/Catch"-Abfrage
	/// </summary>
	public class MyPush
	{
		public MyPush()
		{
		}

		/// <summary>
		/// Registriert sich einmalig bei Google PushMessages
		/// </summary>
		public bool Register(Activity35Settings aContext, MyConst.StringDelegate aDelegate)
		{
			// Any exception here is reported as false, so the caller can retry later.
			try
			{
				// The callback is set before registering, so the registration result can reach it.
				PushHandlerService.CallBack = aDelegate;
				PushClient.CheckDevice(aContext);
				PushClient.CheckManifest(aContext);
				PushClient.Register(aContext, new string[] { "YOUR_GCM_SENDER_ID" });
			}
			catch (Exception ex)
			{
				Console.WriteLine("!!!!!!!!!!!!!!!!!!" + ex.ToString());
				return false;
			}
			return true;
		}

		/// <summary>
		/// Deregistriert sich einmalig bei Google PushMessages
		/// </summary>
		public bool UnRegister(Context aContext, MyConst.StringDelegate aDelegate)
		{
			try
			{
				PushHandlerService.CallBack = aDelegate;
				PushClient.CheckDevice(aContext);
				PushClient.CheckManifest(aContext);
				PushClient.UnRegister(aContext);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
	}
}
