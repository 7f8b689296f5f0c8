// Stand-in for Android's android.content package (Context, Intent, shared preferences, broadcast receivers, content resolver, attributes) for the stand-in device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;

namespace Android.Content
{
	public enum FileCreationMode { Private = 0 }

	public abstract class Context : Java.Lang.Object
	{
		public const string LayoutInflaterService = "layout_inflater", LocationService = "location",
			ConnectivityService = "connectivity", InputMethodService = "input_method";
		ContentResolver _resolver;
		public virtual Res.Resources Resources => Res.Resources.System;
		public ContentResolver ContentResolver => _resolver ??= new ContentResolver();

		/// <summary>
		/// A name with no case below throws ArgumentException here, unlike Android, which returns
		/// null for a service name it does not know. The inflater, connectivity and input method
		/// services are also built anew on each call.
		/// </summary>
		public virtual object GetSystemService(string name)
		{
			switch (name)
			{
				case LayoutInflaterService: return new Views.LayoutInflater(this);
				case LocationService: return Device.Current.LocationManager;
				case ConnectivityService: return new Net.ConnectivityManager();
				case InputMethodService: return new Views.InputMethods.InputMethodManager();
			}
			throw new ArgumentException("no system service " + name);
		}

		public virtual void StartActivity(Intent intent) => Device.Current.StartActivity(intent, -1);
		public virtual ComponentName StartService(Intent intent) => Device.Current.StartService(this, intent);
	}

	public class ContextWrapper : Context { }

	public class ComponentName : Java.Lang.Object
	{
		public string PackageName, ClassName;
		public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
	}

	public class ContentResolver : Java.Lang.Object
	{
		// file:// (and plain path) URIs open the file; others fail as an unknown provider would.
		public Stream OpenInputStream(Net.Uri uri)
		{
			var s = uri.ToString();
			if (s.StartsWith("file://")) s = System.Uri.UnescapeDataString(s.Substring(7));
			else if (!s.StartsWith("/")) throw new Java.IO.FileNotFoundException("no app serves the content at " + s);
			return File.OpenRead(s);
		}
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionCall = "android.intent.action.CALL", ActionView = "android.intent.action.VIEW",
			ActionSend = "android.intent.action.SEND", ActionGetContent = "android.intent.action.GET_CONTENT",
			ActionChooser = "android.intent.action.CHOOSER",
			ExtraEmail = "android.intent.extra.EMAIL", ExtraSubject = "android.intent.extra.SUBJECT",
			ExtraText = "android.intent.extra.TEXT", ExtraIntent = "android.intent.extra.INTENT",
			ExtraTitle = "android.intent.extra.TITLE";
		public string Action { get; set; }
		public Net.Uri Data { get; set; }
		public string Type { get; set; }
		public Type Component { get; set; }
		public ICollection<string> Categories { get; } = new List<string>();
		public readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }
		/// <summary>
		/// The context is ignored and the component is kept as the class Type, unlike Android,
		/// which builds a ComponentName from the context's package and the class.
		/// </summary>
		public Intent(Context context, Type type) { Component = type; }

		public Intent SetAction(string a) { Action = a; return this; }
		public Intent SetType(string t) { Type = t; return this; }
		public Intent SetData(Net.Uri u) { Data = u; return this; }
		public Intent AddCategory(string c) { Categories.Add(c); return this; }
		public Intent PutExtra(string key, string v) { Extras[key] = v; return this; }
		public Intent PutExtra(string key, string[] v) { Extras[key] = v; return this; }
		public Intent PutExtra(string key, Net.Uri v) { Extras[key] = v; return this; }
		public Intent PutExtra(string key, Intent v) { Extras[key] = v; return this; }
		public string GetStringExtra(string key) => Extras.TryGetValue(key, out var v) ? v as string : null;
		public T GetExtra<T>(string key) where T : class => Extras.TryGetValue(key, out var v) ? v as T : null;

		public static Intent CreateChooser(Intent target, string title)
		{
			var i = new Intent(ActionChooser);
			i.PutExtra(ExtraIntent, target);
			i.PutExtra(ExtraTitle, title);
			return i;
		}

