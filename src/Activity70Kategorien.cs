/*
 * Adds the category tab: a list of categories filled by a background thread, where a click starts
 * an offer search filtered by that category. StartSearchKategorien shows the loading state and
 * replaces the thread. AddKategorien copies the shared Kategorien collection into the adapter and
 * switches to the mask state. SetState shows the list only in that state while the category tab is
 * active.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.IO;

namespace garmetec
{
	[Activity (Label = "Activity70Kategorien")]			
public class Activity70Kategorien : Activity65Location
	{
        private ListView mKategorienListe;

        private View mMainAngebotMaske;

        private Kategorien_Thread mKategorienThread;


        private Kategorien_Adapter mAdapter;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

                      
            //Liste
            mKategorienListe = FindViewById<ListView>(Resource.Id.listview_kategorien);
            mKategorienListe.ItemClick += OnKategorieListItemClick;

            mAdapter = new Kategorien_Adapter(this, Kategorien);
            if (MyParams.HasKategorieImage)
            {
                View header = LayoutInflater.Inflate(Resource.Layout.fragment_header, null);
                mKategorienListe.AddHeaderView(header);

                ImageView kategorieImage = FindViewById<ImageView>(Resource.Id.IV_Partnerlogo);
                Compatibility.MyTextView kategorieImageText = FindViewById<Compatibility.MyTextView>(Resource.Id.TV_PartnerInfo);
                Compatibility.Hide(kategorieImageText);
            }
            mKategorienListe.Adapter = mAdapter;
            


            // This thread is created but not started. StartSearchKategorien stops it and starts a
            // new one.
            mKategorienThread = new Kategorien_Thread(this, Kategorien);

            mMainAngebotMaske = FindViewById<View>(Resource.Id.mainangebotmaske);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }


        //Item hat sich geaendert
        protected void OnKategorieListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            
            Kategorie aktuelleKat = mAdapter.GetItem(e.Position - mKategorienListe.HeaderViewsCount); //Kopf (falls vorhanden) hat Position 0
            
            // Example: ID 12 and type A give (angebote_seiten.KategorieID=12 and Art='A'). Only
            // the type is quote-escaped.
            string query = string.Format("(angebote_seiten.KategorieID={0} and Art='{1}')",aktuelleKat.ID,EscapeSql(aktuelleKat.Typ));
            StartAngeboteSuche(query);
            SetMainCaption(aktuelleKat.Bezeichnung);
            
        }

        #region Tabs

        #region Main-Tab geklickt
        //Action bestimmen
        public override void SetCurrentTab(int aTab)
        {
            // The base class first handles the location-based tabs. This switch adds the category
            // tab and puts the form-style tabs into the mask state.
            base.SetCurrentTab(aTab);

            switch (CurrentTabAction)
            {
                case TabAction.KATEGORIEN:
                    StartSearchKategorien();
                    break;
                case TabAction.ONLINE_SHOP:
                case TabAction.PROSPEKTE:
                case TabAction.SUCHE:
                case TabAction.SETTINGS:
                case TabAction.ADD:
                    SetState(ActivityState.Maske);
                    break;
                case TabAction.LOCAL_BASED:
                case TabAction.FAVORITEN:
                case TabAction.TOP_DEAL:
                case TabAction.TOP4:
                case TabAction.BENZIN:
                case TabAction.NEWS:
                case TabAction.SHOWPINS:
                    break;
                default:
                    break;
            }
        }
        #endregion


        #endregion


        public void StartSearchKategorien()
        {
            SetState(ActivityState.Loading);
            // Any running category thread is stopped before the new one starts, so at most one of
            // them runs.
            StopKategorienThread();
            mKategorienThread = new Kategorien_Thread(this, Kategorien);
            mKategorienThread.Start();
        }

        public void StopKategorienThread()
        {
            if (mKategorienThread != null)
            {
                if (mKategorienThread.Started)
                {
                    mKategorienThread.Stop(true);
                }
                mKategorienThread = null;
            }
        }

        public void AddKategorien()
        {
            // The adapter is emptied and refilled from Kategorien on every load, so repeated loads
            // do not duplicate rows.
            mAdapter.Clear();
            foreach (Kategorie kategorie in Kategorien)
            {
                mAdapter.Add(kategorie);
            }
            mAdapter.NotifyDataSetChanged();
            SetState(ActivityState.Maske);
        }
        
        //Einstellung: wann wird welche Maske gezeigt?
        public override void SetState(ActivityState aState)
        {
            base.SetState(aState);
            // The list is visible only in the mask state on the category tab. Every other state or
            // tab hides it.
            if (aState == ActivityState.Maske && CurrentTabAction == TabAction.KATEGORIEN)
            {
                Compatibility.Show(mKategorienListe);
            }
            else
            {
                Compatibility.Hide(mKategorienListe);
            }
        }
	}
}
