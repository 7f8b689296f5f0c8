// Stand-in for the Facebook Android SDK (Com.Facebook.Android: Facebook, AsyncFacebookRunner) for the
// stand-in device: a plain stand-in for the sign-in service. Sign-in always succeeds (a token valid
// for an hour) and a Graph request is recorded by the device, not sent anywhere.
using System;
using System.Linq;
using System.Threading;
using StandIn;
using Bundle = global::Android.OS.Bundle;

namespace Com.Facebook.Android
{
	public class Facebook : Java.Lang.Object
	{
		public interface IDialogListener
		{
			void OnComplete(Bundle values);
			void OnFacebookError(FacebookError e);
			void OnError(DialogError e);
			void OnCancel();
		}

		public Facebook(string appId) { if (appId == null) throw new ArgumentException("a Facebook session needs the app's id"); }
		public string AccessToken { get; set; }
		/// <summary>Expiry in ms since 1970; 0 means it never expires.</summary>
		public long AccessExpires { get; set; }
		public bool IsSessionValid => AccessToken != null && (AccessExpires == 0 || AccessExpires > Now);
		internal static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		// The login dialog, answered at once: a new token; the listener hears of it on the main thread.
		public void Authorize(global::Android.App.Activity activity, string[] permissions, IDialogListener listener)
		{
			AccessToken = "standin-" + Guid.NewGuid().ToString("N");
			AccessExpires = Now + 3600 * 1000;
			Device.Current.Record("facebook authorize " + string.Join(",", permissions ?? new string[0]));
			var values = new Bundle();
			values.PutString("access_token", AccessToken);
			values.PutString("expires_in", "3600");
			Device.Current.Post(() => listener.OnComplete(values));
		}
	}

	public class FacebookError : Java.Lang.Throwable
	{
	}

	public class DialogError : Java.Lang.Throwable
	{
	}

	public class AsyncFacebookRunner : Java.Lang.Object
	{
		public interface IRequestListener
		{
			void OnComplete(string response, Java.Lang.Object state);
			void OnIOException(Java.IO.IOException e, Java.Lang.Object state);
			void OnFileNotFoundException(Java.IO.FileNotFoundException e, Java.Lang.Object state);
			void OnMalformedURLException(Java.Net.MalformedURLException e, Java.Lang.Object state);
			void OnFacebookError(FacebookError e, Java.Lang.Object state);
		}

		readonly Facebook _fb;
		public AsyncFacebookRunner(Facebook fb) { _fb = fb; }

		/// <summary>
		/// Records "facebook METHOD path key=value …" (a valid session only) and answers on a background
		/// thread with the Graph API's JSON: the new object's id, or the OAuth error without a session.
		/// </summary>
		public void Request(string graphPath, Bundle parameters, string httpMethod, IRequestListener listener, Java.Lang.Object state)
		{
			string response;
			if (_fb.IsSessionValid)
			{
				var args = parameters?.KeySet().Select(k => k + "=" + parameters.Get(k)) ?? Enumerable.Empty<string>();
				Device.Current.Record(string.Join(" ", new[] { "facebook", httpMethod ?? "GET", graphPath }.Concat(args)));
				response = "{\"id\":\"" + Guid.NewGuid().ToString("N") + "\"}";
			}
			else
				response = "{\"error\":{\"type\":\"OAuthException\",\"message\":\"not signed in: this request needs a valid access token\"}}";
			new Thread(() => listener.OnComplete(response, state)) { IsBackground = true, Name = "facebook request" }.Start();
		}
	}
}