		public override string ToString()
		{
			var parts = new List<string> { Action ?? Component?.Name ?? "(no action)" };
			if (Data != null) parts.Add("data=" + Data);
			if (Type != null) parts.Add("type=" + Type);
			foreach (var c in Categories) parts.Add("category=" + c);
			foreach (var kv in Extras.OrderBy(k => k.Key, StringComparer.Ordinal))
			{
				var v = kv.Value is string[] a ? "[" + string.Join(", ", a) + "]"
					: kv.Value is Intent inner ? "{" + inner + "}" : kv.Value?.ToString();
				parts.Add(kv.Key + "=" + v?.Replace("\n", "\\n"));
			}
			return string.Join(" ", parts);
		}
	}

	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException(string message) : base(message) { }
	}

	public class DialogClickEventArgs : EventArgs
	{
		public int Which { get; }
		public DialogClickEventArgs(int which) { Which = which; }
	}

	public interface ISharedPreferences
	{
		bool GetBoolean(string key, bool defValue);
		int GetInt(string key, int defValue);
		long GetLong(string key, long defValue);
		float GetFloat(string key, float defValue);
		string GetString(string key, string defValue);
		ISharedPreferencesEditor Edit();
	}

	/// <summary>
	/// Only the put methods and Commit exist here, unlike Android's editor, which also offers
	/// Remove, Clear and Apply.
	/// </summary>
	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutFloat(string key, float value);
		ISharedPreferencesEditor PutString(string key, string value);
		bool Commit();
	}

	// Preferences kept as one file of "type<TAB>key<TAB>value" lines (value escaped); written on Commit.
	internal sealed class FilePreferences : ISharedPreferences
	{
		readonly string _file;
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		readonly object _lock = new object();

		public FilePreferences(string file)
		{
			_file = file;
			if (!File.Exists(file)) return;
			foreach (var line in File.ReadAllLines(file))
			{
				var p = line.Split('\t');
				if (p.Length != 3) continue;
				string v = Unescape(p[2]);
				var ci = System.Globalization.CultureInfo.InvariantCulture;
				_values[Unescape(p[1])] = p[0] switch
				{
					"b" => bool.Parse(v), "i" => int.Parse(v, ci), "l" => long.Parse(v, ci),
					"f" => float.Parse(v, ci), _ => (object)v
				};
			}
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		T Get<T>(string key, T def)
		{
			lock (_lock)
			{
				if (!_values.TryGetValue(key, out var v)) return def;
				if (v is T t) return t;
				throw new InvalidCastException($"preference {key} is {v.GetType().Name}, not {typeof(T).Name}");
			}
		}
		public bool GetBoolean(string key, bool d) => Get(key, d);
		public int GetInt(string key, int d) => Get(key, d);
		public long GetLong(string key, long d) => Get(key, d);
		public float GetFloat(string key, float d) => Get(key, d);
		public string GetString(string key, string d) => Get(key, d);
		public ISharedPreferencesEditor Edit() => new Editor(this);

		sealed class Editor : ISharedPreferencesEditor
		{
			readonly FilePreferences _p;
			readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
			public Editor(FilePreferences p) { _p = p; }
			ISharedPreferencesEditor Put(string k, object v) { _changes[k] = v; return this; }
			public ISharedPreferencesEditor PutBoolean(string k, bool v) => Put(k, v);
			public ISharedPreferencesEditor PutInt(string k, int v) => Put(k, v);
			public ISharedPreferencesEditor PutLong(string k, long v) => Put(k, v);
			public ISharedPreferencesEditor PutFloat(string k, float v) => Put(k, v);
			public ISharedPreferencesEditor PutString(string k, string v) => Put(k, v);
			public bool Commit()
			{
				lock (_p._lock)
				{
					foreach (var kv in _changes)
						if (kv.Value == null) _p._values.Remove(kv.Key); else _p._values[kv.Key] = kv.Value;
					_changes.Clear();
					try
					{
						Directory.CreateDirectory(Path.GetDirectoryName(_p._file));
						var ci = System.Globalization.CultureInfo.InvariantCulture;
						var lines = _p._values.Select(kv => (kv.Value switch
						{
							bool b => "b\t" + Escape(kv.Key) + "\t" + b,
							int i => "i\t" + Escape(kv.Key) + "\t" + i.ToString(ci),
							long l => "l\t" + Escape(kv.Key) + "\t" + l.ToString(ci),
							float f => "f\t" + Escape(kv.Key) + "\t" + f.ToString("R", ci),
							_ => "s\t" + Escape(kv.Key) + "\t" + Escape((string)kv.Value)
						}));
						File.WriteAllLines(_p._file, lines);
						return true;
					}
					catch (IOException) { return false; }
				}
			}
		}
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public string Permission { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges { Locale = 4, KeyboardHidden = 32, Orientation = 128, ScreenSize = 1024 }
	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}
