// Stand-in for the PushSharp.Client library (Google Cloud Messaging on Android) for the stand-in
// device: a plain stand-in for GCM. Register/UnRegister answer, as GCM does, with a REGISTRATION
// broadcast to the app's own receiver, which hands it to the app's PushHandlerService.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using StandIn;

namespace PushSharp.Client
{
	public static class PushClient
	{
		public const string RegistrationAction = "com.google.android.c2dm.intent.REGISTRATION",
			ReceiveAction = "com.google.android.c2dm.intent.RECEIVE", RetryAction = "com.google.android.gcm.intent.RETRY";
		// The id GCM gave this install (this device) until it unregisters.
		static (Device Device, string Id) _reg;
		static string RegistrationId { get => _reg.Device == Device.Current ? _reg.Id : null; set => _reg = (Device.Current, value); }

		// The stand-in phone always has the GCM service.
		public static void CheckDevice(Context context) { if (context == null) throw new ArgumentNullException(nameof(context)); }

		/// <summary>Throws unless the app has a receiver for the GCM registration broadcast.</summary>
		public static void CheckManifest(Context context)
		{
			bool found = context.GetType().Assembly.GetTypes().Any(t => !t.IsAbstract && t.BaseType != null && t.BaseType.IsGenericType
				&& t.BaseType.GetGenericTypeDefinition() == typeof(PushHandlerBroadcastReceiverBase<>));
			if (!found) throw new Java.Lang.IllegalStateException("the app has no receiver for the broadcast " + RegistrationAction);
		}

		public static void Register(Context context, params string[] senderIds)
		{
			if (senderIds == null || senderIds.Length == 0) throw new Java.Lang.IllegalArgumentException("at least one sender id is needed");
			Device.Current.Record("push register " + Device.Current.PackageName + " " + string.Join(",", senderIds));
			var answer = Answer();
			if (Device.Current.PushRegistrationFails) answer.PutExtra("error", "SERVICE_NOT_AVAILABLE");
			else answer.PutExtra("registration_id", RegistrationId ??= "standin-" + Guid.NewGuid().ToString("N"));
			Device.Current.SendBroadcast(answer);
		}

		public static void UnRegister(Context context)
		{
			Device.Current.Record("push unregister " + Device.Current.PackageName);
			var answer = Answer();
			answer.PutExtra("unregistered", RegistrationId ?? "");
			RegistrationId = null;
			Device.Current.SendBroadcast(answer);
		}

		static Intent Answer() => new Intent(RegistrationAction).AddCategory(Device.Current.PackageName);
	}

	/// <summary>The app's GCM receiver: starts TService with the broadcast, as PushSharp's does.</summary>
	public abstract class PushHandlerBroadcastReceiverBase<TService> : BroadcastReceiver where TService : PushHandlerServiceBase, new()
	{
		public override void OnReceive(Context context, Intent intent)
		{
			var start = new Intent(context, typeof(TService)).SetAction(intent.Action);
			foreach (var c in intent.Categories) start.AddCategory(c);
			foreach (var e in intent.Extras) start.Extras[e.Key] = e.Value;
			context.StartService(start);
		}
	}

	/// <summary>The app's push service; each intent is handled on a worker thread (an IntentService).</summary>
	public abstract class PushHandlerServiceBase : IntentService
	{
		protected PushHandlerServiceBase(params string[] senderIds) : base("PushHandlerServiceBase") { SenderIds = senderIds; }
		public string[] SenderIds { get; }

		protected abstract void OnRegistered(Context context, string registrationId);
		protected abstract void OnUnRegistered(Context context, string registrationId);
		protected abstract void OnMessage(Context context, Intent intent);
		protected abstract void OnError(Context context, string errorId);

		protected sealed override void OnHandleIntent(Intent intent)
		{
			switch (intent.Action)
			{
				case PushClient.RegistrationAction:
					string id = intent.GetStringExtra("registration_id"), error = intent.GetStringExtra("error"), gone = intent.GetStringExtra("unregistered");
					if (id != null) OnRegistered(this, id);
					else if (gone != null) OnUnRegistered(this, gone);
					else if (error != null) OnError(this, error);
					break;
				case PushClient.ReceiveAction:
					if (intent.GetStringExtra("message_type") != "deleted_messages") OnMessage(this, intent);
					break;
				case PushClient.RetryAction:
					PushClient.Register(this, SenderIds);
					break;
			}
		}
	}
}
