/*
 * Lists offers near a position in a paged ListView. StartSearch and Suche replace any running
 * Angebote_PreviewThread with a new one for the given position, radius and query, then queue its
 * first job. AddAngebote receives each page, drops closed stations unless the setting allows them,
 * and marks the list complete when a page comes back short. OnScroll queues the next page as the
 * user nears the end. Tapping an item shows its details directly or first starts the detail loader
 * inherited from Activity50Details.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Locations;
using Android.Provider;
using Android.Graphics;
using Compatibility = garmetec.Compatibility;

namespace garmetec
{
    [Activity(Label = "Activity60Liste")]
    public class Activity60Liste : Activity50Details, AbsListView.IOnScrollListener
    {
        /// <summary>
        /// The default query excludes petrol stations. QueryParams can replace it, and StartSearch
        /// hands the current value to the new thread.
        /// </summary>
        private string mQueryParams = "angebote.PetrolStation=false";
        /// <summary>
        /// True while a page request is outstanding. It starts true, so scrolling requests nothing
        /// until AddAngebote has run; together with mAlleAngeboteLoaded it gates OnScroll.
        /// </summary>
        private bool mListviewLoading = true;
        private Angebote_PreviewList mAngeboteList;
        private Angebote_Adapter mListAdapter;
        private Compatibility.View mMainAngebotMaske;
        private Compatibility.MyTextView mKeineAngebote;
        private Compatibility.ListView mListView;
        private Angebote_PreviewThread mPreviewThread;
        private bool mAlleAngeboteLoaded = false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            mKeineAngebote = FindViewById<Compatibility.MyTextView>(Resource.Id.KeineAngebote);
            mMainAngebotMaske = FindViewById<Compatibility.View>(Resource.Id.MainAngebotMaske);
            mAngeboteList = new Angebote_PreviewList();
            mListView = FindViewById<Compatibility.ListView>(Resource.Id.listView1);
            mListView.SetOnScrollListener(this);
            mListView.ItemClick += OnListItemClick;
            mListAdapter = new Angebote_Adapter(this, mAngeboteList);
            mListView.Adapter = mListAdapter;
        }

        public string QueryParams
        {
            get { return mQueryParams; }
            set { mQueryParams = value; }
        }

        protected override void OnPause()
        {
            base.OnPause();
            StopPreviewThread();
        }

        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            OnAngebotClick(mListAdapter.GetItem(e.Position));
        }

        /// <summary>
        /// Queues the next page once at most three rows remain beyond the visible ones. Example: 20
        /// rows, 8 visible, first visible 9 gives 12 &lt;= 12, so JOB_NEXT is queued and
        /// mListviewLoading blocks further requests.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if (!mListviewLoading
                && !mAlleAngeboteLoaded
                && (totalItemCount - visibleItemCount) <= (firstVisibleItem + 3))
            {
                mListviewLoading = true;
                if (mPreviewThread != null) mPreviewThread.AddJob(Angebote_PreviewThread.JOB_NEXT);
            }
        }

        public void OnScrollStateChanged(AbsListView view, ScrollState scrollState)
        {

        }

        public void StopPreviewThread()
        {
            if (mPreviewThread != null)
            {
                if (mPreviewThread.Started) mPreviewThread.Stop(true);
                mPreviewThread = null;
            }
        }

        /// <summary>
        /// The position is stored in preferences as floats, so the stored copy is less precise than
        /// the doubles kept in Lat and Lng. Searching starts with JOB_FIRST here, whereas Suche
        /// starts with JOB_NEXT.
        /// </summary>
        public void StartSearch(double lat, double lng)
        {
            MyPreferences.PutFloat("GPSLatitude", (float)lat);
            MyPreferences.PutFloat("GPSLongitude", (float)lng);
            Lat = lat;
            Lng = lng;
            mListAdapter.SetLatLng(lat, lng);
            StopPreviewThread();
            mPreviewThread = new Angebote_PreviewThread(
                this, lat, lng, UmkreisEntfernung, dp2px(63f), dp2px(63f), mQueryParams);
            // Reset so that a new search can page again after an earlier one reached its end.
            mAlleAngeboteLoaded = false;
            Compatibility.Hide(mKeineAngebote);
            mPreviewThread.Start();
            mPreviewThread.AddJob(Angebote_PreviewThread.JOB_FIRST);
        }

        /// <summary>
        /// Reuses the last Lat and Lng with the given radius and query; aQueryParam is passed to
        /// the thread only and is not stored in mQueryParams.
        /// </summary>
        public void Suche(string aQueryParam, double aEntfernung)
        {
            StopPreviewThread();
            mPreviewThread = new Angebote_PreviewThread(
                this, Lat, Lng, aEntfernung, dp2px(63f), dp2px(63f), aQueryParam);
            mAlleAngeboteLoaded = false;
            Compatibility.Hide(mKeineAngebote);
            mPreviewThread.Start();
            mPreviewThread.AddJob(Angebote_PreviewThread.JOB_NEXT);
        }

        protected void OnAngebotClick(Angebote_Preview preview)
        {
            // The location is set on the preview before either path, so both the detail loader and
            // the direct display see it.
            preview.SetMyLocation(Lat, Lng);
            if (preview.Data == null)
            {
                StartDataThread(preview);
            }
            else
            {
                ShowAngebotDetails(preview);
            }
        }

        /// <summary>
        /// Pages that arrive in any other state are discarded, including the clear. Entries whose
        /// PreisText is "closed" are kept only when SettingsGeschlosseneTankstellen is on.
        /// </summary>
        public void AddAngebote(Angebote_PreviewList NeueAngebote, bool clear)
        {
            if (CurrentState == ActivityState.Liste || CurrentState == ActivityState.Loading || CurrentState == ActivityState.None)
            // nur wenn die Liste Aktiv ist
            {
                if (clear)
                {
                    mListAdapter.Clear();
                }
                if (NeueAngebote != null)
                {
                    foreach (var preview in NeueAngebote)
                    {
                        if (SettingsGeschlosseneTankstellen || preview.PreisText != "closed")
                        {
                            mListAdapter.Add(preview);
                        }
                    }
                    // Loading stays true while the thread still has queued jobs, so OnScroll does
                    // not queue a duplicate request.
                    mListviewLoading = mPreviewThread.HasJobs();

                    // The page is counted before filtering, so a page shorter than
                    // ANGEBOTE_PRO_SEITE ends paging, while a full page whose rows were filtered
                    // out does not.
                    if (NeueAngebote.Count() < Angebote_Preview.ANGEBOTE_PRO_SEITE) mAlleAngeboteLoaded = true;
                }
                SetState(ActivityState.Liste);
            }
        }
        /// <summary>
        /// Liste shows the mask plus either the empty hint or the list, depending on the adapter
        /// count. Loading makes the mask Invisible, so it keeps its space; any other state hides
        /// mask and hint.
        /// </summary>
        public override void SetState(ActivityState aState)
        {
            base.SetState(aState);
            switch (aState)
            {
                case ActivityState.Liste:
                    Compatibility.Show(mMainAngebotMaske);
                    Compatibility.SetVisible(mKeineAngebote, mListAdapter.Count == 0);
                    Compatibility.SetVisible(mListView, mListAdapter.Count != 0);
                    break;
                case ActivityState.Loading:
                    mMainAngebotMaske.Visibility = ViewStates.Invisible;
                    break;
                default:
                    Compatibility.Hide(mMainAngebotMaske);
                    Compatibility.Hide(mKeineAngebote);
                    break;
            }
        }
    }
}
