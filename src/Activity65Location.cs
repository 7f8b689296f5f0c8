/*
 * Chooses the coordinate for offer and pin searches from Android's GPS and network providers and
 * starts those searches. OnCreate reads once which providers are enabled. RequestLocationUpdate
 * searches at once from the best last known position, then registers fresh listeners for each
 * enabled provider. A network fix triggers a search only until the first GPS fix of that request
 * arrives. A GPS fix stops network updates and searches again whenever the list or pin list is
 * showing. SetCurrentTab turns tab actions into filter expressions for StartAngeboteSuche, or
 * starts the pin search.
 */
#region using
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Locations;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Net;
using Android.Provider;
using Android.Text;
using Android.Views.InputMethods;
using Java.IO;
#endregion 

//Location-Activity
namespace garmetec
{
    [Activity(Label = "Activity65Location")]
    public class Activity65Location : Activity62PinListe
    {
        private LocationManager mLocationManager;

        private MyLocationListener mListenerGPS;
        private MyLocationListener mListenerNET;

        /// <summary>
        /// Read once in OnCreate. A provider check that throws leaves its flag false, and a
        /// provider enabled later is ignored until the activity is created again.
        /// </summary>
        bool mHasGPS;
        bool mHasNET;
        /// <summary>
        /// Cleared by each RequestLocationUpdate and set by the first GPS fix. While it is true,
        /// network fixes start no search.
        /// </summary>
        bool mHasLocation;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            mLocationManager = (LocationManager)this.GetSystemService(Context.LocationService);
            try
            {
                mHasGPS = mLocationManager.IsProviderEnabled(LocationManager.GpsProvider);
            }
            catch
            {
            }

            try
            {
                mHasNET = mLocationManager.IsProviderEnabled(LocationManager.NetworkProvider);
            }
            catch
            {

            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Loads the first-run preset before anything else. A location refresh and search start
            // here only when the offer list is the current state.
            SetFirstTimeLocation();
            if (CurrentState == ActivityState.Liste)
            {
                RequestLocationUpdate(ActivityState.Liste);
            }
        }


        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            // Removes both listeners so no further fixes are delivered to the activity being
            // destroyed.
            StopLocationUpdates();
            base.OnDestroy();
        }

        //Listener der vorigen Abfrage beenden
        private void StopLocationUpdates()
        {
            if (mListenerGPS != null)
            {
                mListenerGPS.StopUpdates();
            }
            if (mListenerNET != null)
            {
                mListenerNET.StopUpdates();
            }
        }

