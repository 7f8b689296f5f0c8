/*
 * Adds a settings panel to the activity chain, backed by MyPreferences entries for the
 * search-radius index, favourite notifications, fuel type and whether closed stations are shown.
 * OnCreate finds the controls and wires their events so that each change is written to preferences
 * straight away. SetState shows the panel only for the settings tab in the Maske state, and it
 * reloads every control from preferences each time the panel is shown. Turning favourite
 * notifications on or off registers or unregisters through MyPush. PushRegisterCallback then
 * stores the returned registration id, sends the favourites and resets the toggle if registration
 * failed.
 */
using System;
using System.Collections.Generic;

using System.Text;
using Android.App;
using Android.Content;
using Android.OS;

using Android.Util;
using Android.Views;
using Android.Widget;

namespace garmetec
{
    /// <summary>
    /// Abstract layer between the gallery and Facebook activities; it listens to touches on the
    /// radius slider itself.
    /// </summary>
    [Activity(Label = "Activity35Settings")]
    public abstract class Activity35Settings : Activity30Gallery, View.IOnTouchListener
    {

        /// <summary>
        /// Preference keys; renaming one makes previously stored values unreachable and falls back
        /// to the getter defaults.
        /// </summary>
        const string LABEL_UMKREISINDEX = "RadiusIndex";
        const string LABEL_FAVORITNOTIFY = "FavoritNotify";
        const string LABEL_BENZINART = "BenzinArt";
        const string LABEL_CLOSEDPETROLSTATIONS = "ShowClosed";

        /// <summary>
        /// The spinner lists these in order, and entry 0 is the default when no fuel type is
        /// stored; the stored value is the entry text, so renaming an entry leaves an older stored
        /// value unmatched by GetPosition.
        /// </summary>
        public static List<string> Benzinarten = new List<string> { "Super", "Super E10", "Diesel" };

        Compatibility.SeekBar mUmkreisSlider;
        Compatibility.MyTextView mUmkreisText;

        Compatibility.ToggleButton mFavoritNotify;
        Compatibility.ToggleButton mGeschlosseneTankstellen;

        Compatibility.LinearLayout mSettings;
        Compatibility.LinearLayout mBenzinSettings;
        Spinner mBenzinSpinner;
        ArrayAdapter<string> mAdapter;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            mSettings = FindViewById<Compatibility.LinearLayout>(Resource.Id.Settings);

            mUmkreisSlider = FindViewById<Compatibility.SeekBar>(Resource.Id.Settings_Umkreis_Slider);
            // Touch rather than a change listener: the index is stored on Down, Move and Up (each
            // event reaches the slider after the listener), and returning false leaves the slider
            // free to handle the touch itself.
            mUmkreisSlider.SetOnTouchListener(this);
            mUmkreisText = FindViewById<Compatibility.MyTextView>(Resource.Id.Settings_Umkreis_Text);

            mFavoritNotify = FindViewById<Compatibility.ToggleButton>(Resource.Id.Settings_FavoritNotify);
            mFavoritNotify.Click += (o, e) => { BtnFavoritNotifyClick(mFavoritNotify); };

            mBenzinSpinner = FindViewById<Spinner>(Resource.Id.Spinner_Benzinarten);
            mAdapter = new ArrayAdapter<string>(this,
                Android.Resource.Layout.SimpleSpinnerItem);

            foreach (var b in Benzinarten)
            {
                mAdapter.Add(b);
            }

            mAdapter.SetDropDownViewResource(
                Android.Resource.Layout.SimpleSpinnerDropDownItem);
            mBenzinSpinner.Adapter = mAdapter;


            // An empty stored string means no fuel type was ever chosen, matching the getter's
            // default.
            if (!string.IsNullOrEmpty(SettingsBenzinArt))
            {
                mBenzinSpinner.SetSelection(mAdapter.GetPosition(SettingsBenzinArt));
            }
            else
            {
                mBenzinSpinner.SetSelection(mAdapter.GetPosition(Benzinarten[0]));
            }


            // Stores the selected entry's text; concatenating with "" turns the Java object into a
            // C# string.
            mBenzinSpinner.ItemSelected += (object o, AdapterView.ItemSelectedEventArgs e) =>
            {
                SettingsBenzinArt = "" + mBenzinSpinner.SelectedItem;
            };


            mGeschlosseneTankstellen = FindViewById<Compatibility.ToggleButton>(Resource.Id.geschlossebne_tankstellen);
            mGeschlosseneTankstellen.Click += (o, e) =>
            {
                SettingsGeschlosseneTankstellen = mGeschlosseneTankstellen.Checked;
            };
        }

        /// <summary>
        /// Default 18 is an index into RADIUSES (see UmkreisEntfernung), not a distance, so it must
        /// stay below the length of RADIUSES.
        /// </summary>
        public int SettingsUmkreisIndex
        {
            get
            {

                return MyPreferences.GetInt(LABEL_UMKREISINDEX, 18);
            }

            set
            {
                MyPreferences.PutInt(LABEL_UMKREISINDEX, value);
            }
        }

        public bool SettingsFavoritNotify
        {
            get
            {

                return MyPreferences.GetBool(LABEL_FAVORITNOTIFY, false);
            }

            set
            {
                MyPreferences.PutBool(LABEL_FAVORITNOTIFY, value);
            }
        }

        public string SettingsBenzinArt
        {
            get
            {

                return MyPreferences.GetString(LABEL_BENZINART, "");
            }

            set
            {
                MyPreferences.PutString(LABEL_BENZINART, value);
            }
        }

