/*
 * Shows details of the provider behind the current Preview item and handles actions on it.
 * OnCreate finds the views and wires the call, mail and favourite buttons; taps on the street,
 * town, distance or logo open the provider's web shop. SetAnbieterData copies Preview.Data into
 * the views, so Preview must be set before it runs. SetState shows the scroll view for the Details
 * and Anbieter states, shows the provider block only for Anbieter, and refreshes the favourite
 * toggle from the saved favourites.
 */
using System;




using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Text.Method;
using Java.Net;



using System.IO;
using Android.Text.Util;
using Android.Graphics;

namespace garmetec
{
    /// <summary>
    /// Unlike the abstract layers below it, this class can be instantiated.
    /// </summary>
    [Activity(Label = "Activity40Anbieter")]
    public class Activity40Anbieter : Activity39Facebook
    {

        /// <summary>
        /// Selects the mail subject in BtnMailenClick.
        /// </summary>
        public enum MailMode { mail, feedback }

        /// <summary>
        /// Shared by the Details and Anbieter states, as set in SetState.
        /// </summary>
        Compatibility.ScrollView mScrollView;

        Compatibility.LinearLayout mAnbieterInfo;        

        Compatibility.LinearLayout mOeffnungszeitenLayout;


        Compatibility.MyTextView mAnbieterInfoName1;
        Compatibility.MyTextView mAnbieterInfoName2;
        Compatibility.MyTextView mAnbieterInfoStrasse;        
        Compatibility.MyTextView mAnbieterInfoOrt;
        Compatibility.MyTextView mAnbieterInfoEntfernung;

        Compatibility.ImageView mAnbieterInfoLogo;

        Compatibility.WebView mAnbieterInfoBeschreibung;
        Compatibility.WebView mAnbieterInfoOeffnungszeiten;

        Compatibility.ImageButton mAnbieterInfoBtnAnrufen;
        Compatibility.ImageButton mAnbieterInfoBtnMailen;
        Compatibility.ToggleButton mAnbieterInfoBtnFavorit;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            mScrollView = FindViewById<Compatibility.ScrollView>(Resource.Id.Garmetec_Scroll);

            mAnbieterInfo = FindViewById<Compatibility.LinearLayout>(Resource.Id.AnbieterInfo);
            mAnbieterInfoName1 = FindViewById<Compatibility.MyTextView>(Resource.Id.AnbieterInfoName1);

            mAnbieterInfoName2 = FindViewById<Compatibility.MyTextView>(Resource.Id.AnbieterInfoName2);
            mAnbieterInfoStrasse = FindViewById<Compatibility.MyTextView>(Resource.Id.AnbieterInfoStrasse);
            mAnbieterInfoOrt = FindViewById<Compatibility.MyTextView>(Resource.Id.AnbieterInfoOrt);
            mAnbieterInfoEntfernung = FindViewById<Compatibility.MyTextView>(Resource.Id.AnbieterInfoEntfernung);
            mAnbieterInfoLogo = FindViewById<Compatibility.ImageView>(Resource.Id.AnbieterInfoLogo);
            mAnbieterInfoBeschreibung = FindViewById<Compatibility.WebView>(Resource.Id.AnbieterBeschreibung);
            mAnbieterInfoOeffnungszeiten = FindViewById<Compatibility.WebView>(Resource.Id.AnbieterOeffnungszeiten);

            mAnbieterInfoBtnAnrufen = FindViewById<Compatibility.ImageButton>(Resource.Id.Anruf);
            mAnbieterInfoBtnMailen = FindViewById<Compatibility.ImageButton>(Resource.Id.Mail);
            mAnbieterInfoBtnFavorit = FindViewById<Compatibility.ToggleButton>(Resource.Id.Favorit);




            mOeffnungszeitenLayout = FindViewById<Compatibility.LinearLayout>(Resource.Id.GarmetecAnbieterOeffnungszeiten);



            mAnbieterInfoBtnAnrufen.Click += (o, e) => { BtnAnrufenClick(); };


