// Stand-in for Android's android.util (Log, Base64) for the stand-in device. The log goes to stderr
// only when STANDIN_LOG=1, so the device's stdout keeps just the screen.
using System;
using System.Text;

namespace Android.Util
{
	public static class Log
	{
		static readonly bool On = Environment.GetEnvironmentVariable("STANDIN_LOG") == "1";
		static int Write(char level, string tag, string msg, Exception e = null)
		{
			if (!On) return 0;
			var line = $"{level}/{tag}: {msg}" + (e != null ? "\n" + e : "");
			Console.Error.WriteLine(line);
			return line.Length;
		}
		public static int Debug(string tag, string msg) => Write('D', tag, msg);
		public static int Info(string tag, string msg) => Write('I', tag, msg);
		public static int Error(string tag, string msg) => Write('E', tag, msg);
		public static int Error(string tag, string msg, Exception tr) => Write('E', tag, msg, tr);
	}

	[Flags]
	public enum Base64Flags { Default = 0, NoPadding = 1, NoWrap = 2, Crlf = 4, UrlSafe = 8, NoClose = 16 }

	public static class Base64
	{
		// Default wraps lines at 76 characters, each line (the last too) ending in a newline.
		public static string EncodeToString(byte[] input, Base64Flags flags)
		{
			var s = Convert.ToBase64String(input);
			if (flags.HasFlag(Base64Flags.UrlSafe)) s = s.Replace('+', '-').Replace('/', '_');
			if (flags.HasFlag(Base64Flags.NoPadding)) s = s.TrimEnd('=');
			if (flags.HasFlag(Base64Flags.NoWrap) || s.Length == 0) return s;
			var nl = flags.HasFlag(Base64Flags.Crlf) ? "\r\n" : "\n";
			var sb = new StringBuilder(s.Length + s.Length / 38 + 2);
			for (int i = 0; i < s.Length; i += 76) sb.Append(s, i, Math.Min(76, s.Length - i)).Append(nl);
			return sb.ToString();
		}
	}
}
