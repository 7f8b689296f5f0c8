// Stand-in for Android's android.graphics (Bitmap, BitmapFactory, Canvas, Color, Paint, Rect) and
// android.graphics.drawable for the stand-in device: bitmaps hold real pixels (SkiaSharp).
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
	public class Bitmap : Java.Lang.Object
	{
		public enum CompressFormat { Jpeg, Png }
		public sealed class Config : Java.Lang.Object { public static readonly Config Argb8888 = new Config(); }

		SKBitmap _sk;
		public Bitmap(SKBitmap sk) { _sk = sk ?? throw new ArgumentNullException(nameof(sk)); Width = sk.Width; Height = sk.Height; }

		/// <summary>The pixels; throws once the bitmap is recycled, as Android does on use.</summary>
		public SKBitmap Native => _sk ?? throw new Java.Lang.IllegalStateException("this bitmap has been recycled and cannot be used any more");
		public int Width { get; }
		public int Height { get; }
		public bool IsRecycled => _sk == null;
		public void Recycle() { _sk?.Dispose(); _sk = null; }
		protected override void Dispose(bool disposing) => Recycle();
		/// <summary>
		/// Config and isMutable are ignored, so the copy is always RGBA 8888, unlike Android, which
		/// copies into the requested config and makes the copy immutable unless asked otherwise.
		/// </summary>
		public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Native.Copy(SKColorType.Rgba8888));

		/// <summary>
		/// Quality outside 0 to 100 is clamped here, whereas Android's Compress throws
		/// IllegalArgumentException for it.
		/// </summary>
		public bool Compress(CompressFormat format, int quality, Stream stream) =>
			Native.Encode(stream, format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, Math.Clamp(quality, 0, 100));

		// As on Android, asking for the whole bitmap unchanged hands back the same (immutable) bitmap.
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			if (dstWidth <= 0 || dstHeight <= 0) throw new Java.Lang.IllegalArgumentException("the new width and height must both be at least 1");
			if (dstWidth == src.Width && dstHeight == src.Height) { _ = src.Native; return src; }
			var dst = new SKBitmap(new SKImageInfo(dstWidth, dstHeight, src.Native.ColorType, src.Native.AlphaType));
			src.Native.ScalePixels(dst, filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest));
			return new Bitmap(dst);
		}

		public static Bitmap CreateBitmap(Bitmap src, int x, int y, int width, int height)
		{
			if (x < 0 || y < 0) throw new Java.Lang.IllegalArgumentException("the area cannot start left of or above the bitmap");
			if (width <= 0 || height <= 0) throw new Java.Lang.IllegalArgumentException("the area must be at least 1 pixel wide and high");
			if (x + width > src.Width) throw new Java.Lang.IllegalArgumentException("the area goes past the right edge of the bitmap");
			if (y + height > src.Height) throw new Java.Lang.IllegalArgumentException("the area goes past the bottom edge of the bitmap");
			if (x == 0 && y == 0 && width == src.Width && height == src.Height) { _ = src.Native; return src; }
			var sub = new SKBitmap();
			if (!src.Native.ExtractSubset(sub, SKRectI.Create(x, y, width, height))) throw new Java.Lang.IllegalArgumentException("bad subset");
			using (sub) return new Bitmap(sub.Copy());
		}
	}

	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		public static Bitmap DecodeResource(Content.Res.Resources res, int id) => DecodeFile(res.DrawablePath(id), null);
		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			byte[] data;
			try { data = File.ReadAllBytes(pathName); }
			catch (Exception e) { Util.Log.Error("BitmapFactory", "cannot read the picture file: " + e.Message); return Fail(opts); }
			return Decode(data, 0, data.Length, opts);
		}
		public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);
		/// <summary>
		/// outPadding is never filled here, unlike Android, which writes a nine-patch's padding
		/// into it.
		/// </summary>
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			if (stream == null) return null;
			var ms = new MemoryStream();
			stream.CopyTo(ms);
			return Decode(ms.GetBuffer(), 0, (int)ms.Length, opts);
		}
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => Decode(data, offset, length, null);

		static Bitmap Fail(Options o)
		{
			if (o != null) o.OutWidth = o.OutHeight = -1;
			return null;
		}

		// Bounds only, or pixels at 1/n (n: InSampleSize rounded down to a power of two).
		static Bitmap Decode(byte[] data, int offset, int length, Options o)
		{
			if (offset < 0 || length < 0 || offset + length > data.Length) throw new Java.Lang.IndexOutOfBoundsException("offset/length out of range");
			using var skData = SKData.CreateCopy(new ReadOnlySpan<byte>(data, offset, length));
			using var codec = SKCodec.Create(skData);
			if (codec == null) return Fail(o);
			int w = codec.Info.Width, h = codec.Info.Height;
			if (o != null && o.InJustDecodeBounds) { o.OutWidth = w; o.OutHeight = h; return null; }
			var sk = SKBitmap.Decode(codec);
			if (sk == null) return Fail(o);
			int n = 1;
			while (o != null && n * 2 <= o.InSampleSize) n *= 2;
			if (n > 1)
			{
				// JPEG decoders round the sampled size up, the others down.
				bool jpeg = codec.EncodedFormat == SKEncodedImageFormat.Jpeg;
				int sw = Math.Max(1, jpeg ? (w + n - 1) / n : w / n), sh = Math.Max(1, jpeg ? (h + n - 1) / n : h / n);
				var small = new SKBitmap(new SKImageInfo(sw, sh, sk.ColorType, sk.AlphaType));
				sk.ScalePixels(small, new SKSamplingOptions(SKFilterMode.Linear));
				sk.Dispose();
				sk = small;
			}
			if (o != null) { o.OutWidth = sk.Width; o.OutHeight = sk.Height; }
			return new Bitmap(sk);
		}
	}

	/// <summary>A canvas that draws nowhere (the stand-in screen is text).</summary>
	public class Canvas : Java.Lang.Object
	{
		int _saves;
		public int Save() => ++_saves;
		public void Restore()
		{
			if (_saves == 0) throw new Java.Lang.IllegalStateException("Restore was called more often than Save");
			_saves--;
		}
		/// <summary>
		/// Translate and Scale change nothing here, unlike Android, where they change the matrix
		/// that later drawing uses.
		/// </summary>
		public void Translate(float dx, float dy) { }
		public void Scale(float sx, float sy) { }
		/// <summary>
		/// Nothing is drawn, and only a recycled bitmap is refused, which Android also refuses with
		/// a RuntimeException.
		/// </summary>
		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
		{
			if (bitmap.IsRecycled) throw new Java.Lang.RuntimeException("cannot draw a bitmap that has been recycled: " + bitmap);
		}
	}

	public struct Color
	{
		public byte A, R, G, B;
		public Color(int argb) { A = (byte)(argb >> 24); R = (byte)(argb >> 16); G = (byte)(argb >> 8); B = (byte)argb; }
		public static Color Argb(int a, int r, int g, int b) => new Color((a << 24) | ((r & 255) << 16) | ((g & 255) << 8) | (b & 255));
		public static Color Rgb(int r, int g, int b) => Argb(255, r, g, b);
		public static Color White => Rgb(255, 255, 255);
		public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;
		public override string ToString() => "#" + ((uint)ToArgb()).ToString("X8");
	}

	[Flags]
	public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, Dither = 4, UnderlineText = 8, StrikeThruText = 16, FakeBoldText = 32 }

	public class Paint : Java.Lang.Object
	{
		public PaintFlags Flags { get; set; }
		public float TextSize { get; set; } = 12;
	}

	/// <summary>
	/// Empty here, unlike Android's Rect, which holds left, top, right and bottom coordinates.
	/// </summary>
	public class Rect : Java.Lang.Object
	{
	}
}

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		public virtual int IntrinsicWidth => -1;
		public virtual int IntrinsicHeight => -1;
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
		public override int IntrinsicWidth => Bitmap?.Width ?? -1;
		public override int IntrinsicHeight => Bitmap?.Height ?? -1;
	}
}
