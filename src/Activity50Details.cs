/*
 * Shows the details of one offer. OnCreate binds the image slots, the contact, favourite,
 * Facebook, map and vendor buttons, and the text fields. ShowAngebotDetails then fills them from a
 * preview that already has its Data. A preview without Data goes to StartDataThread, which runs an
 * Angebote_DataThread, and that thread is stopped on pause or when a new load starts. The HTML
 * description is not set right away: ShowAngebotDetails detaches and clears the WebView, then
 * posts a delayed message, and MyWebViewHandler answers it by calling OnWebViewHandle, which loads
 * the HTML and reinserts the view. The SetState override shows the detail layouts only in the
 * Details state.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Provider;
using Android.Webkit;
using Compatibility = garmetec.Compatibility;

namespace garmetec
{
    /// <summary>
    /// Relies on the inherited Preview, Favs, CurrentState and SetState; Activity60Liste builds on
    /// this class in turn.
    /// </summary>
    [Activity(Label = "Activity50Details")]
    public class Activity50Details : Activity40Anbieter
    {
        /// <summary>
        /// Background loader for an offer whose Data is still null. Only one is kept:
        /// StartDataThread stops the previous one, and StopDataThread drops it on pause.
        /// </summary>
        private Angebote_DataThread mDataThread;
        private Compatibility.LinearLayout mDetailAngebot;
        private Compatibility.LinearLayout mDetailBilder;
        private Compatibility.LinearLayout mFeedbackLayout;
        private Compatibility.LinearLayout mMapLayout;
        private Compatibility.ImageButton mBtnAnrufen;
        private Compatibility.ImageButton mBtnMailen;
        private Compatibility.ImageButton mBtnAnbieter;
        private Compatibility.ImageButton mFacebookButton;
        private Compatibility.ImageButton mFeedbackButton;
        private Compatibility.ImageButton mBtnShowMap;
        private Compatibility.MyTextView mFeedbackText;
        /// <summary>
        /// Slot 0 shows the preview graphic, and slots 1 to 4 show up to four entries of
        /// Preview.Data.Images, so a fifth or later image is never displayed.
        /// </summary>
        private Compatibility.ImageButton[] mBtnAngeboteImages = new Compatibility.ImageButton[5];
        private Compatibility.MyTextView mAngeboteTitle;
        private Compatibility.MyTextView mAngeboteSubTitle;
        private Compatibility.MyTextView mAngeboteAlterPreis;
        private Compatibility.MyTextView mAngebotePreis;
        private Compatibility.MyTextView mAngeboteRabatt;
        private Compatibility.MyTextView mAngeboteEntfernung;
        private Compatibility.WebView mAngeboteText;
        private Compatibility.MyTextView mAngeboteAnbieterName;
        private Compatibility.MyTextView mAngeboteAnbieterStrasse;
        private Compatibility.MyTextView mAngeboteAnbieterOrt;
        private Compatibility.ToggleButton mBtnFavorit;
        /// <summary>
        /// Defers the WebView HTML load; ShowAngebotDetails posts to it and OnWebViewHandle is the
        /// receiver.
        /// </summary>
        private MyWebViewHandler mHandler;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Each lambda captures a literal index, so each button passes its own slot number to
            // ShowGallery.
            mBtnAngeboteImages[0] = FindViewById<Compatibility.ImageButton>(Resource.Id.BtnErstesAngebotBild);
            mBtnAngeboteImages[0].Click += (o, e) => { ShowGallery(0); };
            mBtnAngeboteImages[1] = FindViewById<Compatibility.ImageButton>(Resource.Id.BtnAngebot1);
            mBtnAngeboteImages[1].Click += (o, e) => { ShowGallery(1); };
            mBtnAngeboteImages[2] = FindViewById<Compatibility.ImageButton>(Resource.Id.BtnAngebot2);
            mBtnAngeboteImages[2].Click += (o, e) => { ShowGallery(2); };
            mBtnAngeboteImages[3] = FindViewById<Compatibility.ImageButton>(Resource.Id.BtnAngebot3);
            mBtnAngeboteImages[3].Click += (o, e) => { ShowGallery(3); };
            mBtnAngeboteImages[4] = FindViewById<Compatibility.ImageButton>(Resource.Id.BtnAngebot4);
            mBtnAngeboteImages[4].Click += (o, e) => { ShowGallery(4); };

            mFacebookButton = FindViewById<Compatibility.ImageButton>(Resource.Id.BtnFacebook);
            // The button is wired only when MyParams.FACEBOOK is set; otherwise it is set to Gone,
            // which also frees its layout space.
            if (MyParams.FACEBOOK)
            {
                mFacebookButton.Visibility = ViewStates.Visible;
                // Title, subtitle, link and image are read from Preview at click time, so the post
                // uses whichever offer is shown at that moment.
                mFacebookButton.Click += (o, e) => { FacebookPost(Preview.Title, Preview.SubTitle, Preview.Data.FacebookLink, Preview.ImageUrl, new MyConst.StringDelegate(FacebookCallback)); };
            }
            else
            {
                mFacebookButton.Visibility = ViewStates.Gone;
            }

            mBtnAnrufen = FindViewById<Compatibility.ImageButton>(Resource.Id.BtnAnrufen);
            mBtnAnrufen.Click += (o, e) => { BtnAnrufenClick(); };
            mBtnMailen = FindViewById<Compatibility.ImageButton>(Resource.Id.BtnMailen);
            // Mail and feedback share BtnMailenClick and differ only in the MailMode they pass.
            mBtnMailen.Click += (o, e) => { BtnMailenClick(Activity40Anbieter.MailMode.mail); };
            mBtnAnbieter = FindViewById<Compatibility.ImageButton>(Resource.Id.BtnAnbieter);
            mBtnAnbieter.Click += (o, e) => { BtnAnbieterClick(); };
            mFeedbackButton = FindViewById<Compatibility.ImageButton>(Resource.Id.BtnFeedback);
            mFeedbackButton.Click += (o, e) => { BtnMailenClick(Activity40Anbieter.MailMode.feedback); };
            mBtnFavorit = FindViewById<Compatibility.ToggleButton>(Resource.Id.BtnFavorit);
            mBtnFavorit.Click += (o, e) => { BtnFilialeFavoritClick(mBtnFavorit); };

            mDetailAngebot = FindViewById<Compatibility.LinearLayout>(Resource.Id.AngebotDetail);
            mDetailBilder = FindViewById<Compatibility.LinearLayout>(Resource.Id.DetailBilder);
            mFeedbackLayout = FindViewById<Compatibility.LinearLayout>(Resource.Id.FeedbackPerMail);
            mMapLayout = FindViewById<Compatibility.LinearLayout>(Resource.Id.BtnShowMapLayout);

            mAngeboteTitle = FindViewById<Compatibility.MyTextView>(Resource.Id.AngeboteTitle);
            mAngeboteSubTitle = FindViewById<Compatibility.MyTextView>(Resource.Id.AngeboteSubTitle);
            mAngeboteEntfernung = FindViewById<Compatibility.MyTextView>(Resource.Id.AngeboteEntfernung);
            mAngeboteAlterPreis = FindViewById<Compatibility.MyTextView>(Resource.Id.AngeboteAlterPreis);
            mAngebotePreis = FindViewById<Compatibility.MyTextView>(Resource.Id.AngebotePreis);
            mAngeboteRabatt = FindViewById<Compatibility.MyTextView>(Resource.Id.AngeboteRabatt);
            mAngeboteText = FindViewById<Compatibility.WebView>(Resource.Id.AngeboteText);
            mAngeboteAnbieterName = FindViewById<Compatibility.MyTextView>(Resource.Id.AngeboteAnbieterName);
            mAngeboteAnbieterStrasse = FindViewById<Compatibility.MyTextView>(Resource.Id.AngeboteAnbieterStrasse);

            mAngeboteAnbieterOrt = FindViewById<Compatibility.MyTextView>(Resource.Id.AngeboteAnbieterOrt);

            // nur bei OnlineShop
            mAngeboteAnbieterStrasse.Click += callOnlineShop;
            mAngeboteEntfernung.Click += callOnlineShop;
            mAngeboteAnbieterName.Click += callOnlineShop;
            mAngeboteAnbieterOrt.Click += callOnlineShop;

            // Created on the UI thread, so the parameterless Handler binds to that thread's looper
            // and HandleMessage runs there.
            mHandler = new MyWebViewHandler(this);

            mBtnShowMap = FindViewById<Compatibility.ImageButton>(Resource.Id.btnShowMap);
            mBtnShowMap.Click += (o, e) => { 
                // ToString follows the current culture, so a decimal comma is replaced with a
                // point for the geo URI; for example 48,137 and 11,575 give geo:48.137,11.575. The
                // query part is the URL-encoded "town, street" text.
                var geoUri = Android.Net.Uri.Parse("geo:" + Preview.Lat.ToString().Replace(',', '.') + "," + 
                    Preview.Lng.ToString().Replace(',', '.') + "?q=" + ( Java.Net.URLEncoder.Encode(Preview.Data.AnbieterOrt + ", " + Preview.Data.AnbieterStrasse)));
		        // Any installed app that handles geo URIs with the VIEW action can answer this
		        // intent.
		        Intent intent = new Intent ("android.intent.action.VIEW", geoUri);
		        StartActivity (intent);
	        };
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Ends any running detail load when the activity leaves the foreground; a later tap
            // starts a fresh thread.
            StopDataThread();
        }

        /// <summary>
        /// Runs on the UI thread about 200 ms after ShowAngebotDetails, through MyWebViewHandler.
        /// The template carries a {0} placeholder for Preview.Data.Text.
        /// </summary>
        public void OnWebViewHandle()
        {
            mAngeboteText.SetHtmlData(Preview.Data.Text, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><html>\r\n<head><meta http-equiv=\"content-Type\" content=\"text/html; charset=utf-8\"/>" +
                    "\r\n<style>html, body {{font-family: Arial,Verdana, sans-serif; font-size: 8pt; color: #343535;background-color: #F2F2F2}}>" +
                    "\r\n</style></head><body>{0}</html> ");
            // A second pending message finds the text already added.
            mDetailAngebot.RemoveView(mAngeboteText);
            // Reinserted at child index 3 of mDetailAngebot, so the detail container's layout must
            // keep that position for the text.
            mDetailAngebot.AddView(mAngeboteText, 3);
        }

        public void StartDataThread(Angebote_Preview aPreview)
        {
            // Shows the loading dialog first, then stops any running loader before creating its
            // replacement, so only one loader exists at a time.
            ShowProgressDialog("Laden ...");
            if (mDataThread != null)
            {
                mDataThread.Stop(true);
            }
            mDataThread = new Angebote_DataThread(this, aPreview,
                dp2px(63f), dp2px(63f), dp2px(70f));
            mDataThread.Start();
        }

        /// <summary>
        /// With no thread it does nothing, and a thread that never started is dropped without
        /// calling Stop, so repeated calls do no harm.
        /// </summary>
        private void StopDataThread()
        {
            if (mDataThread != null)
            {
                if (mDataThread.Started)
                {
                    mDataThread.Stop(true);
                }
                mDataThread = null;
            }
        }

        public void ShowAngebotDetails(Angebote_Preview aPreview)
        {
            // With no Data loaded, it reapplies the current state instead of switching to Details,
            // and the screen stays as it was.
            if (aPreview.Data == null)
            {
                SetState(CurrentState);
                return;
            }
            // Preview must be assigned before SetState, because the Details branch of SetState
            // reads Preview.AdressId and Preview.Data.Images.
            Preview = aPreview;
            SetState(ActivityState.Details);
			ResetScrollView ();
            mBtnAngeboteImages[0].SetImageBitmap(Preview.Preview.Graphic);
            // With Data.Images empty the whole row is hidden. Otherwise slot i (1 to 4) shows
            // Images[i-1] when it exists; with 2 images, slots 1 and 2 are shown and slots 3 and 4
            // are hidden.
            if (Preview.Data.Images.Count == 0)
            {
                Compatibility.Hide(mDetailBilder);
            }
            else
            {
                Compatibility.Show(mDetailBilder);
                for (int i = 1; i < mBtnAngeboteImages.Length; i++)
                {
                    if (i - 1 < Preview.Data.Images.Count)
                    {
                        mBtnAngeboteImages[i].SetImageBitmap(Preview.Data.Images[i - 1].Graphic);
                        Compatibility.Show(mBtnAngeboteImages[i]);
                    }
                    else
                    {
                        Compatibility.Hide(mBtnAngeboteImages[i]);
                    }
                }
            }
            mAngeboteTitle.Text = Preview.Title;
            mAngeboteSubTitle.Text = Preview.SubTitle;
            mAngeboteEntfernung.Text = Preview.Entfernung();
            mAngeboteAlterPreis.Text = Preview.AlterPreisText;

            // The WebView is detached and cleared now, and its content is loaded 200 ms later by
            // OnWebViewHandle through mHandler, which also puts it back at index 3.
            mDetailAngebot.RemoveView(mAngeboteText);
            mAngeboteText.ClearView();
            mHandler.SendMessageDelayed(mHandler.ObtainMessage(0), 200);

            // OR-ing keeps the view's other paint flags and adds strike-through for the old price;
            // repeating it on each call leaves the flag set.
            mAngeboteAlterPreis.PaintFlags = mAngeboteAlterPreis.PaintFlags | PaintFlags.StrikeThruText;
            mAngebotePreis.Text = Preview.PreisText;
            mAngeboteRabatt.Text = Preview.RabattText;
            mAngeboteAnbieterName.Text = Preview.Data.AnbieterName1;
            // When Privat equals "P", street and town are blanked, so only the vendor name
            // appears.
            if (Preview.Privat != "P")
            {
                mAngeboteAnbieterStrasse.Text = Preview.Data.AnbieterStrasse;
                mAngeboteAnbieterOrt.Text = Preview.Data.AnbieterOrt;
            }
            else
            {
                mAngeboteAnbieterStrasse.Text = "";
                mAngeboteAnbieterOrt.Text = "";
            }
            // The call and mail buttons follow Data.IsTelefon and Data.IsEmail.
            Compatibility.SetVisible(mBtnAnrufen, Preview.Data.IsTelefon);
            Compatibility.SetVisible(mBtnMailen, Preview.Data.IsEmail);
            mBtnFavorit.Checked = Favs.ContainsFiliale(Preview.AdressId);

            //Anbieter Button nur wenn kein Spritpreis
            int lSpritpreis = -1;
            // The title is compared exactly against every entry of Activity35Settings.Benzinarten.
            // Any match sets lSpritpreis to 1 and hides the vendor button; with no match it stays
            // -1 and the button is shown.
            foreach (string item in Activity35Settings.Benzinarten)
            {
                if (mAngeboteTitle.Text == item) lSpritpreis = 1;
            }
            if (lSpritpreis > 0)
            {
                Compatibility.Hide(mBtnAnbieter);
            }
            else
            {
                Compatibility.Show(mBtnAnbieter);
            }
        }

        private void BtnAnbieterClick()
        {
            SetAnbieterData();
            SetState(ActivityState.Anbieter);
        }

        /// <summary>
        /// When Click fires, Checked already holds the toggled value, so checked means add and
        /// unchecked means remove. Either change is saved and sent. When adding while
        /// SettingsFavoritNotify is off, a warning alert is shown first.
        /// </summary>
        public void BtnFilialeFavoritClick(Compatibility.ToggleButton ClickedButton)
        {
            bool isToggleButtonOn = ClickedButton.Checked;
            if (isToggleButtonOn)
            {
                Favs.AddFiliale(Preview.AdressId);
                if (!SettingsFavoritNotify)
                {
                    Compatibility.ShowAlert(this,"Achtung, Push Nachrichten deaktiviert! Bitte aktivieren um immer aktuell informiert zu sein.", false);
                }
            }
            else
            {
                Favs.RemoveFiliale(Preview.AdressId);
            }
            Favs.Save();
            Favs.Send(this);
        }


        public void FacebookCallback(string aMessage)
        {
            // Routed through RunOnUiThread because the alert touches views, so the callback may be
            // invoked from any thread.
            RunOnUiThread(() => { Compatibility.ShowAlert(this, aMessage, false); });
        }

        /// <summary>
        /// Runs the base handling first, then shows or hides this class's four layouts. In Details
        /// it also resyncs the favourite toggle with Favs and reapplies the image-row rule, which
        /// requires Preview and Preview.Data to be set.
        /// </summary>
        public override void SetState(ActivityState aState)
        {
            base.SetState(aState);
            if (aState == ActivityState.Details)
            {
                mBtnFavorit.Checked = Favs.ContainsFiliale(Preview.AdressId);
                Compatibility.Show(mDetailAngebot);
                Compatibility.Show(mFeedbackLayout);
                Compatibility.Show(mMapLayout);
                if (Preview.Data.Images.Count == 0)
                {
                    Compatibility.Hide(mDetailBilder);
                }
                else
                {
                    Compatibility.Show(mDetailBilder);
                }
            }
            else
            {
                Compatibility.Hide(mDetailAngebot);
                Compatibility.Hide(mDetailBilder);
                Compatibility.Hide(mFeedbackLayout);
                Compatibility.Hide(mMapLayout);
            }
        }

        /// <summary>
        /// Every message triggers OnWebViewHandle regardless of its what value; mFather holds the
        /// activity it calls back into.
        /// </summary>
        private class MyWebViewHandler : Handler
        {
            private Activity50Details mFather;

            public MyWebViewHandler(Activity50Details aFather)
            {
                mFather = aFather;
            }

            public override void HandleMessage(Message msg)
            {
                mFather.OnWebViewHandle();
            }
        }
    }
}
