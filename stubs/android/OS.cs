// Stand-in for Android's android.os package (Bundle, Handler, Message, Environment) for the stand-in device.
using System;
using System.Collections.Generic;
using System.IO;
using StandIn;

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		public void PutString(string key, string value) => _values[key] = value;
		public ICollection<string> KeySet() => _values.Keys;
		public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
	}

	public class Message : Java.Lang.Object
	{
	}

	// Every handler runs on the device's main thread (its only looper).
	public class Handler : Java.Lang.Object
	{
		public Handler() { Device.CheckMainThread("a handler can only be made on the main thread"); }
		public virtual void HandleMessage(Message msg) { }
		/// <summary>
		/// This stub drops the what argument, unlike Android, which stores it in the message's What
		/// field.
		/// </summary>
		public Message ObtainMessage(int what) => new Message();
		public bool SendMessageDelayed(Message msg, long delayMillis)
		{
			Device.Current.Post(() => HandleMessage(msg), (int)Math.Max(0, delayMillis));
			return true;
		}
	}

	public static class Environment
	{
		public const string DirectoryPictures = "Pictures";
		public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
			new Java.IO.File(Path.Combine(Device.Current.DataDir, type));
	}
}
