// Stand-in for Android's android.os package (Bundle, Handler, Message, Environment, Build) for the stand-in device.
using System;
using System.Collections.Generic;
using System.IO;
using StandIn;

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		public Bundle() { }
		public void PutString(string key, string value) => _values[key] = value;
		public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;
		public string GetString(string key, string def) => GetString(key) ?? def;
		public void PutInt(string key, int value) => _values[key] = value;
		public int GetInt(string key, int def = 0) => _values.TryGetValue(key, out var v) && v is int i ? i : def;
		public void PutLong(string key, long value) => _values[key] = value;
		public long GetLong(string key, long def = 0) => _values.TryGetValue(key, out var v) && v is long l ? l : def;
		public void PutBoolean(string key, bool value) => _values[key] = value;
		public bool GetBoolean(string key, bool def = false) => _values.TryGetValue(key, out var v) && v is bool b ? b : def;
		public bool ContainsKey(string key) => _values.ContainsKey(key);
		public void Remove(string key) => _values.Remove(key);
		public ICollection<string> KeySet() => _values.Keys;
		public int Size() => _values.Count;
		public bool IsEmpty => _values.Count == 0;
		public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
		public override string ToString()
		{
			var parts = new List<string>();
			foreach (var kv in _values) parts.Add(kv.Key + "=" + kv.Value);
			parts.Sort(StringComparer.Ordinal);
			return "Bundle[" + string.Join(", ", parts) + "]";
		}
	}

	public class Message : Java.Lang.Object
	{
		public int What { get; set; }
		public int Arg1 { get; set; }
		public int Arg2 { get; set; }
		public Java.Lang.Object Obj { get; set; }
		public Handler Target { get; set; }
		public void SendToTarget() => Target.SendMessage(this);
	}

	// Every handler runs on the device's main thread (its only looper).
	public class Handler : Java.Lang.Object
	{
		public Handler() { Device.CheckMainThread("Can't create handler inside thread that has not called Looper.prepare()"); }
		public virtual void HandleMessage(Message msg) { }
		public Message ObtainMessage(int what) => new Message { What = what, Target = this };
		public Message ObtainMessage() => new Message { Target = this };
		public bool SendMessage(Message msg) => SendMessageDelayed(msg, 0);
		public bool SendEmptyMessage(int what) => SendMessageDelayed(ObtainMessage(what), 0);
		public bool SendMessageDelayed(Message msg, long delayMillis)
		{
			Device.Current.Post(() => HandleMessage(msg), (int)Math.Max(0, delayMillis));
			return true;
		}
		public bool Post(Action a) { Device.Current.Post(a); return true; }
		public bool PostDelayed(Action a, long delayMillis) { Device.Current.Post(a, (int)delayMillis); return true; }
	}

	public static class Environment
	{
		public const string DirectoryPictures = "Pictures", DirectoryDcim = "DCIM", DirectoryDownloads = "Download";
		public const string MediaMounted = "mounted";
		public static string ExternalStorageState => MediaMounted;
		public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Device.Current.DataDir);
		public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
			new Java.IO.File(Path.Combine(Device.Current.DataDir, type));
	}

	public static class Build
	{
		public static class VERSION { public const int SdkInt = 8; public const string Release = "2.2"; }
		public const string Model = "StandIn", Manufacturer = "StandIn";
	}

	public enum BuildVersionCodes { Froyo = 8 }
}
