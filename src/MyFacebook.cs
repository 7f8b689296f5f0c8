/*
 * Posts a share with title, text, link and image to the user's Facebook feed. PostShare stores the
 * fields and calls SendShare. Without a valid session, SendShare starts authorization with
 * publish_actions and this object as listener. OnComplete then saves token and expiry to the
 * activity's preferences and retries with the stored fields. The constructor restores the saved
 * token. Results go out through the optional MessageCallback, which is copied onto a ShareListener
 * at send time.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.App;
using Android.Runtime;
using Android.Util;
using Android.OS;
using Java.Net;
using Java.Lang;
using Java.IO;
using Com.Facebook.Android;

namespace garmetec
{
	class MyFacebook : Java.Lang.Object, Com.Facebook.Android.Facebook.IDialogListener
	{
		const string LABEL_FACEBOOK_TOKEN = "FacebookToken";
		const string LABEL_FACEBOOK_EXPIRES = "FacebookExpires";

		public MyConst.StringDelegate MessageCallback;

		private Com.Facebook.Android.Facebook _facebookSession;
		private Compatibility.Activity _father;

		string _shareTitle = "";
		string _shareLink = "";
		string _shareText = "";
		string _shareImage = "";

		public MyFacebook(Compatibility.Activity aFather, string aAppID)
		{
			_facebookSession = new Com.Facebook.Android.Facebook("YOUR_FACEBOOK_APP_ID");
			_father = aFather;
			// Restoring the token lets a still valid session post without a login dialog.
			FacebookLoad();
		}

		public void OnComplete(Android.OS.Bundle values)
		{
			// Called after authorize; the session is stored and the share retried only when it is now valid.
			if (_facebookSession.IsSessionValid)
			{
				FacebookSave();
				// The retry uses the fields stored by the last PostShare call.
				SendShare();
			}
		}

		public void OnFacebookError(Com.Facebook.Android.FacebookError error)
		{
			// MessageCallback is optional; when it is null the message is dropped.
			if (MessageCallback != null)
				MessageCallback("Die App hat keine Berechtigung in Ihren Namen zu posten");
			Log.Error("Facebook", error.Message);
			error.PrintStackTrace();
		}

		public void OnError(Com.Facebook.Android.DialogError error)
		{
			if (MessageCallback != null)
				MessageCallback("Fehler");
			Log.Error("Facebook", error.Message);
			error.PrintStackTrace();
		}

		public void OnCancel()
		{
			if (MessageCallback != null)
				MessageCallback("Abbruch");
		}

		private bool FacebookSave()
		{
			// Stored in the activity's own private preferences, so only that activity's
			// GetPreferences sees them.
			ISharedPreferencesEditor editor = _father.GetPreferences(FileCreationMode.Private).Edit();
			editor.PutString(LABEL_FACEBOOK_TOKEN, _facebookSession.AccessToken);
			editor.PutLong(LABEL_FACEBOOK_EXPIRES, _facebookSession.AccessExpires);
			// Commit writes synchronously and returns whether it succeeded.
			return editor.Commit();
		}

		private bool FacebookLoad()
		{
			ISharedPreferences savedSession = _father.GetPreferences(FileCreationMode.Private);

			_facebookSession.AccessToken = savedSession.GetString(LABEL_FACEBOOK_TOKEN, null);
			_facebookSession.AccessExpires = savedSession.GetLong(LABEL_FACEBOOK_EXPIRES, 0);
			return _facebookSession.IsSessionValid;
		}

		private void SendShare()
		{
			string[] permissions = new[] { "publish_actions" };

			if (!_facebookSession.IsSessionValid)
			{
				// Returns at once; the post resumes only through OnComplete, and cancel or error
				// drop it with a message.
				_facebookSession.Authorize(_father, permissions, this);
				return;
			}

			Bundle parameters = new Bundle();
			parameters.PutString("name", "DieLeipzigApp");
			parameters.PutString("caption", _shareTitle);
			parameters.PutString("description", _shareText);
			parameters.PutString("link", _shareLink);
			parameters.PutString("picture", _shareImage);

			AsyncFacebookRunner asyncRunner = new AsyncFacebookRunner(_facebookSession);

			ShareListener sl = new ShareListener(_father);

			// The callback is copied now, so later changes to MessageCallback do not reach this
			// request.
			sl.MessageCallback = MessageCallback;

			// Runs asynchronously; the outcome arrives at the ShareListener, not here.
			asyncRunner.Request("me/feed", parameters, "POST", sl, null);
		}

		public void PostShare(string aTitle, string aText, string aLink, string aImageLink)
		{
			_shareTitle = aTitle;
			_shareText = aText;
			_shareLink = aLink;
			_shareImage = aImageLink;
			SendShare();
		}

		public Com.Facebook.Android.Facebook FacebookSession
		{
			get
			{
				return _facebookSession;
			}
		}

		/// <summary>
		/// Failures are only logged; success is the only case reported through MessageCallback.
		/// </summary>
		public class ShareListener : Java.Lang.Object, AsyncFacebookRunner.IRequestListener
		{
			Compatibility.Activity _father;
			public MyConst.StringDelegate MessageCallback;
			
			public ShareListener(Compatibility.Activity parent)
			{
				_father = parent;
			}

			public void OnFacebookError(Com.Facebook.Android.FacebookError e, Java.Lang.Object state)
			{
				Log.Error("Facebook", e.Message);
				e.PrintStackTrace();
			}

			public void OnFileNotFoundException(Java.IO.FileNotFoundException e, Java.Lang.Object state)
			{
				Log.Error("Facebook", e.Message);
				e.PrintStackTrace();
			}

			public void OnIOException(Java.IO.IOException e, Java.Lang.Object state)
			{
				Log.Error("Facebook", e.Message);
				e.PrintStackTrace();
			}

			public void OnMalformedURLException(Java.Net.MalformedURLException e, Java.Lang.Object state)
			{
				Log.Error("Facebook", e.Message);
				e.PrintStackTrace();
			}

			public void OnComplete(string response, Java.Lang.Object state)
			{
				if (MessageCallback != null)
					MessageCallback("Facebook: Das Angebot wurde geteilt...");
			}
		}
	}
}
