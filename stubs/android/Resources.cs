// Stand-in for Android's resource system (android.content.res.Resources, the app's R found through Android.Runtime.ResourceDesigner, the host's android.R) for the stand-in device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException(string message) : base(message) { }
		}

		static Resources _system;
		/// <summary>
		/// Once an app's Resources has been built, this returns that one, because the constructor
		/// stores itself here. Android's Resources.getSystem gives only the system's own resources.
		/// </summary>
		public static Resources System => _system ??= new Resources(null);

		readonly Dictionary<string, Dictionary<int, string>> _names = new Dictionary<string, Dictionary<int, string>>();
		readonly Dictionary<string, Dictionary<string, int>> _ids = new Dictionary<string, Dictionary<string, int>>();
		public readonly string BaseDir;
		public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();

		// Reads the app's R class (named by [assembly: ResourceDesigner]) from the app assembly.
		internal Resources(Assembly app)
		{
			DisplayMetrics.Density = StandIn.Device.Current?.Density ?? 2f;
			if (app == null) return;
			BaseDir = Path.GetDirectoryName(app.Location);
			var attr = app.GetCustomAttribute<Runtime.ResourceDesignerAttribute>()
				?? throw new InvalidOperationException("app assembly has no [assembly: ResourceDesigner]");
			var r = app.GetType(attr.FullName, true);
			// Only the Id, Layout and Drawable classes of R are read. Android resolves every kind
			// of resource, such as strings.
			foreach (var kind in new[] { "Id", "Layout", "Drawable" })
			{
				var names = new Dictionary<int, string>();
				var ids = new Dictionary<string, int>();
				var t = r.GetNestedType(kind);
				if (t != null)
					foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
					{
						int v = (int)f.GetValue(null);
						names.TryAdd(v, f.Name);
						ids[f.Name] = v;
					}
				_names[kind] = names; _ids[kind] = ids;
			}
			_system = this;
		}

		internal string Name(string kind, int id) =>
			_names.TryGetValue(kind, out var d) && d.TryGetValue(id, out var n) ? n : null;
		internal int Id(string kind, string name) =>
			_ids.TryGetValue(kind, out var d) && d.TryGetValue(name, out var v) ? v
			: throw new NotFoundException($"no {kind.ToLowerInvariant()} resource named {name}");

		/// <summary>File of drawable resource <paramref name="id"/>; throws NotFoundException if the id or file is missing.</summary>
		public string DrawablePath(int id)
		{
			var name = Name("Drawable", id) ?? throw new NotFoundException("no drawable has the id 0x" + id.ToString("x"));
			return DrawablePath(name);
		}

		internal string DrawablePath(string name)
		{
			foreach (var ext in new[] { ".png", ".jpg", ".gif" })
			{
				var p = Path.Combine(BaseDir ?? ".", "Resources", "drawable", name + ext);
				if (File.Exists(p)) return p;
			}
			throw new NotFoundException("drawable file missing: Resources/drawable/" + name + ".png");
		}

		internal string LayoutPath(int id)
		{
			var name = Name("Layout", id) ?? throw new NotFoundException("no layout has the id 0x" + id.ToString("x"));
			var p = Path.Combine(BaseDir ?? ".", "Resources", "layout", name + ".axml");
			if (!File.Exists(p)) throw new NotFoundException("layout file missing: Resources/layout/" + name + ".axml");
			return p;
		}
	}
}

namespace Android.Util
{
	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; }
	}
}

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ResourceDesignerAttribute : Attribute
	{
		public string FullName { get; }
		public bool IsApplication { get; set; }
		public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
	}

	public static class ResourceIdManager { public static void UpdateIdValues() { } }
}

namespace Android
{
	// The host's own resources (android.R).
	public static class Resource
	{
		public static class Layout
		{
			public const int SimpleListItem1 = 17367043, SimpleSpinnerItem = 17367048, SimpleSpinnerDropDownItem = 17367049;
		}
	}
}