        /// <summary>
        /// Defaults to true, so closed stations are shown until the user switches this off.
        /// </summary>
        public bool SettingsGeschlosseneTankstellen
        {
            get
            {

                return MyPreferences.GetBool(LABEL_CLOSEDPETROLSTATIONS, true);
            }

            set
            {
                MyPreferences.PutBool(LABEL_CLOSEDPETROLSTATIONS, value);
            }
        }


        public bool OnTouch(View aView, MotionEvent aEvent)
        {
            // Cancel is not handled, so an interrupted drag keeps the value stored by the last
            // Move.
            if (aEvent.Action == MotionEventActions.Down || aEvent.Action == MotionEventActions.Move || aEvent.Action == MotionEventActions.Up)
            {
                SettingsUmkreisIndex = mUmkreisSlider.Progress;
                SetUmkreisText();
            }
            return false;
        }

        /// <summary>
        /// The base state is applied first; copying preferences into the controls here undoes any
        /// UI change that was not stored, such as a toggle reset by PushRegisterCallback.
        /// </summary>
        public override void SetState(ActivityState aState)
        {
            base.SetState(aState);


            if (aState == ActivityState.Maske && CurrentTabAction == TabAction.SETTINGS)
            {
                Compatibility.Show(mSettings);

                mUmkreisSlider.Progress = SettingsUmkreisIndex;
                mFavoritNotify.Checked = SettingsFavoritNotify;
                mGeschlosseneTankstellen.Checked = SettingsGeschlosseneTankstellen;
                SetUmkreisText();
            }
            else
            {
                Compatibility.Hide(mSettings);
            }

        }

        /// <summary>
        /// Flips the button's state here instead of reading an already toggled state, then stores
        /// and logs the result.
        /// </summary>
        public void BtnGeschlosseneTankstellenClick(Compatibility.ToggleButton ClickedButton)
        {
            ClickedButton.Checked = !ClickedButton.Checked;
            SettingsGeschlosseneTankstellen = ClickedButton.Checked;
            Compatibility.Log("!!!", SettingsGeschlosseneTankstellen.ToString());
        }


        /// <summary>
        /// The flag is stored before registering, so it already reads true while registration is
        /// pending. A false return from Register alerts at once, and PushRegisterCallback reports
        /// the final outcome later.
        /// </summary>
        public void BtnFavoritNotifyClick(Compatibility.ToggleButton ClickedButton)
        {
            MyPush lMyPush = new MyPush();
            SettingsFavoritNotify = ClickedButton.Checked;

            if (ClickedButton.Checked == true)
            {
                if (!lMyPush.Register(this, PushRegisterCallback))
                {
                    Compatibility.ShowAlert(this, "Es ist ein Problem beim Anmelden der Benachrichtigungen aufgetreten. Bitte prüfen Sie Ihre Konfiguration.", false);
                }
            }
            else
            {
                lMyPush.UnRegister(this, PushRegisterCallback);
            }


            // Runs after unregistering and warns that favourite updates will no longer arrive.
            if (!SettingsFavoritNotify)
            {
                Compatibility.ShowAlert(this, "Achtung, Sie haben die Push Nachrichten deaktiviert! Bitte aktivieren um Informationen zu Favoriten sofort zu erhalten.", false);
            }
        }


        /// <summary>
        /// "UNREGISTER" clears the stored id and resends the favourites. Any other value is a
        /// registration result, and the UI work is wrapped in RunOnUiThread, so this callback may
        /// arrive on any thread.
        /// </summary>
        public void PushRegisterCallback(string aRegisterID)
        {

            if (aRegisterID == "UNREGISTER")
            {
                MyPreferences.PutString(MyConst.LABEL_PUSHREGISTRATIONID, "");
                Favs.Send(this);
                return;
            }


            // Stored before validation, so an empty or "ERROR" result is also saved as the id.
            MyPreferences.PutString(MyConst.LABEL_PUSHREGISTRATIONID, aRegisterID);
            if (!string.IsNullOrEmpty(aRegisterID) && aRegisterID != "ERROR")
            {
                RunOnUiThread(() =>
                {
                    Compatibility.ShowAlert(this, "Sie haben sich erfolgreich für die Benachrichtigung für die Favoriten angemeldet.", false);
                });

                Favs.Send(this);


            }
            else
            {
                // A failed registration turns the stored flag off, and the toggle is synced to it
                // on the UI thread.
                SettingsFavoritNotify = false;
                RunOnUiThread(() =>
                {
                    Compatibility.ShowAlert(this, "Es ist ein Fehler beim Anmelden der Benachrichtigungen aufgetreten. Bitte prüfen Sie Ihre Konfiguration.", true);
                    mFavoritNotify.Checked = SettingsFavoritNotify;
                });
            }

        }


        /// <summary>
        /// Values below 1000 are metres, the rest kilometres: 500 gives "500 m" and 2500 gives "2.5
        /// km", with the decimal separator from the current culture.
        /// </summary>
        public string EntfernungText(double d)
        {
            if (d < 1000)
            {
                return "" + d + " m";
            }
            else
            {
                d = d / 1000;
                return "" + d + " km";
            }

        }

        private void SetUmkreisText()
        {
            mUmkreisText.Text = "Suchen im Radius von " + EntfernungText(UmkreisEntfernung);
        }

        /// <summary>
        /// Throws if the stored index lies outside RADIUSES.
        /// </summary>
        public double UmkreisEntfernung
        {
            get
            {

                return RADIUSES[SettingsUmkreisIndex];
            }
        }
    }
}
