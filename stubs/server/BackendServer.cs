// Stand-in for the app's backend (the servers behind the app's .example hosts): a small Kestrel
// server over an in-memory SQLite database seeded from seed.sql. Routes on the path only, so the
// app reaches it through the proxy setting (requests in absolute form).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SkiaSharp;

namespace GarmetecServer
{
	/// <summary>
	/// Serves the app's HTTP calls from an in-memory SQLite database filled from the embedded
	/// seed.sql. Handle picks a handler by the path up to its last slash and decodes the hex
	/// argument after it with that route's key. Decoding XORs the MD5 of the first four bytes plus
	/// the key over the rest. Handlers read or write the database under mDbLock. Binary answers are
	/// built with Writer and wrapped by Enc, and yes/no answers go out as plain text. Any other
	/// path goes to Picture, and each request adds one line to Log.
	/// </summary>
	public sealed class BackendServer : IDisposable
	{
		// keys of the callers' RequestEncode and of MyWebRequestData.Decode
		const string KeyRequest = "REQUEST_KEY_PLACEHOLDER", KeyAnswer = "SHARED_SECRET_PLACEHOLDER",
			KeyComment = "<API_KEY>", KeyRating = "YOUR_ENCODING_KEY";
		const string OfferHost = "http://www.offers-app.example", AppHost = "http://www.app-server.example";
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		const string Iso = "yyyy-MM-ddTHH:mm:ss";

		readonly object mDbLock = new object();
		readonly List<string> mLog = new List<string>();
		SqliteConnection mDb;
		WebApplication mApp;
		Action<string> mEcho;

		public int Port { get; private set; }
		public IReadOnlyList<string> Log { get { lock (mLog) return mLog.ToArray(); } }

