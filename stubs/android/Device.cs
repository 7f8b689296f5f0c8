// Stand-in for the phone itself: launching the app's launcher activity, the main (UI) thread queue, user input, device events (GPS fix, camera/gallery answers, broadcasts) and the screen as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace StandIn
{
	public sealed partial class Device
	{
		public static Device Current;
		public string DataDir;
		public int DisplayWidth = 720, DisplayHeight = 1280;
		public float Density = 2f;
		public string PackageName;
		public Assembly AppAssembly;
		public Activity Activity;
		public bool Finished;
		public List<Intent> Intents = new List<Intent>();
		public List<string> Toasts = new List<string>();
		public List<string> Records = new List<string>();
		public List<Dialog> Dialogs = new List<Dialog>();
		public Dialog TopDialog { get { lock (Dialogs) return Dialogs.LastOrDefault(); } }
		public bool PushRegistrationFails;
		public Android.Locations.LocationManager LocationManager;

		int _mainThread;
		readonly List<(long due, long seq, Action action)> _queue = new List<(long, long, Action)>();
		long _seq, _lastArrival;
		int _shownIntents, _shownToasts, _shownRecords;
		(int code, Intent intent)? _pending;
		static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();

		public Device(string dataDir, double? lat = null, double? lng = null)
		{
			Current = this;
			DataDir = Path.GetFullPath(dataDir);
			Directory.CreateDirectory(DataDir);
			_mainThread = Environment.CurrentManagedThreadId;
			LocationManager = new Android.Locations.LocationManager();
			if (lat.HasValue && lng.HasValue) LocationManager.SetFix(lat.Value, lng.Value);
		}

		public bool IsMainThread => Environment.CurrentManagedThreadId == _mainThread;

		// Awaits in app code continue on the main queue, as on the phone's UI thread.
		sealed class MainContext : SynchronizationContext
		{
			readonly Device _d;
			public MainContext(Device d) { _d = d; }
			public override void Post(SendOrPostCallback cb, object state) => _d.Post(() => cb(state));
			public override void Send(SendOrPostCallback cb, object state)
			{
				if (_d.IsMainThread) { cb(state); return; }
				using var done = new ManualResetEventSlim();
				_d.Post(() => { try { cb(state); } finally { done.Set(); } });
				done.Wait();
			}
			public override SynchronizationContext CreateCopy() => this;
		}

		// Runs device work on the main thread with the main-queue context installed for its duration.
		T OnMain<T>(Func<T> f)
		{
			if (!IsMainThread) throw new InvalidOperationException("drive the device from its main thread (the one that called Launch)");
			var old = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(_context ??= new MainContext(this));
			try { return f(); }
			finally { SynchronizationContext.SetSynchronizationContext(old); }
		}
		void OnMain(Action a) => OnMain(() => { a(); return 0; });
		MainContext _context;

		internal static void CheckMainThread(string what)
		{
			if (Current != null && !Current.IsMainThread)
				throw new Java.Lang.RuntimeException(what);
		}

		public Activity Launch(Assembly app)
		{
			_mainThread = Environment.CurrentManagedThreadId;
			AppAssembly = app;
			var dir = Path.GetDirectoryName(app.Location);
			var manifest = Path.Combine(dir, "Properties", "AndroidManifest.xml");
			PackageName = (string)XDocument.Load(manifest).Root.Attribute("package")
				?? throw new InvalidOperationException("manifest without package: " + manifest);
			new Android.Content.Res.Resources(app);
			var type = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
				?? throw new InvalidOperationException("no activity is marked MainLauncher = true");
			return OnMain(() =>
			{
				Activity = (Activity)Activator.CreateInstance(type);
				Activity.PerformCreate(null);
				Activity.PerformStart();
				Activity.PerformResume();
				RunQueued();
				return Activity;
			});
		}

		// ---- main-thread queue ----
		public void Post(Action a, int delayMs = 0)
		{
			lock (_queue)
			{
				long now = Clock.ElapsedMilliseconds;
				_queue.Add((now + Math.Max(0, delayMs), _seq++, a));
				_lastArrival = now;
				Monitor.PulseAll(_queue);
			}
		}

		// Takes the next due item, waiting at most until 'until' (clock ms); null if none.
		Action Next(long until)
		{
			lock (_queue)
			{
				while (true)
				{
					long now = Clock.ElapsedMilliseconds;
					int best = -1;
					for (int i = 0; i < _queue.Count; i++)
						if (best < 0 || _queue[i].due < _queue[best].due || _queue[i].due == _queue[best].due && _queue[i].seq < _queue[best].seq) best = i;
					if (best >= 0 && _queue[best].due <= now) { var a = _queue[best].action; _queue.RemoveAt(best); return a; }
					long wake = best >= 0 ? Math.Min(until, _queue[best].due) : until;
					if (now >= until) return null;
					Monitor.Wait(_queue, (int)Math.Max(1, wake - now));
				}
			}
		}

		/// <summary>Runs queued main-thread work until nothing arrived or ran for quietMs.</summary>
		public void RunQueued(int quietMs = 300) => OnMain(() =>
		{
			long last = Clock.ElapsedMilliseconds;
			while (true)
			{
				long until;
				lock (_queue) until = Math.Max(last, _lastArrival) + quietMs;
				if (Clock.ElapsedMilliseconds >= until) return;
				var a = Next(until);
				if (a != null) { a(); last = Clock.ElapsedMilliseconds; }
			}
		});

		/// <summary>Runs queued work until cond() holds (true) or the time-out passes (false).</summary>
		public bool RunUntil(Func<bool> cond, int timeoutMs = 10000) => OnMain(() =>
		{
			long end = Clock.ElapsedMilliseconds + timeoutMs;
			while (true)
			{
				if (cond()) return true;
				long now = Clock.ElapsedMilliseconds;
				if (now >= end) return false;
				var a = Next(Math.Min(end, now + 50));
				a?.Invoke();
			}
		});

		/// <summary>Runs queued work for the given time.</summary>
		public void Wait(double seconds) => OnMain(() =>
		{
			long end = Clock.ElapsedMilliseconds + (long)(seconds * 1000);
			while (Clock.ElapsedMilliseconds < end) Next(end)?.Invoke();
			RunQueued(50);
		});

		// ---- called by the stand-in host ----
		internal void ActivityFinished(Activity a)
		{
			if (a != Activity || Finished) return;
			Finished = true;
			Post(() => { a.PerformPause(); a.PerformStop(); a.PerformDestroy(); });
		}

		/// <summary>
		/// Only records the intent, plus the request code when a result is asked for, and starts
		/// nothing, unlike Android, where StartActivity launches the matching activity; a later
		/// Picture or Back answers a pending request instead.
		/// </summary>
		internal void StartActivity(Intent intent, int requestCode)
		{
			lock (Intents) Intents.Add(intent);
			if (requestCode >= 0) _pending = (requestCode, intent);
		}

		/// <summary>
		/// Each call builds a new service and calls only OnCreate, and an IntentService gets a new
		/// thread for each intent, unlike Android, which reuses a running service, calls
		/// OnStartCommand for each start and handles an IntentService's intents one at a time on a
		/// single worker thread.
		/// </summary>
		internal ComponentName StartService(Context context, Intent intent)
		{
			var t = intent.Component ?? throw new ArgumentException("service intent without component");
			if (!typeof(Service).IsAssignableFrom(t)) throw new ArgumentException(t.Name + " is not a service");
			var s = (Service)Activator.CreateInstance(t);
			s.OnCreate();
			if (s is IntentService i)
				new Thread(() => i.HandleIntent(intent)) { IsBackground = true, Name = t.Name }.Start();
			return new ComponentName(PackageName, t.FullName);
		}

		internal void DialogShown(Dialog d) { lock (Dialogs) { Dialogs.Remove(d); Dialogs.Add(d); } }
		internal void DialogDismissed(Dialog d) { lock (Dialogs) Dialogs.Remove(d); }

		public void Record(string line) { lock (Records) Records.Add(line); }
		internal void Toast(string text) { lock (Toasts) Toasts.Add(text); }

		/// <summary>Delivers the intent to the app's receivers whose [IntentFilter] has its action and all its categories (posted on the main thread).</summary>
		public void SendBroadcast(Intent intent)
		{
			// Only receivers declared with an [IntentFilter] attribute are found, and they are
			// matched on action and categories alone, unlike Android, which also delivers to
			// receivers registered at run time and checks the filter's data and types.
			var receivers = AppAssembly.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
				&& t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)
					&& intent.Categories.All(c => f.Categories != null && f.Categories.Contains(c)))).ToList();
			foreach (var t in receivers)
				Post(() => ((BroadcastReceiver)Activator.CreateInstance(t)).OnReceive(Activity, intent));
		}

		// ---- input ----
		void CheckRunning() { if (Finished || Activity == null) throw new InvalidOperationException("the app is not running"); }

		View FindIn(View root, string idName)
		{
			var res = Android.Content.Res.Resources.System;
			int id = res.Id("Id", idName);
			return root?.FindViewById(id);
		}

		public View Find(string idName) => FindIn(Activity.ContentView, idName);

		View Need(string idName)
		{
			CheckRunning();
			return Find(idName) ?? throw new ArgumentException("no view with id " + idName + " on the screen");
		}

		void CheckShown(View v, string name)
		{
			if (!v.IsShown) throw new InvalidOperationException(name + " is not visible");
			if (TopDialog != null) throw new InvalidOperationException("a dialog is on top: " + TopDialog);
		}

		public void Tap(string id) => OnMain(() =>
		{
			View v;
			var parts = id.Split('/');
			if (parts.Length == 3)
			{
				var list = Need(parts[0]) as AdapterView ?? throw new ArgumentException(parts[0] + " is not a list");
				CheckShown(list, parts[0]);
				var row = list.RowView(int.Parse(parts[1]));
				v = FindIn(row, parts[2]) ?? throw new ArgumentException("no view " + parts[2] + " in row " + parts[1]);
				CheckShown(v, id);
			}
			else { v = Need(id); CheckShown(v, id); }
			v.Tap();
			RunQueued();
		});

		public void Type(string id, string text) => OnMain(() =>
		{
			var v = Need(id) as EditText ?? throw new ArgumentException(id + " is not an EditText");
			CheckShown(v, id);
			Activity.Focus = v;
			v.Text = text;
			RunQueued();
		});

		public void Item(string list, int pos) => OnMain(() =>
		{
			var l = Need(list) as AdapterView ?? throw new ArgumentException(list + " is not a list");
			CheckShown(l, list);
			l.PickItem(pos);
			RunQueued();
		});

		public void Scroll(string list, int pos) => OnMain(() =>
		{
			var l = Need(list) as AbsListView ?? throw new ArgumentException(list + " is not a scrolling list");
			CheckShown(l, list);
			l.ScrollToPosition(pos);
			RunQueued();
		});

		public void Slide(string id, int n) => OnMain(() =>
		{
			var s = Need(id) as SeekBar ?? throw new ArgumentException(id + " is not a SeekBar");
			CheckShown(s, id);
			s.Slide(n);
			RunQueued();
		});

		public void Dialog(string textOrIndex) => OnMain(() =>
		{
			CheckRunning();
			var d = TopDialog as AlertDialog ?? throw new InvalidOperationException("no dialog with buttons on top");
			d.Press(textOrIndex);
			RunQueued();
		});

		public void Back() => OnMain(() =>
		{
			CheckRunning();
			if (_pending != null) { Answer(Result.Canceled, null); return; }
			var d = TopDialog;
			if (d != null) { if (d.Cancelable) d.Cancel(); }
			else Activity.OnBackPressed();
			RunQueued();
		});

		public void Location(double lat, double lng) => OnMain(() =>
		{
			LocationManager.SetFix(lat, lng);
			RunQueued();
		});

		void Answer(Result r, Intent data)
		{
			var (code, _) = _pending.Value;
			_pending = null;
			Activity.PerformActivityResult(code, r, data);
			RunQueued();
		}

		/// <summary>Answers the pending camera (copy to its output file) or gallery/chooser request (Data = file Uri of a copy).</summary>
		public void Picture(string file) => OnMain(() =>
		{
			CheckRunning();
			if (_pending == null) throw new InvalidOperationException("no camera or gallery request is pending");
			if (!File.Exists(file)) throw new FileNotFoundException("no such picture", file);
			var req = _pending.Value.intent;
			if (req.Action == Android.Provider.MediaStore.ActionImageCapture)
			{
				var output = req.GetExtra<Android.Net.Uri>(Android.Provider.MediaStore.ExtraOutput);
				if (output != null)
				{
					var path = output.Path;
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					File.Copy(file, path, true);
				}
				Answer(Result.Ok, null);
			}
			else
			{
				var dir = Path.Combine(DataDir, "picked");
				Directory.CreateDirectory(dir);
				var copy = Path.Combine(dir, Path.GetFileName(file));
				File.Copy(file, copy, true);
				Answer(Result.Ok, new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(copy))));
			}
		});

		public void Quit() => OnMain(() =>
		{
			if (Activity == null || Finished) return;
			Finished = true;
			Activity.PerformPause();
			Activity.PerformStop();
			Activity.PerformDestroy();
		});

		// ---- screen ----
		public string Screen()
		{
			var w = new StringWriter();
			if (Activity == null) w.WriteLine("(no app)");
			else if (Finished) w.WriteLine("(app closed)");
			else ScreenPrinter.Print(Activity.ContentView, w);
			List<Dialog> shown;
			lock (Dialogs) shown = Dialogs.ToList();
			foreach (var d in shown)
			{
				w.WriteLine("dialog:");
				foreach (var l in d.ScreenLines()) w.WriteLine("  " + l);
			}
			lock (Toasts) { foreach (var t in Toasts.Skip(_shownToasts)) w.WriteLine("toast: " + t); _shownToasts = Toasts.Count; }
			lock (Intents) { foreach (var i in Intents.Skip(_shownIntents)) w.WriteLine("intent: " + i); _shownIntents = Intents.Count; }
			lock (Records) { foreach (var r in Records.Skip(_shownRecords)) w.WriteLine("record: " + r); _shownRecords = Records.Count; }
			return w.ToString();
		}
	}
}

