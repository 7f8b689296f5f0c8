// Stand-in for Android's android.text (TextPaint, Layout, StaticLayout) for the stand-in device: text
// is measured with a fixed character width of half the text size.
using System;
using System.Collections.Generic;

namespace Android.Text
{
	public class TextPaint : Graphics.Paint
	{
	}

	public abstract class Layout : Java.Lang.Object
	{
		public enum Alignment { AlignNormal, AlignOpposite, AlignCenter }
		public abstract int LineCount { get; }
	}

	/// <summary>Text broken into lines of at most width pixels: greedy word wrap, over-long words split.</summary>
	public class StaticLayout : Layout
	{
		readonly List<string> _lines = new List<string>();

		public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingMult, float spacingAdd, bool includePad)
		{
			if (width < 0) throw new ArgumentException("the width to break text into cannot be negative: " + width);
			int max = Math.Max(1, (int)(width / (paint.TextSize * 0.5f)));
			foreach (var para in (source ?? "").Split('\n'))
			{
				var line = "";
				foreach (var w in para.Split(' '))
				{
					var word = w;
					if (line.Length > 0 && line.Length + 1 + word.Length <= max) { line += " " + word; continue; }
					if (line.Length > 0) { _lines.Add(line); line = ""; }
					for (; word.Length > max; word = word.Substring(max)) _lines.Add(word.Substring(0, max));
					line = word;
				}
				_lines.Add(line);
			}
		}

		public override int LineCount => _lines.Count;
	}
}

// Namespaces the app imports without using a type from them.
namespace Android.Text.Method { internal static class NamespaceMarker { } }
namespace Android.Text.Style { internal static class NamespaceMarker { } }
namespace Android.Text.Util { internal static class NamespaceMarker { } }
