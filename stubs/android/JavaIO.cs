// Stand-in for Java's java.io (File, IOException, FileNotFoundException) and java.net (URL,
// URLConnection, URLEncoder, MalformedURLException) as bound by Xamarin, for the stand-in device.
// URLs are fetched with HttpClient, which honours the default proxy (HTTP_PROXY).
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string pathname) { Path = Normalize(pathname ?? throw new ArgumentNullException(nameof(pathname))); }
		public File(File parent, string child) : this(parent == null ? child : parent.Path + "/" + child) { }

		static string Normalize(string p)
		{
			while (p.Contains("//")) p = p.Replace("//", "/");
			return p.Length > 1 ? p.TrimEnd('/') : p;
		}

		public string Path { get; }
		public string AbsolutePath => System.IO.Path.GetFullPath(Path);
		public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);
		public bool Mkdirs()
		{
			if (Exists()) return false;
			try { Directory.CreateDirectory(Path); return true; } catch (System.IO.IOException) { return false; }
		}
		public override string ToString() => Path;
	}

	public class IOException : Java.Lang.Exception
	{
		public IOException(string message) : base(message) { }
		public IOException(string message, System.Exception inner) : base(message, inner) { }
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException(string message) : base(message) { }
	}
}

namespace Java.Net
{
	public class MalformedURLException : Java.IO.IOException
	{
		public MalformedURLException(string message) : base(message) { }
	}

	public class URL : Java.Lang.Object
	{
		static HttpClient _client;
		static IWebProxy _proxy;
		// One client per default proxy, so a test that points HttpClient.DefaultProxy elsewhere is honoured.
		internal static HttpClient Client
		{
			get
			{
				var p = HttpClient.DefaultProxy;
				lock (typeof(URL))
				{
					if (_client == null || p != _proxy)
					{
						// The 30-second time-out has no counterpart in java.net, whose connections
						// wait without limit by default.
						_client = new HttpClient(new HttpClientHandler { Proxy = p, UseProxy = true }) { Timeout = TimeSpan.FromSeconds(30) };
						_proxy = p;
					}
					return _client;
				}
			}
		}

		readonly System.Uri _uri;
		public URL(string spec)
		{
			// Only http and https are accepted, unlike java.net.URL, which also takes file, ftp
			// and jar URLs.
			if (!System.Uri.TryCreate(spec, UriKind.Absolute, out _uri) || (_uri.Scheme != "http" && _uri.Scheme != "https"))
				throw new MalformedURLException(spec == null || !spec.Contains(':') ? "the URL has no scheme (such as http): " + spec : "only http and https URLs can be opened: " + spec);
		}

		public Stream OpenStream() { var c = OpenConnection(); c.Connect(); return c.InputStream; }
		public URLConnection OpenConnection() => new URLConnection(this);
		public override string ToString() => _uri.OriginalString;

		// The whole answer, or the exception java.net throws for it.
		internal byte[] Fetch()
		{
			HttpResponseMessage r;
			try { r = Client.GetAsync(_uri).GetAwaiter().GetResult(); }
			catch (System.Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException)
			{ throw new Java.IO.IOException(e.Message, e); }
			using (r)
			{
				int code = (int)r.StatusCode;
				if (code == 404 || code == 410) throw new Java.IO.FileNotFoundException(ToString());
				if (code >= 400) throw new Java.IO.IOException($"the server answered {this} with HTTP status {code}");
				return r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
			}
		}
	}

	public class URLConnection : Java.Lang.Object
	{
		readonly URL _url;
		byte[] _body;
		internal URLConnection(URL url) { _url = url; }
		/// <summary>
		/// Connect downloads the whole body at once and InputStream serves it from memory, whereas
		/// java.net streams the body as it is read.
		/// </summary>
		public void Connect() { _body ??= _url.Fetch(); }
		public Stream InputStream { get { Connect(); return new MemoryStream(_body, false); } }
	}

	public static class URLEncoder
	{
		/// <summary>application/x-www-form-urlencoded in UTF-8: space as '+', all but [A-Za-z0-9.-*_] as %XX.</summary>
		public static string Encode(string s)
		{
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
				if (char.IsAsciiLetterOrDigit((char)b) || ".-*_".IndexOf((char)b) >= 0) sb.Append((char)b);
				else if (b == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("X2"));
			return sb.ToString();
		}
	}
}

// Namespaces the app imports without using a type from them.
namespace Java.Util.Zip { internal static class NamespaceMarker { } }
namespace Java.Text { internal static class NamespaceMarker { } }