            // The mail button always uses MailMode.mail; feedback is only reached by calling
            // BtnMailenClick directly.
            mAnbieterInfoBtnMailen.Click += (o, e) => { BtnMailenClick(MailMode.mail); };
            mAnbieterInfoBtnFavorit.Click += (o, e) => { BtnFavoritClick(mAnbieterInfoBtnFavorit); };

            // Street, town, distance and logo all open the web shop; callOnlineShop builds its
            // address from AnbieterStrasse, where an online shop keeps its web address.
            mAnbieterInfoStrasse.Click += callOnlineShop;
            mAnbieterInfoOrt.Click += callOnlineShop;
            mAnbieterInfoEntfernung.Click += callOnlineShop;
            mAnbieterInfoLogo.Click += callOnlineShop;

        }

        public void ResetScrollView()
        {
            mScrollView.ScrollTo(0, 0);
        }


        public void SetAnbieterData()
        {



            mAnbieterInfoName1.Text = Preview.Data.AnbieterName1;
            mAnbieterInfoName2.Text = Preview.Data.AnbieterName2;

            // For a "P" (Privat) entry the street and town are blanked, but their click handlers
            // stay attached.
            if (Preview.Privat != "P")
            {
                mAnbieterInfoStrasse.Text = Preview.Data.AnbieterStrasse;
                mAnbieterInfoOrt.Text = Preview.Data.AnbieterOrt;
            }
            else
            {
                mAnbieterInfoStrasse.Text = "";
                mAnbieterInfoOrt.Text = "";
            }



            mAnbieterInfoEntfernung.Text = Preview.Entfernung();


            mAnbieterInfoLogo.SetImageBitmap(Preview.Data.AnbieterLogo);

            // Each template is a composite format string: {0} takes the HTML content and the CSS
            // braces are doubled to stay literal. The description has a grey background and the
            // opening hours a white one.
            mAnbieterInfoBeschreibung.SetHtmlData(Preview.Data.AnbieterBeschreibung, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><html>\r\n<head><meta http-equiv=\"content-Type\" content=\"text/html; charset=utf-8\"/>\r\n<style>html, body {{font-family: Arial,Verdana, sans-serif; font-size: 8pt; color: #343535;background-color: #F2F2F2}}>\r\n</style></head><body>{0}</html> ");
            mAnbieterInfoOeffnungszeiten.SetHtmlData(Preview.Data.AnbieterOeffnungszeiten, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><html>\r\n<head><meta http-equiv=\"content-Type\" content=\"text/html; charset=utf-8\"/>\r\n<style>html, body {{font-family: Arial,Verdana, sans-serif; font-size: 8pt; color: #343535;background-color: #FFFFFF}}>\r\n</style></head><body>{0}</html> ");

            // The call and mail buttons are hidden when the data has no phone number or no email
            // address.
            mAnbieterInfoBtnFavorit.Checked = Favs.ContainsAnbieter(Preview.Data.AnbieterID);
            Compatibility.SetVisible(mAnbieterInfoBtnAnrufen, Preview.Data.IsTelefon);
            Compatibility.SetVisible(mAnbieterInfoBtnMailen, Preview.Data.IsEmail);

        }