        //Hochkommas in Abfragewerten maskieren
        protected static string EscapeSql(string value)
        {
            // Doubles single quotes so a value can sit inside a quoted SQL literal, for example
            // Kid's becomes Kid''s. Null is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
        
        //neue Netzwerk-Location ist vorhanden
        private void NewNetLocation(Android.Locations.Location location)
        {
            Compatibility.Log("LOC", "New Net Location");
            if (Favs.FirstTime)
            {
                Favs.LoadPreset(this, location.Latitude, location.Longitude);
            }
            // Ignores network fixes once a GPS fix has been received for the current request.
            if (!mHasLocation)
            {
                if (CurrentState == ActivityState.Liste)
                {
                    StartSearch(location.Latitude, location.Longitude);
                }
                else if (CurrentState == ActivityState.PinListe)
                {
                    StartSearchPins(location.Latitude, location.Longitude);
                }
            }
        }

        //neue GPS-Location ist vorhanden
        private void NewGpsLocation(Android.Locations.Location location)
        {
            Compatibility.Log("LOC", "New GPS Location");
            // mListenerNET is created whenever mHasNET is true, and a GPS fix can only follow
            // RequestLocationUpdate, so the listener exists here.
            if (mHasNET)
            {
                mListenerNET.StopUpdates();
            }
            if (Favs.FirstTime)
            {
                Favs.LoadPreset(this, location.Latitude, location.Longitude);
            }
            mHasLocation = true; //keine GPS aendern
            if (CurrentState == ActivityState.Liste)
            {
                StartSearch(location.Latitude, location.Longitude);
            }
            else if (CurrentState == ActivityState.PinListe)
            {
                StartSearchPins(location.Latitude, location.Longitude);
            }
        }

        //holt die letzte Location. GPS und Netzwerk vergleichen
        public void GetBestLastLocation(ref double lat, ref double lng)
        {
            // Leaves lat and lng untouched when neither provider has a last known location, which
            // is why callers preset them to a fallback. GPS wins unless the network fix is newer
            // by more than 120000 ms. Example: GPS at time 1000000 and network at 1150000 differ
            // by 150000, so the network position is used.
            Location locationGPS = null;
            Location locationNET = null;

            if (mHasGPS)
            {
                locationGPS = mLocationManager.GetLastKnownLocation(LocationManager.GpsProvider);
            }
            if (mHasNET)
            {
                locationNET = mLocationManager.GetLastKnownLocation(LocationManager.NetworkProvider);
            }

            if (locationGPS == null)
            {
                if (locationNET != null)
                {
                    lat = locationNET.Latitude;
                    lng = locationNET.Longitude;
                }
            }
            else
            {   //GPS-LKL ist vorhanden
                lat = locationGPS.Latitude;
                lng = locationGPS.Longitude;
                if (locationNET != null)
                {
                    //Netzwerk-Location ist mehr als 2 Minuten neuer als GPS
                    if (locationNET.Time - locationGPS.Time > 120000)
                    {
                        lat = locationNET.Latitude;
                        lng = locationNET.Longitude;
                    }
                }
            }
           
            
        }

        //Starte die Suche der TOP 4 Angebote
        public void StartHoleTop4Angebote()
        {
            // Stores a marker in the shared QueryParams field in place of a filter expression,
            // before the search inside RequestLocationUpdate starts.
            QueryParams = "TOP4";
            SetState(ActivityState.Loading);
            RequestLocationUpdate(ActivityState.Liste);
        }
        
        //falls ein neuer Profile geladen werden muss
        public void SetFirstTimeLocation()
        {
            // Runs only on first run. It takes the best last known position, or the fallback,
            // loads the preset for it, keeps it in Lat/Lng and in preferences as floats, then
            // sends the favorites.
            if (Favs.FirstTime)
            {
                //letzte Koordinaten holen
                double lat = 52.374444;
                double lng = 9.738611;
                GetBestLastLocation(ref lat, ref lng);
                Favs.LoadPreset(this, lat, lng);
                Lat = lat;
                Lng = lng;
                MyPreferences.PutFloat("GPSLatitude" , (float)lat);
                MyPreferences.PutFloat("GPSLongitude",(float) lng);
                Favs.Send(this);
            }
        }
        

        //GPS-Abfrage
        private void RequestLocationUpdate(ActivityState state)
        {
            //Abfrage letzte Position
            double lat=52.374444;
            double lng=9.738611;
            // The first search starts right away from the last known or fallback position, so
            // results appear before a fresh fix. Any fix that arrives later starts a second
            // search.
            GetBestLastLocation(ref lat, ref lng);
            if (state == ActivityState.Liste)
            {
                StartSearch(lat, lng);
            }
            else if (state == ActivityState.PinListe)
            {
                StartSearchPins(lat, lng);
            }
            // Reset before new listeners are registered so this request's first network fix can
            // still search. The old listeners are stopped first so their callbacks do not mix with
            // this request.
            mHasLocation = false;
            StopLocationUpdates();

            if (mHasGPS)
            {
                mListenerGPS = new MyLocationListener(mLocationManager, LocationManager.GpsProvider, NewGpsLocation, true);
            }

            if (mHasNET)
            {
                mListenerNET = new MyLocationListener(mLocationManager, LocationManager.NetworkProvider, NewNetLocation, true);
            }
        }

        //Liste starten, aber zuerst GPS neu holen
        public void StartAngeboteSuche(string aQueryparams)
        {
            // QueryParams must be set before RequestLocationUpdate, because the search it starts
            // runs immediately.
            QueryParams = aQueryparams;
            //nur ein Ladevorgang zulässig!!!
            SetState(ActivityState.Loading);
            RequestLocationUpdate(ActivityState.Liste);
        }
        
        //neue Locations holen und nach Pins suchen
        public void StartPinsSuche()
        {
            //nur ein Ladevorgang zulässig!!!
            SetState(ActivityState.Loading);

            //GPS-Koordinaten holen
            RequestLocationUpdate(ActivityState.PinListe);
        }

        #region Tabs

        #region Main-Tab geklickt
        //Action bestimmen
        public override void SetCurrentTab(int aTab)
        {
            base.SetCurrentTab(aTab);

            switch (CurrentTabAction)
            {
                case TabAction.LOCAL_BASED:
                    StartAngeboteSuche("angebote.PetrolStation=false");
                    break;
                case TabAction.FAVORITEN:
                    string sql = "";
                    // Joins two ID filters with OR and uses False for an empty set so the
                    // expression stays valid. With no favorites the result is ( False or False )
                    // and matches nothing.
                    sql=String.Format("( {0} or {1} )",Favs.FilialenCount==0 ? "False" : "kunden_adressen.ID IN (" + Favs.FilialenToString() + ")",
                                                            Favs.AnbieterCount==0 ? "False" : "angebote.KundenID IN (" + Favs.AnbieterToString() + ")");

                    StartAngeboteSuche(sql);
                    break;
                case TabAction.TOP_DEAL:
                    // Keeps products priced at or below 70 percent of a positive old price.
                    // Example: old 10.00 and new 6.99 match, new 7.01 does not.
                    StartAngeboteSuche("(angebote.Preis<=0.7*(angebote.AlterPreis) and angebote.AlterPreis>0 and angebote.Typ='P' and angebote.PetrolStation=false)");
                    break;
                case TabAction.TOP4:
                    StartHoleTop4Angebote();
                    break;
                case TabAction.BENZIN:
                    // The fuel type is matched with LIKE after quote escaping. No wildcards are
                    // added, so it acts as an exact match unless the setting itself holds % or _.
                    StartAngeboteSuche("angebote.PetrolStation=true && angebote.Titel like '" + EscapeSql(SettingsBenzinArt) + "'");
                    break;
                case TabAction.NEWS:
                    StartAngeboteSuche("angebote_seiten.KategorieID=556");
                    break;
                case TabAction.SHOWPINS:
                    StartPinsSuche();
                    break;
                case TabAction.ONLINE_SHOP:
                // These tabs start nothing here. Activity70Kategorien handles them after this
                // method returns.
                case TabAction.KATEGORIEN:
                case TabAction.PROSPEKTE:
                case TabAction.SUCHE:
                case TabAction.SETTINGS:
                case TabAction.ADD:
                default:
                    break;
            }
        }
        #endregion


        #endregion



    }
}
