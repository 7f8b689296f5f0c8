// Stand-in for Android's android.widget package (layouts, text, buttons, images, seek bar, lists, spinner, gallery, adapters, toasts) and android.webkit.WebView for the stand-in device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Views;
using StandIn;
using Spec = Android.Views.View.MeasureSpec;

namespace Android.Widget
{
	/// <summary>
	/// Imitates android.widget views and android.webkit.WebView on the StandIn device. Each view
	/// measures itself through OnMeasureContent and describes itself on screen through ScreenState.
	/// Adapter views take their rows from a BaseAdapter, which calls DataChanged on them when its
	/// data changes. They then lay the rows out in one pass posted to the device queue.
	/// </summary>
	public enum Orientation { Horizontal = 0, Vertical = 1 }

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public Orientation Orientation { get; set; }
		internal override LayoutParams DefaultLayoutParams() => Orientation == Orientation.Vertical
			? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent) : base.DefaultLayoutParams();
		internal override (int w, int h) OnMeasureContent(int ws, int hs) => MeasureChildren(ws, hs, Orientation == Orientation.Vertical);
	}

	public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public void ScrollTo(int x, int y) { } // the stand-in screen shows the whole content, unscrolled
		internal override (int w, int h) OnMeasureContent(int ws, int hs) => MeasureChildren(ws, Spec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), null);
	}

	public class Space : View { public Space(Context context) : base(context) { } }

	public class TextView : View
	{
		string _text = "";
		public TextView(Context context) : base(context) { Paint.TextSize = 14 * (Device.Current?.Density ?? 2f); Paint.Flags = PaintFlags.AntiAlias; }
		public global::Android.Text.TextPaint Paint { get; } = new global::Android.Text.TextPaint();
		public virtual string Text { get => _text; set { _text = value ?? ""; Invalidate(); } }
		public PaintFlags PaintFlags { get => Paint.Flags; set => Paint.Flags = value; }
		public float TextSize { get => Paint.TextSize; set => Paint.TextSize = value; }
		/// <summary>
		/// This is a fixed 1.17 times the text size, whereas Android takes the line height from the
		/// font metrics.
		/// </summary>
		public int LineHeight => (int)Math.Round(TextSize * 1.17f);

		int LinesFor(int width) => Math.Max(1, new global::Android.Text.StaticLayout(_text, Paint, Math.Max(0, width), global::Android.Text.Layout.Alignment.AlignNormal, 1f, 0f, false).LineCount);
		internal override (int w, int h) OnMeasureContent(int ws, int hs)
		{
			// The width is estimated as half the text size per character of the longest line,
			// whereas Android measures the glyphs with the paint.
			int content = (int)Math.Ceiling(_text.Split('\n').Max(l => l.Length) * TextSize * 0.5f);
			int size = Spec.GetSize(ws);
			int w = Spec.GetMode(ws) switch { MeasureSpecMode.Exactly => size, MeasureSpecMode.AtMost => Math.Min(content, size), _ => content };
			return (content, LinesFor(w) * LineHeight);
		}
		internal override string ScreenState() => Quote(_text) + ((PaintFlags & PaintFlags.StrikeThruText) != 0 ? " struck" : "");
		internal static string Quote(string s) => "\"" + s.Replace("\n", "\\n") + "\"";
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { Clickable = true; }
		internal override string ScreenState() => "edit " + base.ScreenState();
	}

	public class Button : TextView { public Button(Context context) : base(context) { Clickable = true; } }

	public class CompoundButton : Button
	{
		bool _checked;
		public CompoundButton(Context context) : base(context) { }
		public virtual bool Checked { get => _checked; set { if (_checked == value) return; _checked = value; Invalidate(); } }
		public void Toggle() => Checked = !Checked;
		public override bool PerformClick() { Toggle(); return base.PerformClick(); }
		internal override string ScreenState() => (Checked ? "checked" : "not checked") + (Text.Length > 0 ? " " + base.ScreenState() : "");
	}

	public class ToggleButton : CompoundButton
	{
		public ToggleButton(Context context) : base(context) { }
		public string TextOn { get; set; } = "ON";
		public string TextOff { get; set; } = "OFF";
		public override string Text { get => Checked ? TextOn : TextOff; set { } }
		internal override string ScreenState() => Checked ? "checked" : "not checked";
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public Graphics.Drawables.Drawable Drawable { get; private set; }
		public void SetImageDrawable(Graphics.Drawables.Drawable d) { Drawable = d; Invalidate(); }
		public void SetImageBitmap(Bitmap bm) => SetImageDrawable(new Graphics.Drawables.BitmapDrawable(bm));
		public void SetImageResource(int resId) => SetImageDrawable(resId == 0 ? null : new Graphics.Drawables.BitmapDrawable(BitmapFactory.DecodeResource(Context.Resources, resId)));
		internal override (int w, int h) OnMeasureContent(int ws, int hs) => (Math.Max(0, Drawable?.IntrinsicWidth ?? 0), Math.Max(0, Drawable?.IntrinsicHeight ?? 0));
		internal override string ScreenState()
		{
			var bm = (Drawable as Graphics.Drawables.BitmapDrawable)?.Bitmap;
			if (bm == null) return Drawable == null ? "no image" : "drawable";
			return $"image {bm.Width}x{bm.Height}" + (bm.IsRecycled ? " recycled" : "");
		}
	}

	public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { Clickable = true; } }

	public class ProgressBar : View
	{
		int _progress, _max = 100;
		public ProgressBar(Context context) : base(context) { }
		public int Max { get => _max; set { _max = Math.Max(0, value); if (_progress > _max) Progress = _max; } }
		public int Progress { get => _progress; set => _progress = Math.Clamp(value, 0, _max); } // any thread may set it, as on Android
		internal override string ScreenState() => $"progress {_progress}/{_max}";
	}

	public class SeekBar : ProgressBar
	{
		public SeekBar(Context context) : base(context) { Clickable = true; }
		int Track => MeasuredWidth > 0 ? MeasuredWidth : Device.Current?.DisplayWidth ?? 720;

		/// <summary>
		/// The new progress is x over the whole measured width, with no padding or thumb offset. No
		/// change listener exists here to be told, unlike Android's SeekBar, which reports each
		/// change to its OnSeekBarChangeListener.
		/// </summary>
		public override bool OnTouchEvent(MotionEvent e)
		{
			if (!Enabled) return false;
			var a = e.Action & MotionEventActions.Mask;
			if (a == MotionEventActions.Down || a == MotionEventActions.Move || a == MotionEventActions.Up)
				Progress = (int)Math.Round(e.GetX() / Track * Max);
			return true;
		}

		// A finger drag from the thumb to position n: down on the thumb, move, up, each through the touch listener first.
		internal void Slide(int n)
		{
			float x0 = Max == 0 ? 0 : (float)Progress / Max * Track, x = Max == 0 ? 0 : (float)Math.Clamp(n, 0, Max) / Max * Track;
			long t = Environment.TickCount64;
			foreach (var a in new[] { MotionEventActions.Down, MotionEventActions.Move, MotionEventActions.Up })
				DispatchTouchEvent(MotionEvent.Obtain(t, t += 50, a, a == MotionEventActions.Down ? x0 : x, MeasuredHeight / 2f, 0));
		}
	}

	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast : Java.Lang.Object
	{
		readonly string _text;
		Toast(string text) { Device.CheckMainThread("a toast can only be made on the main thread"); _text = text; }
		/// <summary>
		/// Context and duration are ignored here, whereas Android shows a Long toast longer than a
		/// Short one.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
		public void Show() => Device.Current.Toast(_text);
	}

	public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }

	// ---- adapters ----
	public abstract class BaseAdapter : Java.Lang.Object
	{
		readonly List<AdapterView> _observers = new List<AdapterView>();
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual void NotifyDataSetChanged() { foreach (var o in _observers.ToList()) o.DataChanged(); }
		internal void Observe(AdapterView v) { if (!_observers.Contains(v)) _observers.Add(v); }
		internal void Unobserve(AdapterView v) => _observers.Remove(v);
	}

	public abstract class ArrayAdapter : BaseAdapter
	{
		readonly Context ArrayContext;
		readonly int _resource;
		protected ArrayAdapter(Context context, int resource) { ArrayContext = context; _resource = resource; }
		public void SetDropDownViewResource(int resource) { } // the stand-in never opens a drop-down list
		internal abstract object ItemAt(int position);
		public override Java.Lang.Object GetItem(int position) => ItemAt(position) is var o && o is Java.Lang.Object j ? j : o == null ? null : new Java.Lang.Wrapper(o);
		public override long GetItemId(int position) => position;
		public override View GetView(int position, View convertView, ViewGroup parent) => Row(_resource, position, convertView, parent);

		// A text row: the host's simple item layouts are one TextView; an app layout must be a TextView.
		View Row(int resource, int position, View convertView, ViewGroup parent)
		{
			var v = convertView ?? (resource == Android.Resource.Layout.SimpleSpinnerItem || resource == Android.Resource.Layout.SimpleSpinnerDropDownItem
				|| resource == Android.Resource.Layout.SimpleListItem1 ? new TextView(ArrayContext)
				: new LayoutInflater(ArrayContext).Inflate(resource, parent, false));
			var tv = v as TextView ?? throw new Java.Lang.IllegalStateException("an ArrayAdapter's row layout must be a single TextView");
			tv.Text = ItemAt(position)?.ToString() ?? "";
			return v;
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		readonly IList<T> _items;
		public ArrayAdapter(Context context, int resource) : this(context, resource, Array.Empty<T>()) { }
		// As Xamarin.Android does, a .NET list handed in is copied into the adapter's own (Java) list:
		// later changes to that list are not seen, changes through the adapter don't reach it.
		public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource) { _items = new List<T>(objects); }
		public override int Count => _items.Count;
		internal override object ItemAt(int position) => _items[position];
		public new T GetItem(int position) => _items[position];
		public int GetPosition(T item) => _items.IndexOf(item);
		public void Add(T item) { _items.Add(item); NotifyDataSetChanged(); }
		public virtual void Clear() { _items.Clear(); NotifyDataSetChanged(); }
	}

	// ---- adapter views ----
	public abstract class AdapterView : ViewGroup
	{
		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; } public View View { get; } public int Position { get; } public long Id { get; }
		}
		public class ItemSelectedEventArgs : ItemClickEventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
		}

		BaseAdapter _adapter;
		readonly Dictionary<int, View> _rows = new Dictionary<int, View>();
		bool _layoutPosted, _needsLayout;
		protected AdapterView(Context context) : base(context) { }
		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		public BaseAdapter Adapter
		{
			get => _adapter;
			set
			{
				_adapter?.Unobserve(this);
				_adapter = value;
				_rows.Clear();
				value?.Observe(this);
				AdapterChanged();
				RequestLayoutPass();
			}
		}
		internal virtual void AdapterChanged() { }
		internal virtual int HeaderCount => 0;
		public virtual int Count => HeaderCount + (_adapter?.Count ?? 0);

		/// <summary>
		/// Android also refuses this, but it throws UnsupportedOperationException rather than
		/// NotSupportedException.
		/// </summary>
		public override void AddView(View child, int index) => throw new NotSupportedException("an adapter view takes its rows from its adapter; views cannot be added to it");
		public override void RemoveView(View child) => throw new NotSupportedException("an adapter view takes its rows from its adapter; views cannot be removed from it");

		internal virtual void DataChanged() => RequestLayoutPass();

		// Layout happens on the main queue, once per request, when the view can be laid out.
		internal void RequestLayoutPass()
		{
			if (IsAttached) CheckThread();
			if (_layoutPosted || Device.Current == null) return;
			_layoutPosted = true;
			Device.Current.Post(() =>
			{
				_layoutPosted = false;
				if (!IsLaidOut) { _needsLayout = true; return; }
				_needsLayout = false;
				LayoutPass();
			});
		}
		internal override void OnAttachedOrShown() { if (_needsLayout) RequestLayoutPass(); }
		internal abstract void LayoutPass();

		/// <summary>The row view at list position pos (header views first), from the adapter, recycling the row it made last time.</summary>
		internal virtual View RowView(int pos)
		{
			if (pos < 0 || pos >= Count) throw new ArgumentOutOfRangeException(nameof(pos), $"position {pos} is not in 0..{Count - 1}");
			_rows.TryGetValue(pos, out var old);
			var v = _adapter.GetView(pos - HeaderCount, old, this) ?? throw new InvalidOperationException("GetView returned null");
			if (v.Parent != null && v.Parent != this) throw new Java.Lang.IllegalStateException("this view is already inside a view group");
			_rows[pos] = v;
			v.Parent = this;
			return v;
		}
		internal IEnumerable<View> AllRowViews => _rows.Values;
		internal long ItemId(int pos) => pos < HeaderCount ? -1 : _adapter.GetItemId(pos - HeaderCount);

		protected void FireItemClick(View view, int pos) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, pos, ItemId(pos)));
		protected void FireItemSelected(View view, int pos) => ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, pos, ItemId(pos)));
		internal abstract void PickItem(int pos);
		internal override string ScreenState() => null;
	}

	public abstract class AbsListView : AdapterView
	{
		public interface IOnScrollListener
		{
			void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
			void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
		}

		IOnScrollListener _scroll;
		int _first, _firstTop, _visible;
		protected AbsListView(Context context) : base(context) { }
		public int FirstVisiblePosition => _first;

		public void SetOnScrollListener(IOnScrollListener l) { _scroll = l; l?.OnScroll(this, _first, _visible, Count); }

		// The rows on screen after the last layout pass (first visible row is child 0).
		public new View GetChildAt(int index) => index >= 0 && index < _visible ? RowView(_first + index) : null;

		public void SetSelectionFromTop(int position, int y)
		{
			if (Adapter == null) return;
			if (position == _first && y == _firstTop) return;
			_first = position; _firstTop = y;
			RequestLayoutPass();
		}

		/// <summary>
		/// A list without a fixed height is taken to be the display height less 300 pixels, whereas
		/// Android uses the list's measured height.
		/// </summary>
		int Viewport => LayoutParameters?.Height >= 0 ? LayoutParameters.Height : (Device.Current?.DisplayHeight ?? 1280) - 300;
		int RowWidth => LayoutParameters?.Width >= 0 ? LayoutParameters.Width : Device.Current?.DisplayWidth ?? 720;

		int Measured(int pos)
		{
			var row = RowView(pos);
			row.Measure(Spec.MakeMeasureSpec(RowWidth, MeasureSpecMode.Exactly), Spec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
			return row.MeasuredHeight;
		}

		internal override void LayoutPass()
		{
			int total = Count;
			_first = Math.Clamp(_first, 0, Math.Max(0, total - 1));
			// As Android fills the list: rows wholly above the top drop out, a gap above the first row is filled.
			while (total > 0 && _firstTop < 0 && _first < total - 1 && _firstTop + Measured(_first) <= 0) _firstTop += Measured(_first++);
			while (_firstTop > 0 && _first > 0) _firstTop -= Measured(--_first);
			if (_first == 0 && _firstTop > 0) _firstTop = 0;
			int top = _firstTop, n = 0;
			while (_first + n < total && top < Viewport)
			{
				int h = Measured(_first + n);
				RowView(_first + n).Top = top;
				top += h;
				n++;
			}
			_visible = n;
			_scroll?.OnScroll(this, _first, _visible, total);
		}

		// A finger drag that leaves position pos at the top (the touch listener sees it first).
		internal void ScrollToPosition(int pos)
		{
			if (pos < 0 || pos >= Count) throw new ArgumentOutOfRangeException(nameof(pos), $"position {pos} is not in 0..{Count - 1}");
			long t = Environment.TickCount64;
			float x = RowWidth / 2f;
			bool consumed = false;
			foreach (var a in new[] { MotionEventActions.Down, MotionEventActions.Move, MotionEventActions.Up })
				consumed |= ListenerConsumes(MotionEvent.Obtain(t, t += 50, a, x, a == MotionEventActions.Down ? Viewport * 0.8f : Viewport * 0.2f, 0));
			if (consumed) return;
			_scroll?.OnScrollStateChanged(this, ScrollState.TouchScroll);
			_first = pos; _firstTop = 0;
			if (IsLaidOut) LayoutPass();
			_scroll?.OnScrollStateChanged(this, ScrollState.Idle);
		}
	}

	public class ListView : AbsListView
	{
		readonly List<View> _headers = new List<View>();
		public ListView(Context context) : base(context) { }
		internal override int HeaderCount => _headers.Count;
		public int HeaderViewsCount => _headers.Count;
		public void AddHeaderView(View v)
		{
			if (v.Parent != null) throw new Java.Lang.IllegalStateException("this view is already inside a view group");
			_headers.Add(v);
			v.Parent = this;
			if (Adapter != null) RequestLayoutPass();
		}
		internal override View RowView(int pos) => pos >= 0 && pos < _headers.Count ? _headers[pos] : base.RowView(pos);
		internal override IEnumerable<View> Children => _headers.Concat(AllRowViews);

		internal override void PickItem(int pos)
		{
			var row = RowView(pos);
			FireItemClick(row, pos);
		}
	}

	public abstract class AbsSpinner : AdapterView
	{
		int _selected = -1, _reported = int.MinValue;
		protected AbsSpinner(Context context) : base(context) { }
		public int SelectedItemPosition => _selected;
		public Java.Lang.Object SelectedItem => _selected >= 0 && _selected < Count ? Adapter.GetItem(_selected) : null;
		internal override void AdapterChanged() { _selected = Count > 0 ? 0 : -1; _reported = int.MinValue; }
		internal override void DataChanged()
		{
			if (_selected >= Count) _selected = Count - 1;
			if (_selected < 0 && Count > 0) _selected = 0;
			base.DataChanged();
		}

		public void SetSelection(int position)
		{
			_selected = position >= 0 && position < Count ? position : -1;
			RequestLayoutPass();
		}

		// As on Android, the selection is reported at layout time when it changed.
		internal override void LayoutPass()
		{
			if (_selected == _reported) return;
			_reported = _selected;
			if (_selected >= 0) FireItemSelected(RowView(_selected), _selected);
		}
		internal override IEnumerable<View> Children => AllRowViews;
	}

	public class Spinner : AbsSpinner
	{
		public Spinner(Context context) : base(context) { }
		internal override void PickItem(int pos)
		{
			if (pos < 0 || pos >= Count) throw new ArgumentOutOfRangeException(nameof(pos), $"position {pos} is not in 0..{Count - 1}");
			SetSelection(pos);
		}
	}

	public class Gallery : AbsSpinner
	{
		public new class LayoutParams : ViewGroup.LayoutParams { public LayoutParams(int w, int h) : base(w, h) { } }
		public Gallery(Context context) : base(context) { }
		internal override void PickItem(int pos)
		{
			var row = RowView(pos);
			SetSelection(pos);
			FireItemClick(row, pos);
		}
	}
}

namespace Android.Webkit
{
	public class WebView : ViewGroup
	{
		public WebView(Context context) : base(context) { }
		public string Data { get; private set; }
		bool _cleared;
		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			// Only the markup is kept. The base URL, MIME type, encoding and history URL are
			// ignored, and nothing is fetched or run as a browser would.
			Data = data; _cleared = false; Invalidate();
		}
		public void ClearView() { _cleared = true; Invalidate(); }

		// The page as plain text: tags dropped, entities decoded, white space collapsed.
		public string PlainText
		{
			get
			{
				if (Data == null || _cleared) return "";
				var s = Regex.Replace(Data, @"<(script|style)[^>]*>.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
				s = Regex.Replace(s, @"<br\s*/?>|</p>|</div>|</li>|</h\d>", "\n", RegexOptions.IgnoreCase);
				s = System.Net.WebUtility.HtmlDecode(Regex.Replace(s, "<[^>]*>", " "));
				var lines = s.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length > 0);
				return string.Join("\n", lines);
			}
		}
		internal override string ScreenState() => Widget.TextView.Quote(PlainText);
	}
}