namespace StandIn
{
	public sealed partial class Device
	{
		internal static string IdName(View v) => v.Id == View.NoId ? null : Android.Content.Res.Resources.System.Name("Id", v.Id);

		// Layout element name -> view type: dotted names from the app (nested types with '+'), else the host's widgets.
		internal static Type ViewType(string name)
		{
			if (name.Contains('.'))
			{
				var parts = name.Split('.');
				for (int k = parts.Length; k >= 1; k--)
				{
					var n = string.Join(".", parts.Take(k)) + string.Concat(parts.Skip(k).Select(p => "+" + p));
					var t = Current?.AppAssembly?.GetType(n) ?? typeof(View).Assembly.GetType(n);
					if (t != null) return t;
				}
			}
			else
				foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
				{
					var t = typeof(View).Assembly.GetType(ns + name);
					if (t != null) return t;
				}
			throw new InvalidOperationException("the layout names an unknown view type: " + name);
		}
	}

	// The screen as text: each shown view indented by depth, "Type id state"; adapter views list their rows.
	static class ScreenPrinter
	{
		public static void Print(ViewGroup content, TextWriter w)
		{
			for (int i = 0; i < content.ChildCount; i++) Print(content.GetChildAt(i), w, 0, "");
		}

		static void Print(View v, TextWriter w, int depth, string prefix)
		{
			if (v.Visibility != ViewStates.Visible) return;
			var line = new System.Text.StringBuilder(new string(' ', depth * 2)).Append(prefix).Append(v.GetType().Name);
			var id = Device.IdName(v);
			if (id != null) line.Append(' ').Append(id);
			var state = v.ScreenState();
			if (!string.IsNullOrEmpty(state)) line.Append(' ').Append(state);
			if (!v.Enabled) line.Append(" disabled");
			if (v.Selected) line.Append(" selected");
			if (v is AbsListView l) line.Append($" rows {l.Count} first {l.FirstVisiblePosition}");
			if (v is AbsSpinner s) line.Append($" rows {s.Count} selected {s.SelectedItemPosition}");
			w.WriteLine(line);
			if (v is AdapterView a)
			{
				if (a.Adapter == null) return;
				for (int p = 0; p < a.Count; p++) Print(a.RowView(p), w, depth + 1, $"[{p}] ");
			}
			else if (v is ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++) Print(g.GetChildAt(i), w, depth + 1, "");
		}
	}
}