		/// <summary>Starts on 127.0.0.1:port (0 = a free port); echo gets each log line too.</summary>
		public static BackendServer Start(int port = 0, Action<string> echo = null)
		{
			var s = new BackendServer { mEcho = echo };
			s.mDb = new SqliteConnection("Data Source=:memory:");
			s.mDb.Open();
			using (var st = typeof(BackendServer).Assembly.GetManifestResourceStream("seed.sql"))
			using (var rd = new StreamReader(st))
				s.Execute(rd.ReadToEnd());
			var b = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = new string[0], ContentRootPath = AppContext.BaseDirectory });
			b.Logging.ClearProviders();
			b.Services.AddSingleton<IHostLifetime, PlainLifetime>(); // leave Ctrl+C / SIGTERM to the process
			b.WebHost.ConfigureKestrel(o => { o.Listen(IPAddress.Loopback, port); o.Limits.MaxRequestBodySize = 100_000_000; });
			s.mApp = b.Build();
			s.mApp.Run(s.Handle);
			s.mApp.StartAsync().GetAwaiter().GetResult();
			s.Port = new Uri(s.mApp.Urls.First()).Port;
			return s;
		}

		public void Dispose()
		{
			mApp?.StopAsync().GetAwaiter().GetResult();
			(mApp as IDisposable)?.Dispose();
			lock (mDbLock) mDb?.Dispose();
		}

		/// <summary>Test hook: runs SQL on the server's database; args are bound as $1, $2, ….</summary>
		public int Execute(string sql, params object[] args)
		{
			lock (mDbLock)
				using (var c = Cmd(sql, args)) return c.ExecuteNonQuery();
		}

		SqliteCommand Cmd(string sql, object[] args)
		{
			var c = mDb.CreateCommand();
			c.CommandText = sql;
			for (int i = 0; i < args.Length; i++)
				c.Parameters.AddWithValue("$" + (i + 1), args[i] ?? DBNull.Value);
			return c;
		}

		List<Dictionary<string, object>> Query(string sql, params object[] args)
		{
			var res = new List<Dictionary<string, object>>();
			lock (mDbLock)
				using (var c = Cmd(sql, args))
				using (var r = c.ExecuteReader())
					while (r.Read())
					{
						var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
						for (int i = r.FieldCount - 1; i >= 0; i--) row[r.GetName(i)] = r.GetValue(i);
						res.Add(row);
					}
			return res;
		}

		Dictionary<string, object> One(string sql, params object[] args) => Query(sql, args).FirstOrDefault();

		// ---- HTTP ----

		sealed class PlainLifetime : IHostLifetime
		{
			public Task WaitForStartAsync(CancellationToken t) => Task.CompletedTask;
			public Task StopAsync(CancellationToken t) => Task.CompletedTask;
		}

		sealed class HttpError : Exception { public int Code; public HttpError(int code, string msg) : base(msg) { Code = code; } }
		static HttpError Bad(string msg = "bad request") => new HttpError(400, msg);
		static HttpError NotFound() => new HttpError(404, "not found");

		async Task Handle(HttpContext c)
		{
			string path = c.Request.Path.Value ?? "/", info = "", shown = path;
			int code = 200;
			byte[] body;
			string type = "application/octet-stream";
			try
			{
				int slash = path.LastIndexOf('/');
				string route = path.Substring(0, slash + 1).ToLowerInvariant(), arg = path.Substring(slash + 1), text = null;
				if (route.StartsWith("/app/")) shown = path.Substring(0, slash + 1);
				switch (route)
				{
					case "/app/angebote/": body = Offers(info = Dec(arg, KeyRequest)); break;
					case "/app/details/": body = Details(info = Dec(arg, KeyRequest)); break;
					case "/app/kategorien/": body = Categories(info = Dec(arg, KeyRequest)); break;
					case "/app/favoritenpreset/": body = Preset(info = Dec(arg, KeyRequest)); break;
					case "/app/favoriten/": body = Favourites(info = Dec(arg, KeyRequest)); break;
					case "/app/getpins/": body = Pins(info = Dec(arg, KeyRequest)); break;
					case "/app/pindetails/": body = Comments(info = Dec(arg, KeyRequest)); break;
					case "/app/ispetrolstationopen/": text = IsOpen(info = Dec(arg, KeyAnswer)); body = null; break;
					case "/app/savecomment/": text = SaveComment(info = Dec(arg, KeyComment)); body = null; break;
					case "/app/saverating/": text = SaveRating(info = Dec(arg, KeyRating)); body = null; break;
					case "/app/savepin/":
						if (!HttpMethods.IsPost(c.Request.Method) || !c.Request.HasFormContentType) throw Bad("POST form expected");
						var form = await new FormFeature(c.Request, new FormOptions { ValueLengthLimit = int.MaxValue }).ReadFormAsync(c.RequestAborted);
						text = SavePin(info = Dec(form["data"].ToString(), KeyRequest), form["image"].ToString());
						body = null;
						break;
					default: body = Picture(path, c.Request.Query, out type); break;
				}
				if (text != null) { body = Encoding.UTF8.GetBytes(text); type = "text/plain; charset=utf-8"; info += " => " + text; }
			}
			catch (Exception e)
			{
				code = e is HttpError he ? he.Code : e is FormatException || e is OverflowException || e is SqliteException || e is ArgumentException ? 400 : 500;
				body = Encoding.UTF8.GetBytes(e.Message);
				type = "text/plain; charset=utf-8";
				info += " !! " + e.Message.Replace('\n', ' ');
			}
			string note = tNote;
			tNote = null;
			AddLog($"{c.Request.Method} {c.Request.Host}{shown} {info}".TrimEnd() + $" -> {code} {body.Length} B{(note != null ? " (" + note + ")" : "")}");
			c.Response.StatusCode = code;
			c.Response.ContentType = type;
			c.Response.ContentLength = body.Length;
			await c.Response.Body.WriteAsync(body, 0, body.Length);
		}

		void AddLog(string line)
		{
			lock (mLog) mLog.Add(line);
			mEcho?.Invoke(line);
		}

		// ---- wire format (MyMD5, MyWebRequestData) ----

		static byte[] Hash(byte[] b, string key) => MD5.HashData(Encoding.UTF8.GetBytes(Convert.ToHexString(b, 0, 4) + key));

		/// <summary>Hex of MyMD5.ByteArrayEncodeByteArray back to the argument string.</summary>
		static string Dec(string hex, string key)
		{
			if (hex == null || hex.Length < 8) throw Bad("no arguments");
			byte[] b = Convert.FromHexString(hex);
			byte[] h = Hash(b, key);
			for (int i = 4; i < b.Length; i++) b[i] ^= h[(i - 4) & 15];
			return new UTF8Encoding(false, true).GetString(b, 4, b.Length - 4);
		}

		/// <summary>Binary answer as MyWebRequestData.Decode reads it: 4 random bytes, then XOR of length (2 bytes) and payload.</summary>
		static byte[] Enc(Writer w)
		{
			byte[] p = w.ToArray(), b = new byte[p.Length + 6];
			int n = p.Length + 2;
			// The header has two bytes: a longer answer goes out with its length cut, as the app's reader expects of an oversized answer.
			RandomNumberGenerator.Fill(b.AsSpan(0, 4));
			b[4] = (byte)n; b[5] = (byte)(n >> 8);
			p.CopyTo(b, 6);
			byte[] h = Hash(b, KeyAnswer);
			for (int i = 4; i < b.Length; i++) b[i] ^= h[(i - 4) & 15];
			return b;
		}

		sealed class Writer
		{
			readonly MemoryStream mS = new MemoryStream();
			public Writer Byte(int v) { mS.WriteByte((byte)v); return this; }
			public Writer Long(long v, int n) { for (int i = 0; i < n; i++) mS.WriteByte((byte)(v >> (8 * i))); return this; }
			public Writer Str(object s)
			{
				byte[] b = Encoding.UTF8.GetBytes(S(s));
				Long(b.Length, 2); mS.Write(b, 0, b.Length); return this;
			}
			public Writer Bmp(byte[] img) { Long(img?.Length ?? 0, 3); if (img != null) mS.Write(img, 0, img.Length); return this; }
			public byte[] ToArray() => mS.ToArray();
		}

		/// <summary>Splits on ';'; extra fields (a ';' inside a free text) are joined back into field mid.</summary>
		static string[] Fields(string s, int n, int mid, string version)
		{
			var f = s.Split(';').ToList();
			if (f.Count > n && mid >= 0)
			{
				int extra = f.Count - n;
				f[mid] = string.Join(";", f.GetRange(mid, extra + 1));
				f.RemoveRange(mid + 1, extra);
			}
			if (f.Count != n || version != null && (f[0] != version || f[1] != "6")) throw Bad("unexpected arguments");
			return f.ToArray();
		}

		static double D(string s) => double.Parse(s.Trim().Replace(',', '.'), NumberStyles.Float, Inv);
		static int I(string s) { int v = int.Parse(s.Trim(), Inv); if (v < 0) throw Bad("negative"); return v; }
		static string S(object o) => o == null || o is DBNull ? "" : Convert.ToString(o, Inv);
		static double N(object o) => o == null || o is DBNull ? 0 : Convert.ToDouble(o, Inv);
		static long L(object o) => o == null || o is DBNull ? 0 : Convert.ToInt64(o, Inv);
		static long Deg(object o) => (long)Math.Round(N(o) * 1e9);

		static double Km(double lat1, double lng1, double lat2, double lng2)
		{
			double r = Math.PI / 180, a = Math.Sin((lat2 - lat1) * r / 2), b = Math.Sin((lng2 - lng1) * r / 2);
			return 12742 * Math.Asin(Math.Sqrt(a * a + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * b * b));
		}

		/// <summary>Price as the app shows it: "1,99 €", "1,759 €", "1.299,00 €"; none for 0.</summary>
		static string Euro(double p)
		{
			if (p <= 0) return "";
			return p.ToString("#,##0.00#", Inv).Replace(',', '#').Replace('.', ',').Replace('#', '.') + " €";
		}

		// ---- offers ----

		const string OfferJoin = " FROM angebote JOIN kunden ON kunden.ID=angebote.KundenID" +
			" JOIN kunden_adressen ON kunden_adressen.KundenID=angebote.KundenID AND (angebote.AdresseID IS NULL OR angebote.AdresseID=kunden_adressen.ID)" +
			" LEFT JOIN angebote_seiten ON angebote_seiten.AngebotID=angebote.ID";

		/// <summary>The app's WHERE fragment as SQLite runs it: '&&' is AND; one statement only.</summary>
		static string Fragment(string q)
		{
			var sb = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < q.Length; i++)
			{
				char ch = q[i];
				if (ch == '\'') quoted = !quoted;
				else if (!quoted && ch == '&' && i + 1 < q.Length && q[i + 1] == '&') { sb.Append(" AND "); i++; continue; }
				else if (!quoted && ch == ';') throw Bad("one statement only");
				sb.Append(ch);
			}
			if (quoted || q.Trim() == "") throw Bad("bad query");
			return sb.ToString();
		}

		/// <summary>Nearest address per offer within maxKm (online shops, address 0, always), nearest first.</summary>
		List<(long id, long adr, double km, double ratio)> Find(string where, double lat, double lng, double maxKm)
		{
			var best = new Dictionary<long, (long id, long adr, double km, double ratio)>();
			foreach (var r in Query("SELECT angebote.ID AS aid, kunden_adressen.ID AS adr, kunden_adressen.Lat AS lat, kunden_adressen.Lng AS lng," +
				" ifnull(angebote.Preis/angebote.AlterPreis, 9) AS ratio" + OfferJoin + " WHERE (" + where + ")"))
			{
				long id = L(r["aid"]), adr = L(r["adr"]);
				double km = adr == 0 ? 0 : Km(lat, lng, N(r["lat"]), N(r["lng"]));
				if (km > maxKm || best.TryGetValue(id, out var o) && o.km <= km) continue;
				best[id] = (id, adr, km, N(r["ratio"]));
			}
			return best.Values.OrderBy(o => o.km).ThenBy(o => o.id).ToList();
		}

		byte[] Offers(string args)
		{
			var f = Fields(args, 11, 9, "V4");
			int pos = I(f[2]), count = Math.Min(I(f[3]), 40), w = I(f[7]), h = I(f[8]);
			double lat = D(f[4]), lng = D(f[5]), maxKm = D(f[6]);
			if (w > 2048 || h > 2048) throw Bad("picture too large");
			List<(long id, long adr, double km, double ratio)> page;
			if (f[9].Trim().Equals("TOP4", StringComparison.OrdinalIgnoreCase))
				page = pos > 0 ? new List<(long, long, double, double)>() :
					Find("angebote.PetrolStation=0 AND angebote.AlterPreis>0 AND angebote.Preis>0", lat, lng, maxKm)
						.OrderBy(o => o.ratio).ThenBy(o => o.km).Take(Math.Min(4, count)).ToList();
			else
				page = Find(Fragment(f[9]), lat, lng, maxKm).Skip(pos).Take(count).ToList();
			var w8 = new Writer().Byte(page.Count).Byte(3).Str(S(One("SELECT max(Von) AS v FROM angebote WHERE Von<=$1", DateTime.Now.ToString(Iso, Inv))?["v"]));
			foreach (var o in page)
			{
				var r = One("SELECT angebote.*, kunden_adressen.Lat AS lat, kunden_adressen.Lng AS lng FROM angebote, kunden_adressen WHERE angebote.ID=$1 AND kunden_adressen.ID=$2", o.id, o.adr);
				double p = N(r["Preis"]), ap = N(r["AlterPreis"]);
				w8.Long(o.id, 5).Long(o.adr, 5).Str(Euro(p)).Str(ap > p ? Euro(ap) : "")
					.Str(ap > p && p > 0 ? $"-{Math.Round((1 - p / ap) * 100)} %" : "")
					.Long(Deg(r["lat"]), 5).Long(Deg(r["lng"]), 5).Str(r["Titel"]).Str(r["Untertitel"])
					.Str($"{OfferHost}/img/offer/{o.id}/0.png").Str(r["Von"]).Str(r["Privat"]).Long(L(r["Unschaerfe"]), 4);
			}
			w8.Bmp(Strip(page.Select(o => Colour(1, o.id, 0)).ToList(), w, h));
			Note(page.Count + " offers");
			return Enc(w8);
		}

		[ThreadStatic] static string tNote; // what the answer held, for the log line
		static void Note(string s) => tNote = s;

		byte[] Details(string args)
		{
			var f = Fields(args, 10, -1, "V3");
			long id = long.Parse(f[2], Inv), adr = long.Parse(f[3], Inv);
			int w = I(f[4]), h = I(f[5]), logoH = I(f[6]);
			if (w > 2048 || h > 2048 || logoH > 1024) throw Bad("picture too large");
			var r = One("SELECT angebote.*, kunden.*, kunden_adressen.*, kunden.ID AS kid FROM angebote JOIN kunden ON kunden.ID=angebote.KundenID" +
				" JOIN kunden_adressen ON kunden_adressen.KundenID=angebote.KundenID AND kunden_adressen.ID=$2 WHERE angebote.ID=$1", id, adr);
			if (r == null) throw NotFound();
			int n = (int)Math.Min(L(r["Bilder"]), 4);
			string text = S(r["Text"]);
			if (text == "") text = $"<p><b>{WebUtility.HtmlEncode(S(r["Titel"]))}</b></p><p>{WebUtility.HtmlEncode(S(r["Untertitel"]))}</p>";
			var w8 = new Writer().Byte(n).Byte(3).Str(text).Str(S(r["Telefon"]) != "" ? "J" : "N").Str(S(r["Email"]) != "" ? "J" : "N")
				.Str(r["Name1"]).Str(r["Name2"]).Str(r["Strasse"]).Str(r["Hausnr"]).Str(r["PLZ"]).Str(r["Ort"]).Str(r["Beschreibung"])
				.Str(Hours(r["Zeiten"])).Str(r["Email"]).Str(r["Telefon"]).Str(r["Facebook"]).Long(L(r["kid"]), 5);
			for (int i = 1; i <= n; i++) w8.Str($"{OfferHost}/img/offer/{id}/{i}.png");
			w8.Bmp(Strip(Enumerable.Range(1, n).Select(i => Colour(1, id, i)).ToList(), w, h));
			if (logoH <= 0) logoH = 100;
			w8.Bmp(Png(Flat(Colour(2, L(r["kid"]), 0), logoH * 2, logoH)));
			return Enc(w8);
		}

		static string Hours(object z)
		{
			if (z is DBNull) return "Rund um die Uhr";
			return S(z) == "" ? "Zurzeit geschlossen" : S(z).Replace(", ", "<br/>");
		}

		/// <summary>Opening hours "Mo-Fr 07:00-19:00, Sa 08:00-14:00" (NULL: always, '': never) at time t.</summary>
		static bool OpenAt(object z, DateTime t)
		{
			if (z is DBNull) return true;
			string[] days = { "Mo", "Di", "Mi", "Do", "Fr", "Sa", "So" };
			int day = ((int)t.DayOfWeek + 6) % 7, min = t.Hour * 60 + t.Minute;
			foreach (var part in S(z).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
			{
				var p = part.Split(' ');
				var d = p[0].Split('-');
				var tm = p[1].Split('-').Select(x => int.Parse(x.Substring(0, 2), Inv) * 60 + int.Parse(x.Substring(3, 2), Inv)).ToArray();
				if (day >= Array.IndexOf(days, d[0]) && day <= Array.IndexOf(days, d[d.Length - 1]) && min >= tm[0] && min < tm[1]) return true;
			}
			return false;
		}

		string IsOpen(string args)
		{
			var r = One("SELECT Zeiten FROM kunden_adressen WHERE ID=$1", long.Parse(args, Inv));
			if (r == null) throw NotFound();
			return OpenAt(r["Zeiten"], DateTime.Now) ? "true" : "false";
		}

		byte[] Categories(string args)
		{
			Fields(args, 2, -1, "V3");
			var rows = Query("SELECT * FROM kategorien ORDER BY ID");
			var w8 = new Writer().Byte(3).Byte(rows.Count).Byte(0);
			foreach (var r in rows)
				w8.Long(L(r["ID"]), 4).Str(r["Bezeichnung"]).Str(r["Typ"]).Str($"{AppHost}/img/kat/{L(r["ID"])}.png");
			return Enc(w8);
		}

		// ---- devices and favourites ----

		byte[] Preset(string args)
		{
			var f = Fields(args, 5, -1, "V2");
			double lat = D(f[2]), lng = D(f[3]);
			var near = Query("SELECT ID, Lat, Lng FROM kunden_adressen WHERE ID<>0").OrderBy(r => Km(lat, lng, N(r["Lat"]), N(r["Lng"]))).First();
			string app = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
			Execute("INSERT INTO geraete(AppID,PushID,Filialen,Anbieter,Zeit) VALUES($1,'',$2,'',$3)", app, S(near["ID"]), DateTime.Now.ToString(Iso, Inv));
			Note($"branch {near["ID"]}, AppID {app}");
			return Enc(new Writer().Byte(2).Long(L(near["ID"]), 4).Str(app));
		}

		byte[] Favourites(string args)
		{
			var f = Fields(args, 7, -1, "V2");
			if (f[3] != "")
				Execute("INSERT INTO geraete(AppID,PushID,Filialen,Anbieter,Zeit) VALUES($1,$2,$3,$4,$5) ON CONFLICT(AppID) DO UPDATE SET" +
					" PushID=excluded.PushID, Filialen=excluded.Filialen, Anbieter=excluded.Anbieter, Zeit=excluded.Zeit",
					f[3], f[4], f[5], f[6], DateTime.Now.ToString(Iso, Inv));
			return Enc(new Writer().Byte(0));
		}

		// ---- pins ----

		byte[] Pins(string args)
		{
			var f = Fields(args, 6, -1, "V1");
			int pos = I(f[2]), count = Math.Min(I(f[3]), 100);
			double lat = D(f[4]), lng = D(f[5]);
			var page = Query("SELECT ID, Titel, Beschreibung, Ort, Lat, Lng, Likes, Dislikes FROM pins")
				.OrderBy(r => Km(lat, lng, N(r["Lat"]), N(r["Lng"]))).ThenByDescending(r => L(r["ID"])).Skip(pos).Take(count).ToList();
			var w8 = new Writer().Byte(page.Count).Byte(1);
			foreach (var r in page)
				w8.Long(L(r["ID"]), 5).Str(r["Titel"]).Str(r["Beschreibung"]).Str(r["Ort"]).Long(Deg(r["Lat"]), 5).Long(Deg(r["Lng"]), 5)
					.Str($"/pins/{L(r["ID"])}.jpg").Long(L(r["Likes"]), 5).Long(L(r["Dislikes"]), 5);
			Note(page.Count + " pins");
			return Enc(w8);
		}

		byte[] Comments(string args)
		{
			var f = Fields(args, 3, -1, null);
			var rows = Query("SELECT Text, Zeit FROM kommentare WHERE PinID=$1 ORDER BY Zeit DESC, ID DESC LIMIT $3 OFFSET $2",
				long.Parse(f[0], Inv), I(f[1]), Math.Min(I(f[2]), 100));
			var w8 = new Writer().Byte(rows.Count).Byte(1);
			foreach (var r in rows) w8.Str(r["Text"]).Str(r["Zeit"]);
			Note(rows.Count + " comments");
			return Enc(w8);
		}

		/// <summary>A time as the app's DateTime.Now.ToString() wrote it (any culture), else now.</summary>
		static string Time(string s)
		{
			foreach (var c in new[] { CultureInfo.CurrentCulture, Inv, CultureInfo.GetCultureInfo("de-DE"), CultureInfo.GetCultureInfo("en-US") })
				if (DateTime.TryParse(s, c, DateTimeStyles.None, out var t)) return t.ToString(Iso, Inv);
			return DateTime.Now.ToString(Iso, Inv);
		}

		string SaveComment(string args)
		{
			var f = Fields(args, 3, 1, null);
			long pin = long.Parse(f[0], Inv);
			if (One("SELECT ID FROM pins WHERE ID=$1", pin) == null || f[1].Trim() == "") return "false";
			Execute("INSERT INTO kommentare(PinID,Text,Zeit) VALUES($1,$2,$3)", pin, f[1], Time(f[2]));
			return "true";
		}

		string SaveRating(string args)
		{
			var f = Fields(args, 2, -1, null);
			string col = bool.Parse(f[1]) ? "Likes" : "Dislikes";
			return Execute($"UPDATE pins SET {col}={col}+1 WHERE ID=$1", long.Parse(f[0], Inv)) == 1 ? "true" : "false";
		}

		string SavePin(string args, string image)
		{
			var f = Fields(args, 8, 3, "V1");
			byte[] img = string.IsNullOrWhiteSpace(image) ? null : Convert.FromBase64String(image);
			if (img != null && SKBitmap.Decode(img) == null) throw Bad("image is no picture");
			if (f[2].Trim() == "") throw Bad("no title");
			Execute("INSERT INTO pins(Titel,Beschreibung,Ort,Lat,Lng,Zeit,Bild) VALUES($1,$2,$3,$4,$5,$6,$7)",
				f[2], f[3], f[4], D(f[5]), D(f[6]), Time(f[7]), img);
			return "true";
		}

		// ---- pictures ----

		/// <summary>A colour per thing (kind 1 offer, 2 logo, 3 category, 4 pin), flat.</summary>
		static SKColor Colour(int kind, long id, int n) =>
			SKColor.FromHsv((id * 67 + n * 29 + kind * 101) % 360, 45 + (id + n) % 4 * 10, 70 + (kind * 7 + id) % 4 * 8);

		static SKBitmap Flat(SKColor c, int w, int h)
		{
			var b = new SKBitmap(Math.Max(w, 1), Math.Max(h, 1));
			b.Erase(c);
			return b;
		}

		static byte[] Png(SKBitmap b) => Encode(b, SKEncodedImageFormat.Png);

		static byte[] Encode(SKBitmap b, SKEncodedImageFormat fmt)
		{
			using (b)
			using (var img = SKImage.FromBitmap(b))
			using (var d = img.Encode(fmt, 90)) return d.ToArray();
		}

		/// <summary>One PNG of the pictures side by side, exactly (w * count) x h; none when empty.</summary>
		static byte[] Strip(List<SKColor> cols, int w, int h)
		{
			if (cols.Count == 0 || w == 0 || h == 0) return null;
			if ((long)w * cols.Count * h > 16_000_000) throw Bad("picture too large");
			var b = new SKBitmap(w * cols.Count, h);
			using (var cv = new SKCanvas(b))
				for (int i = 0; i < cols.Count; i++)
					using (var p = new SKPaint { Color = cols[i] }) cv.DrawRect(i * w, 0, w, h, p);
			return Png(b);
		}

		/// <summary>The picture at a path: /img/offer/ID/N.png, /img/logo/ID.png, /img/kat/ID.png, /pins/ID.jpg (?w=&h= scale it).</summary>
		byte[] Picture(string path, IQueryCollection q, out string type)
		{
			var m = System.Text.RegularExpressions.Regex.Match(path, @"^/(?:img/(offer|logo|kat)|(pins))/(\d+)(?:/(\d+))?\.(png|jpg)$");
			if (!m.Success) throw NotFound();
			string kind = m.Groups[1].Success ? m.Groups[1].Value : "pins";
			long id = long.Parse(m.Groups[3].Value, Inv);
			int n = m.Groups[4].Success ? int.Parse(m.Groups[4].Value, Inv) : 0;
			var fmt = m.Groups[5].Value == "png" ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg;
			if ((kind == "offer") != m.Groups[4].Success) throw NotFound();
			var r = kind switch
			{
				"offer" => One("SELECT ID FROM angebote WHERE ID=$1 AND Bilder>=$2", id, n),
				"logo" => One("SELECT ID FROM kunden WHERE ID=$1", id),
				"kat" => One("SELECT ID FROM kategorien WHERE ID=$1", id),
				_ => One("SELECT ID, Bild FROM pins WHERE ID=$1", id),
			};
			if (r == null) throw NotFound();
			int.TryParse(q["w"], out int w);
			int.TryParse(q["h"], out int h);
			if (w > 4096 || h > 4096) throw Bad("picture too large");
			type = fmt == SKEncodedImageFormat.Png ? "image/png" : "image/jpeg";
			SKBitmap b;
			if (r.TryGetValue("Bild", out var up) && up is byte[] data)
			{
				if (w == 0 && h == 0) return data;
				b = SKBitmap.Decode(data);
			}
			else
			{
				int k = kind == "offer" ? 1 : kind == "logo" ? 2 : kind == "kat" ? 3 : 4;
				b = kind == "logo" ? Flat(Colour(k, id, n), 200, 100) : kind == "kat" ? Flat(Colour(k, id, n), 120, 120) : Flat(Colour(k, id, n), 320, 240);
			}
			if (w > 0 || h > 0)
			{
				if (w == 0) w = Math.Max(1, b.Width * h / b.Height);
				if (h == 0) h = Math.Max(1, b.Height * w / b.Width);
				using (var old = b) b = old.Resize(new SKImageInfo(w, h), new SKSamplingOptions(SKFilterMode.Linear));
			}
			return Encode(b, fmt);
		}
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 5080;
			for (int i = 0; i + 1 < args.Length; i++)
				if (args[i] == "--port") port = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
			using (var s = BackendServer.Start(port, line => Console.WriteLine(line)))
			{
				Console.WriteLine($"backend stand-in listening on http://127.0.0.1:{s.Port}");
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
