// Stand-in for Android's android.view package (View, ViewGroup, LayoutInflater, MotionEvent, ScaleGestureDetector, Window/Display, InputMethodManager) for the stand-in device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using StandIn;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
	public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = unchecked((int)0x80000000) }

	public class View : Java.Lang.Object
	{
		public const int NoId = -1;
		public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }

		public static class MeasureSpec
		{
			const int ModeMask = unchecked((int)0xC0000000);
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | (int)mode;
			public static int GetSize(int spec) => spec & ~ModeMask;
			public static MeasureSpecMode GetMode(int spec) => (MeasureSpecMode)(spec & ModeMask);
		}

		ViewStates _visibility;
		EventHandler _click;
		IOnTouchListener _touch;
		bool _drawPosted;

		public View(Context context) { Context = context; }
		public Context Context { get; }
		public int Id { get; set; } = NoId;
		public Java.Lang.Object Tag { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public ViewGroup Parent { get; internal set; }
		internal bool AttachedRoot;
		public bool Clickable { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Selected { get; set; }
		public int Top { get; internal set; }
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		internal Graphics.Drawables.Drawable Background;
		internal Color? BackgroundColor;

		public event EventHandler Click { add { _click += value; Clickable = true; } remove { _click -= value; } }

		public ViewStates Visibility
		{
			get => _visibility;
			set
			{
				if (IsAttached) CheckThread();
				var old = _visibility;
				_visibility = value;
				if (old == ViewStates.Gone && value != ViewStates.Gone) Relayout();
			}
		}

		// Views that wait for a layout pass (lists, spinners) get one when they can be laid out again.
		internal void Relayout()
		{
			foreach (var v in DescendantsAndSelf()) v.OnAttachedOrShown();
		}
		internal virtual void OnAttachedOrShown() { }

		/// <summary>True when this view and all its ancestors are visible and the top one is the activity's content.</summary>
		public bool IsShown
		{
			get
			{
				for (var v = this; v != null; v = v.Parent)
				{
					if (v.Visibility != ViewStates.Visible) return false;
					if (v.AttachedRoot) return true;
				}
				return false;
			}
		}

		internal bool IsAttached
		{
			get { for (var v = this; v != null; v = v.Parent) if (v.AttachedRoot) return true; return false; }
		}
		internal static void CheckThread() =>
			Device.CheckMainThread("views on the screen can only be changed on the main thread");

		// Laid out: no ancestor gone and attached to the activity's content (invisible views are laid out).
		internal bool IsLaidOut
		{
			get
			{
				for (var v = this; v != null; v = v.Parent)
				{
					if (v.Visibility == ViewStates.Gone) return false;
					if (v.AttachedRoot) return true;
				}
				return false;
			}
		}

		public Java.Lang.Object WindowToken => IsAttached ? (Context as App.Activity)?.Window : null; // gone views are attached too

		public void SetOnTouchListener(IOnTouchListener l) => _touch = l;
		public virtual bool OnTouchEvent(MotionEvent e)
		{
			if (!Enabled) return Clickable;
			if (!Clickable) return false;
			if (e.Action == MotionEventActions.Up) PerformClick();
			return true;
		}
		public virtual bool DispatchTouchEvent(MotionEvent e) => ListenerConsumes(e) || OnTouchEvent(e);
		internal bool ListenerConsumes(MotionEvent e) => _touch != null && Enabled && _touch.OnTouch(this, e);
		public virtual bool PerformClick()
		{
			if (_click == null) return false;
			_click(this, EventArgs.Empty);
			return true;
		}

		// A finger tap in the middle of the view: down, then up.
		internal virtual void Tap()
		{
			if (!Enabled) throw new InvalidOperationException(Device.IdName(this) + " is disabled");
			if (this is Widget.EditText && Context is App.Activity a) a.Focus = this;
			float x = MeasuredWidth / 2f, y = MeasuredHeight / 2f;
			long t = Environment.TickCount64;
			DispatchTouchEvent(MotionEvent.Obtain(t, t, MotionEventActions.Down, x, y, 0));
			DispatchTouchEvent(MotionEvent.Obtain(t, t + 80, MotionEventActions.Up, x, y, 0));
		}

		// A draw pass runs on the main queue once per invalidation while the view is shown.
		public void Invalidate()
		{
			if (IsAttached) CheckThread();
			if (_drawPosted || Device.Current == null) return;
			_drawPosted = true;
			Device.Current.Post(() =>
			{
				_drawPosted = false;
				if (!IsShown) return;
				if (MeasuredWidth == 0 && MeasuredHeight == 0) MeasureInWindow();
				OnDraw(new Canvas());
			});
		}
		protected virtual void OnDraw(Canvas canvas) { }

		internal void MeasureInWindow()
		{
			var d = Device.Current;
			int w = d?.DisplayWidth ?? 720, h = d?.DisplayHeight ?? 1280;
			Measure(ViewGroup.ChildSpec(MeasureSpec.MakeMeasureSpec(w, MeasureSpecMode.Exactly), LayoutParameters?.Width ?? -1),
				ViewGroup.ChildSpec(MeasureSpec.MakeMeasureSpec(h, MeasureSpecMode.Exactly), LayoutParameters?.Height ?? -1));
		}

		public void SetBackgroundColor(Color color) { BackgroundColor = color; Background = null; Invalidate(); }
		public void SetBackgroundResource(int resId)
		{
			Background = resId == 0 ? null : new Graphics.Drawables.BitmapDrawable(BitmapFactory.DecodeResource(Context.Resources, resId));
			BackgroundColor = null;
			Invalidate();
		}

		public void Measure(int widthSpec, int heightSpec)
		{
			var (w, h) = OnMeasureContent(widthSpec, heightSpec);
			MeasuredWidth = Resolve(w, widthSpec);
			MeasuredHeight = Resolve(h, heightSpec);
		}

		// Content size of the view for the given specs; -1 = take what the spec offers (a plain View).
		internal virtual (int w, int h) OnMeasureContent(int widthSpec, int heightSpec) => (-1, -1);

		static int Resolve(int content, int spec)
		{
			int size = MeasureSpec.GetSize(spec);
			switch (MeasureSpec.GetMode(spec))
			{
				case MeasureSpecMode.Exactly: return size;
				case MeasureSpecMode.AtMost: return content < 0 ? size : Math.Min(content, size);
				default: return Math.Max(0, content);
			}
		}

		public View FindViewById(int id) => id == NoId ? null : DescendantsAndSelf().FirstOrDefault(v => v.Id == id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();
		internal IEnumerable<View> DescendantsAndSelf()
		{
			yield return this;
			foreach (var c in Children.ToList())
				foreach (var d in c.DescendantsAndSelf()) yield return d;
		}
		internal IEnumerable<View> Descendants() => DescendantsAndSelf().Skip(1);

		// One line of screen text for this view's own state (after type and id).
		internal virtual string ScreenState() => Clickable && this is not ViewGroup ? "" : null;
	}

	/// <summary>
	/// Concrete here, measuring its children laid over each other through OnMeasureContent. On
	/// Android ViewGroup is abstract, and each subclass measures in its own way.
	/// </summary>
	public class ViewGroup : View
	{
		public class LayoutParams : Java.Lang.Object
		{
			public const int FillParent = -1, MatchParent = -1, WrapContent = -2;
			public int Width { get; set; }
			public int Height { get; set; }
			public LayoutParams(int width, int height) { Width = width; Height = height; }
		}

		readonly List<View> _children = new List<View>();
		public ViewGroup(Context context) : base(context) { }
		internal override IEnumerable<View> Children => _children;
		public int ChildCount => _children.Count;
		public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

		public virtual void AddView(View child) => AddView(child, -1);
		public virtual void AddView(View child, int index)
		{
			if (child == null) throw new Java.Lang.IllegalArgumentException("the view to add is null");
			if (child.Parent != null || child.AttachedRoot)
				throw new Java.Lang.IllegalStateException("this view is already inside a view group; take it out of that one first");
			if (index < -1 || index > _children.Count)
				throw new Java.Lang.IndexOutOfBoundsException($"cannot insert at {index}: the group has {_children.Count} views");
			child.LayoutParameters ??= DefaultLayoutParams();
			if (index < 0) _children.Add(child); else _children.Insert(index, child);
			child.Parent = this;
			if (IsLaidOut) child.Relayout();
			Invalidate();
		}
		internal virtual LayoutParams DefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

		public virtual void RemoveView(View child)
		{
			if (_children.Remove(child)) { child.Parent = null; Invalidate(); }
		}
		/// <summary>
		/// Children are detached without a redraw being posted, unlike RemoveView here. Android's
		/// removeAllViews requests a new layout and a redraw.
		/// </summary>
		public virtual void RemoveAllViews()
		{
			foreach (var c in _children) c.Parent = null;
			_children.Clear();
		}

		// The spec a child gets from this parent's spec and the child's own layout size.
		internal static int ChildSpec(int parentSpec, int childSize)
		{
			int size = MeasureSpec.GetSize(parentSpec);
			var mode = MeasureSpec.GetMode(parentSpec);
			if (childSize >= 0) return MeasureSpec.MakeMeasureSpec(childSize, MeasureSpecMode.Exactly);
			if (mode == MeasureSpecMode.Unspecified) return MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
			return MeasureSpec.MakeMeasureSpec(size, childSize == LayoutParams.MatchParent ? mode : MeasureSpecMode.AtMost);
		}

		// Children stacked along one axis (vertical: heights add up) or laid over each other.
		internal (int w, int h) MeasureChildren(int widthSpec, int heightSpec, bool? vertical)
		{
			int w = 0, h = 0;
			foreach (var c in _children.Where(c => c.Visibility != ViewStates.Gone))
			{
				var lp = c.LayoutParameters ?? DefaultLayoutParams();
				int ws = widthSpec, hs = heightSpec;
				if (vertical == true && MeasureSpec.GetMode(hs) != MeasureSpecMode.Unspecified)
					hs = MeasureSpec.MakeMeasureSpec(Math.Max(0, MeasureSpec.GetSize(hs) - h), MeasureSpec.GetMode(hs));
				if (vertical == false && MeasureSpec.GetMode(ws) != MeasureSpecMode.Unspecified)
					ws = MeasureSpec.MakeMeasureSpec(Math.Max(0, MeasureSpec.GetSize(ws) - w), MeasureSpec.GetMode(ws));
				c.Measure(ChildSpec(ws, lp.Width), ChildSpec(hs, lp.Height));
				if (vertical == true) { h += c.MeasuredHeight; w = Math.Max(w, c.MeasuredWidth); }
				else if (vertical == false) { w += c.MeasuredWidth; h = Math.Max(h, c.MeasuredHeight); }
				else { w = Math.Max(w, c.MeasuredWidth); h = Math.Max(h, c.MeasuredHeight); }
			}
			return (w, h);
		}
		internal override (int w, int h) OnMeasureContent(int ws, int hs) => MeasureChildren(ws, hs, null);
		internal override string ScreenState() => null;
	}

	public class LayoutInflater : Java.Lang.Object
	{
		static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
		readonly Context _context;
		public LayoutInflater(Context context) { _context = context; }

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		/// <summary>Builds the views of Resources/layout/NAME.axml; attaches to root (and returns root) when asked.</summary>
		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var res = Content.Res.Resources.System;
			var doc = XDocument.Load(res.LayoutPath(resource));
			var view = Build(doc.Root, res);
			if (root == null) view.LayoutParameters = null; // without a parent the root's layout_* attributes are dropped, as on Android
			else if (attachToRoot) { root.AddView(view); return root; }
			return view;
		}

		View Build(XElement e, Content.Res.Resources res)
		{
			var type = Device.ViewType(e.Name.LocalName);
			View v;
			try { v = (View)Activator.CreateInstance(type, _context); }
			catch (System.Reflection.TargetInvocationException ex) { throw ex.InnerException; }
			string Attr(string n) => (string)e.Attribute(A + n);
			// Only the attributes read in this method are applied, and any other is ignored.
			// Android hands all of them to the view's (Context, IAttributeSet) constructor.
			v.LayoutParameters = new ViewGroup.LayoutParams(Size(Attr("layout_width")), Size(Attr("layout_height")));
			var id = Attr("id");
			if (id != null) v.Id = res.Id("Id", id.Substring(id.IndexOf('/') + 1));
			switch (Attr("visibility"))
			{
				case "invisible": v.Visibility = ViewStates.Invisible; break;
				case "gone": v.Visibility = ViewStates.Gone; break;
			}
			var bg = Attr("background");
			if (bg != null && bg.StartsWith("@drawable/")) v.SetBackgroundResource(res.Id("Drawable", bg.Substring(10)));
			if (Attr("enabled") == "false") v.Enabled = false;
			// The text is set as written, so a reference such as @string/name is not resolved as
			// Android would resolve it.
			if (v is Widget.TextView tv && Attr("text") is string text) tv.Text = text;
			if (v is Widget.CompoundButton cb && Attr("checked") == "true") cb.Checked = true;
			if (v is Widget.ToggleButton tb) { tb.TextOn = Attr("textOn") ?? tb.TextOn; tb.TextOff = Attr("textOff") ?? tb.TextOff; }
			if (v is Widget.ProgressBar pb)
			{
				if (Attr("max") is string max) pb.Max = int.Parse(max);
				if (Attr("progress") is string p) pb.Progress = int.Parse(p);
			}
			if (v is Widget.ImageView iv && Attr("src") is string src && src.StartsWith("@drawable/"))
				iv.SetImageResource(res.Id("Drawable", src.Substring(10)));
			if (v is Widget.LinearLayout ll && Attr("orientation") == "vertical") ll.Orientation = Widget.Orientation.Vertical;
			foreach (var c in e.Elements())
			{
				var g = v as ViewGroup ?? throw new InvalidOperationException(e.Name.LocalName + " cannot hold child views");
				g.AddView(Build(c, res));
			}
			return v;
		}

		static int Size(string s)
		{
			// A missing layout_width or layout_height gives wrap_content here. Android throws when
			// a view's layout leaves either out.
			if (s == null || s == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
			if (s == "match_parent" || s == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
			float density = Device.Current?.Density ?? 2f;
			// sp is scaled by density alone, not by the user's font size as on Android. Units such
			// as pt, in or mm give a FormatException here, though Android accepts them.
			foreach (var (unit, f) in new[] { ("dip", density), ("dp", density), ("sp", density), ("px", 1f) })
				if (s.EndsWith(unit)) return (int)(float.Parse(s[..^unit.Length], System.Globalization.CultureInfo.InvariantCulture) * f + 0.5f);
			throw new FormatException("layout size " + s);
		}
	}

	public enum MotionEventActions
	{
		Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6,
		Mask = 255, PointerIndexMask = 0xff00, PointerIndexShift = 8
	}

	public class MotionEvent : Java.Lang.Object
	{
		float[] _x, _y;
		int[] _ids;
		public MotionEventActions Action { get; private set; }

		/// <summary>
		/// downTime, eventTime and metaState are dropped, and the event holds one pointer with id
		/// 0. Android's MotionEvent keeps those times and the meta state.
		/// </summary>
		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
			new MotionEvent { Action = action, _x = new[] { x }, _y = new[] { y }, _ids = new[] { 0 } };

		public float GetX() => _x[0];
		public float GetY() => _y[0];
		public float GetX(int pointerIndex) => _x[Check(pointerIndex)];
		public float GetY(int pointerIndex) => _y[Check(pointerIndex)];
		public int GetPointerId(int pointerIndex) => _ids[Check(pointerIndex)];
		public int FindPointerIndex(int pointerId) => Array.IndexOf(_ids, pointerId);
		int Check(int i) => i >= 0 && i < _ids.Length ? i : throw new Java.Lang.IllegalArgumentException("there is no pointer at index " + i);
	}

	// Scale gestures need two pointers; the device's input has one, so scaling never starts.
	public class ScaleGestureDetector : Java.Lang.Object
	{
		public interface IOnScaleGestureListener
		{
			bool OnScale(ScaleGestureDetector detector);
			bool OnScaleBegin(ScaleGestureDetector detector);
			void OnScaleEnd(ScaleGestureDetector detector);
		}

		public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
		{
			public virtual bool OnScale(ScaleGestureDetector detector) => false;
			public virtual bool OnScaleBegin(ScaleGestureDetector detector) => true;
			public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
		}

		public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { }
		public bool IsInProgress => false;
		public float ScaleFactor => 1f;
		public float FocusX => 0f;
		public float FocusY => 0f;
		public bool OnTouchEvent(MotionEvent e) => true;
	}

	public class Display : Java.Lang.Object
	{
		public int Width => Device.Current?.DisplayWidth ?? 720;
	}

	public interface IWindowManager { Display DefaultDisplay { get; } }

	public class Window : Java.Lang.Object
	{
		sealed class WM : Java.Lang.Object, IWindowManager { public Display DefaultDisplay { get; } = new Display(); }
		public IWindowManager WindowManager { get; } = new WM();
	}
}

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(Java.Lang.Object windowToken, HideSoftInputFlags flags)
		{
			if (windowToken == null) return false;
			Device.Current.Record("keyboard hidden");
			return true;
		}
		public bool HideSoftInputFromWindow(Java.Lang.Object windowToken, int flags) => HideSoftInputFromWindow(windowToken, (HideSoftInputFlags)flags);
	}
}
