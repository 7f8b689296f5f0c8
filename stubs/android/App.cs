// Stand-in for Android's android.app package (Activity, dialogs, services, attributes) for the stand-in device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using StandIn;

namespace Android.App
{
	public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public string Theme { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
	}

	public class Activity : ContextWrapper
	{
		Widget.FrameLayout _decor;
		internal View Focus;
		ISharedPreferences _prefs;
		Content.Res.Resources _res;
		public Window Window { get; } = new Window();
		public IWindowManager WindowManager => Window.WindowManager;
		public LayoutInflater LayoutInflater => new LayoutInflater(this);
		public override Content.Res.Resources Resources => _res ??= Content.Res.Resources.System;
		// The window's content frame: the view given to SetContentView is its only child.
		internal ViewGroup ContentView => _decor ??= new Widget.FrameLayout(this) { AttachedRoot = true };

		/// <summary>
		/// These callbacks have empty bodies and nothing checks that an override calls the base
		/// method, unlike Android, which throws SuperNotCalledException when an override of
		/// OnCreate, OnStart, OnResume, OnPause, OnStop or OnDestroy does not call it.
		/// </summary>
		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		public virtual void OnBackPressed() => Finish();
		public virtual void Finish() => Device.Current?.ActivityFinished(this);

		// The device drives the life cycle through these.
		internal void PerformCreate(Bundle b) => OnCreate(b);
		internal void PerformStart() => OnStart();
		internal void PerformResume() => OnResume();
		internal void PerformPause() => OnPause();
		internal void PerformStop() => OnStop();
		internal void PerformDestroy() => OnDestroy();
		internal void PerformActivityResult(int code, Result r, Intent data) => OnActivityResult(code, r, data);

		public void SetContentView(int layoutResId)
		{
			ContentView.RemoveAllViews();
			LayoutInflater.Inflate(layoutResId, ContentView);
		}
		public void SetContentView(View view)
		{
			ContentView.RemoveAllViews();
			view.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			ContentView.AddView(view);
		}

		public View FindViewById(int id) => ContentView.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		public View CurrentFocus
		{
			get
			{
				if (Focus != null && Focus.IsShown) return Focus;
				return ContentView.Descendants().FirstOrDefault(v => v is Widget.EditText && v.IsShown);
			}
		}

		public void RunOnUiThread(Action action)
		{
			if (Device.Current.IsMainThread) action(); else Device.Current.Post(action);
		}

		public override void StartActivity(Intent intent) => Device.Current.StartActivity(intent, -1);
		public void StartActivityForResult(Intent intent, int requestCode) => Device.Current.StartActivity(intent, requestCode);

		// One preferences file per activity class, as Activity.getPreferences does.
		public ISharedPreferences GetPreferences(FileCreationMode mode) =>
			_prefs ??= new FilePreferences(Path.Combine(Device.Current.DataDir, "shared_prefs", GetType().FullName + ".prefs"));
	}

	public class Service : ContextWrapper
	{
		public virtual void OnCreate() { }
	}

	// Runs each started intent on its own worker thread, as an IntentService does.
	public abstract class IntentService : Service
	{
		/// <summary>
		/// The name is ignored here, unlike Android, where IntentService uses it to name its worker
		/// thread.
		/// </summary>
		protected IntentService(string name) { }
		protected abstract void OnHandleIntent(Intent intent);
		internal void HandleIntent(Intent intent) => OnHandleIntent(intent);
	}

	public class Dialog : Java.Lang.Object
	{
		public bool Showing { get; private set; }
		internal bool Cancelable = true;
		public string Title { get; protected set; }
		public string Message { get; protected set; }
		public Dialog(Context context) { Device.CheckMainThread("a dialog can only be made on the main thread"); }
		public virtual void Show() { if (Showing) return; Showing = true; Device.Current.DialogShown(this); }
		public virtual void Dismiss() { if (!Showing) return; Showing = false; Device.Current.DialogDismissed(this); }
		public virtual void Cancel() => Dismiss();
		public override string ToString() => GetType().Name + ": " + string.Join(" | ", ScreenLines());
		internal virtual IEnumerable<string> ScreenLines()
		{
			if (!string.IsNullOrEmpty(Title)) yield return "title: " + Title;
			if (!string.IsNullOrEmpty(Message)) yield return "message: " + Message;
		}
	}

	public class AlertDialog : Dialog
	{
		internal string Positive, Negative;
		internal EventHandler<DialogClickEventArgs> OnPositive, OnNegative, OnItem;
		internal string[] Items;
		protected internal AlertDialog(Context context) : base(context) { }

		// Presses a button (by text) or picks a list item (by text or index); the dialog closes first.
		internal void Press(string textOrIndex)
		{
			if (Items != null)
			{
				int i = Array.IndexOf(Items, textOrIndex);
				if (i < 0 && int.TryParse(textOrIndex, out var n) && n >= 0 && n < Items.Length) i = n;
				if (i >= 0) { Dismiss(); OnItem?.Invoke(this, new DialogClickEventArgs(i)); return; }
			}
			if (Positive != null && Positive == textOrIndex) { Dismiss(); OnPositive?.Invoke(this, new DialogClickEventArgs(-1)); return; }
			if (Negative != null && Negative == textOrIndex) { Dismiss(); OnNegative?.Invoke(this, new DialogClickEventArgs(-2)); return; }
			throw new ArgumentException("the dialog has no button or item " + textOrIndex);
		}

		internal override IEnumerable<string> ScreenLines()
		{
			foreach (var l in base.ScreenLines()) yield return l;
			if (Items != null) for (int i = 0; i < Items.Length; i++) yield return $"item {i}: {Items[i]}";
			var buttons = new[] { Negative, Positive }.Where(b => b != null).Select(b => "[" + b + "]");
			if (buttons.Any()) yield return "buttons: " + string.Join(" ", buttons);
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog _d;
			public Builder(Context context) { _d = new AlertDialog(context); }
			public Builder SetTitle(string title) { _d.Title = title; return this; }
			public Builder SetMessage(string message) { _d.Message = message; return this; }
			public Builder SetCancelable(bool cancelable) { _d.Cancelable = cancelable; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _d.Positive = text; _d.OnPositive = handler; return this; }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _d.Negative = text; _d.OnNegative = handler; return this; }
			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _d.Items = items; _d.OnItem = handler; return this; }
			public AlertDialog Create() => _d;
			public AlertDialog Show() { _d.Show(); return _d; }
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }
		public static ProgressDialog Show(Context context, string title, string message)
		{
			var d = new ProgressDialog(context) { Title = title, Message = message, Cancelable = false };
			d.Show();
			return d;
		}
		internal override IEnumerable<string> ScreenLines() => base.ScreenLines().Append("(progress)");
	}
}

namespace Java.Lang
{
	public class IllegalStateException : RuntimeException { public IllegalStateException(string m) : base(m) { } }
	public class IllegalArgumentException : RuntimeException { public IllegalArgumentException(string m) : base(m) { } }
	public class IndexOutOfBoundsException : RuntimeException { public IndexOutOfBoundsException(string m) : base(m) { } }
}
