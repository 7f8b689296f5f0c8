/*
 * Starting activity of the app, built on Activity92Add. On each start it runs the first-launch
 * setup. Then, if no fuel type is stored, it asks whether to change it: Ja switches to tab 5, and
 * Nein stores the first entry of Activity35Settings.Benzinarten. SetState adds scrolling back to
 * the top for the Details and Anbieter states.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;

namespace garmetec
{
    [Activity(Label = "Activity99Start", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,Theme="@style/ActivityMain")]
    public class Activity99Start : Activity92Add
    {
        protected override void OnStart()
        {
            base.OnStart();
            init();
            try
            {
            // The check runs on every OnStart, so the question comes back on later starts as long
            // as the setting stays empty.
            if (string.IsNullOrEmpty(SettingsBenzinArt))
            {
                 AlertDialog.Builder builder =
            new AlertDialog.Builder(this).SetPositiveButton("Ja", (sender, args) => 
                { SetCurrentTab(5); })
              .SetNegativeButton("Nein",(sender,args)=>
                {SettingsBenzinArt = Activity35Settings.Benzinarten[0]; })
              .SetMessage("Die eingestellte Benzinart ist Super E5. Wollen Sie die Einstellung ändern?")
              .SetTitle("Benzinart einstellen");
                    AlertDialog alert = builder.Create();
                    alert.Show();
            }
            }
            catch (Exception e)
            {
                // A failure while building or showing the dialog is only logged, and the start
                // itself goes on.
                Log.Error("Benzinart Dialog", e.Message);
            }

        }
        protected void init()
        {
            if (CurrentTabAction == TabAction.NOTHING) //Das heißt das die Anwendung neu gestartet wird
            {
                SetState(ActivityState.Loading);
                SetCurrentTab(-2);//<< deshalb auch mit angeben am besten -2 alle Tabbarbuttons werden inaktiv gehalten
            }
        }
        public override void SetState(ActivityState aState)
        {
            base.SetState(aState);
            if (aState == ActivityState.Details || aState == ActivityState.Anbieter)
            {
                ResetScrollView(); //Scrollview hochschieben
            }
        }
    }
}