        public void BtnAnrufenClick()
        {
            // Turns "+" into "00" and strips spaces, parentheses, dashes and slashes; for example
            // "+1 (2) 3-4/5" becomes "0012345".
            string url = Preview.Data.Telefon.Replace("+", "00").Replace(" ", "").Replace("(", "").Replace(")", "").Replace("-", "").Replace("/", "");

            // The try covers only building and showing the dialog; the Yes handler runs later,
            // outside it.
            try
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetPositiveButton("Ja", (sender, args) =>
                {
                    // ActionCall dials directly without the dialler screen, which is why the
                    // dialog asks for confirmation first.
                    var call = new Intent(Intent.ActionCall);
                    call.SetData(Android.Net.Uri.Parse("tel:" + url));
                    StartActivity(call);



                });
                builder.SetNegativeButton("Nein", (sender, args) =>
                {

                });
                builder.SetMessage("Wollen Sie die folgende Nummer wirklich anrufen: " + url + " ?");

                builder.SetTitle("Anrufen");

                AlertDialog dialog = builder.Create();

                dialog.Show();

            }
            catch (Exception e)
            {
                Compatibility.Log("Telefonieren Dialog", e.Message);
            }
        }



        public void callOnlineShop(Object o, EventArgs e)
        {
            if (!Preview.IsOnline())
            {
                return;
            }


            string url = Preview.Data.AnbieterStrasse;
            if (!url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://"))
            {
                url = "http://" + url;
            }

            var uri = Android.Net.Uri.Parse(url);
            Intent intent = new Intent(Intent.ActionView, uri);

            StartActivity(intent);
        }

        public void BtnMailenClick(MailMode mailMode)
        {
            var subject = "";

            switch (mailMode)
            {
                case MailMode.mail:
                    // The mail subject is the app name followed by the item title.
                    subject = "VelteVan: " + Preview.Title;
                    break;

                case MailMode.feedback:
                    subject = string.Format("An die Geschäftsleitung - {0} Kundenmitteilung", "VelteVan");
                    break;
            }



            // Body lines: title, subtitle, a line holding one space, then the provider's name,
            // street and town.
            string text = string.Format("{0}\r\n{1}\r\n \r\n{2}\r\n{3}\r\n{4}\r\n", Preview.Title,
                Preview.SubTitle, Preview.Data.AnbieterName1,
                Preview.Data.AnbieterStrasse, Preview.Data.AnbieterOrt);


            var email = new Intent(Android.Content.Intent.ActionSend);
            // The message/rfc822 type limits the chooser to mail apps; if none is installed,
            // StartActivity throws ActivityNotFoundException and a toast is shown.
            email.SetType("message/rfc822");
            email.PutExtra(Android.Content.Intent.ExtraEmail, new string[] { Preview.Data.Email });
            email.PutExtra(Android.Content.Intent.ExtraSubject, subject);
            email.PutExtra(Android.Content.Intent.ExtraText, text);

            try
            {
                StartActivity(Intent.CreateChooser(email, "Email senden..."));
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                Android.Widget.Toast.MakeText(this, "Email ist nicht installiert!", ToastLength.Short).Show();
            }


        }


        /// <summary>
        /// Reads the state the click has already set. The favourites are saved and sent after both
        /// adding and removing, and adding warns when push notifications are off.
        /// </summary>
        public void BtnFavoritClick(Compatibility.ToggleButton ClickedButton)
        {
            bool isToggleButtonOn = ClickedButton.Checked;
            if (isToggleButtonOn)
            {
                Favs.AddAnbieter(Preview.Data.AnbieterID);
                if (!SettingsFavoritNotify)
                {
                    Compatibility.ShowAlert(this, "Achtung, Push Nachrichten deaktiviert! Bitte aktivieren um immer aktuell informiert zu sein.", false);
                }
            }
            else
            {
                Favs.RemoveAnbieter(Preview.Data.AnbieterID);
            }

            Favs.Save();
            Favs.Send(this);
        }



        public override void SetState(ActivityState aState)
        {
            base.SetState(aState);

            // The provider block sits inside the scroll view, so it is visible only when both
            // checks pass, which happens only in the Anbieter state.
            Compatibility.SetVisible(mScrollView, aState == ActivityState.Details || aState == ActivityState.Anbieter);
            Compatibility.SetVisible(mAnbieterInfo, aState == ActivityState.Anbieter);
            if (aState == ActivityState.Anbieter)
            {
                // Refreshed on every entry, so a change made to the favourites elsewhere shows up
                // here.
                mAnbieterInfoBtnFavorit.Checked = Favs.ContainsAnbieter(Preview.Data.AnbieterID);
            }
        }



    }
}
