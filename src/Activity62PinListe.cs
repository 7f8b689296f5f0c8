/*
 * Shows pins as a two-column staggered list in two side-by-side list views, loads them in pages
 * from a background preview thread and keeps both columns scrolling together. StartSearchPins
 * replaces any running thread with a new one for a coordinate and queues a first job. AddPins
 * receives each batch and puts every pin into whichever column is currently shorter by measured
 * pixel height. OnScroll queues a next-page job near the end of the list, gated by the loading and
 * all-loaded flags. The leftHeights and rightHeights arrays are shared by AddPins,
 * BalanceListHeights and OnScroll, and are rebuilt after every added pin.
 */
#region using

using System.Collections.Generic;
using System.Net;
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Provider;
using Android.Text;
using Java.IO;
using Android.Database;
using System.Net.Mail;
using garmetec;
#endregion 



namespace garmetec
{
    /// <summary>
    /// Inherits the details view from Activity61PinDetails and is the touch and scroll listener for
    /// both columns. When the state is not PinListe, touch and scroll events are passed on to the
    /// base class.
    /// </summary>
    [Activity(Label = "Activity62PinListe")]
    public class Activity62PinListe : Activity61PinDetails, AbsListView.IOnScrollListener, View.IOnTouchListener
    {
        /// <summary>
        /// Starts true so OnScroll asks for no next page before the first batch arrives. AddPins
        /// then sets it from whether the thread still has queued jobs.
        /// </summary>
        private bool mPinListviewLoading = true;
        private List<PinModel> mPinsListLeft;
        private List<PinModel> mPinsListRight;
        private Pins_Adapter mPinListAdapterLeft;
        private Pins_Adapter mPinListAdapterRight;
        private View mMainPinsMaske;
        private Compatibility.MyTextView mKeinePins;
        private ListView mPinListViewLeft;
        private ListView mPinListViewRight;

        private Pins_PreviewThread mPinPreviewThread;

        /// <summary>
        /// Set once a batch with fewer than two pins arrives. After that OnScroll queues no more
        /// next-page jobs until StartSearchPins resets it.
        /// </summary>
        bool mAllePinsLoaded;

        /// <summary>
        /// Records which column the user last touched. OnScroll uses it to move the left column
        /// after the right one only when the user is dragging the right one.
        /// </summary>
        private bool leftTurn;

        /// <summary>
        /// Fallback bitmap decoded from the app icon and handed to each new preview thread.
        /// </summary>
        private Compatibility.Bitmap mErrorImage;

        /// <summary>
        /// Measured pixel height of each row, in the same order as the rows in the left and right
        /// adapters. They stay null until the first pin is added.
        /// </summary>
        int[] leftHeights;
        int[] rightHeights;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            mKeinePins = FindViewById<Compatibility.MyTextView>(Resource.Id.tv_keine_pins);
            mMainPinsMaske = FindViewById<View>(Resource.Id.mainpinsmaske);

            mPinsListLeft = new List<PinModel>();
            mPinListViewLeft = FindViewById<ListView>(Resource.Id.pinlist_left);
            mPinListViewLeft.SetOnTouchListener(this);
            mPinListViewLeft.SetOnScrollListener(this);
            mPinListAdapterLeft = new Pins_Adapter(this, mPinsListLeft, WindowManager.DefaultDisplay.Width);
            mPinListViewLeft.Adapter = mPinListAdapterLeft;

            mPinsListRight = new List<PinModel>();
            mPinListViewRight = FindViewById<ListView>(Resource.Id.pinlist_right);
            mPinListViewRight.SetOnTouchListener(this);
            mPinListViewRight.SetOnScrollListener(this);
            mPinListAdapterRight = new Pins_Adapter(this, mPinsListRight,WindowManager.DefaultDisplay.Width);
            mPinListViewRight.Adapter = mPinListAdapterRight;

            mErrorImage = new Compatibility.Bitmap(BitmapFactory.DecodeResource(this.Resources, Resource.Drawable.icon));
            
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Stops and drops the pin thread so no loading goes on while the activity is paused.
            // Loading resumes only through a new StartSearchPins.
            StopPreviewThread();
      
        }

        //Item wurde in Pin-Liste geklickt
        public void OnItemClick(PinModel data)
        {
            // Stops loading before switching to the details view so no further batches are fetched
            // while details are shown.
            StopPreviewThread();
            PinData = data;
            ShowPinDetails();
        }

        /// <summary>
        /// Sums the row heights. A null or empty array gives 0, so before anything is measured both
        /// columns compare equal.
        /// </summary>
        private int GetTotalHeightofListView(int[] heightList)
        {
            int totalHeight = 0;
            if (heightList!=null && heightList.Length > 0)
            {
                for (int i = 0; i < heightList.Length; i++)
                {
                    totalHeight += heightList[i];
                }
            }
            return totalHeight;
        }

        /// <summary>
        /// Sends a like or dislike for one pin. The counter goes up locally only if the server
        /// reply parses as true, and then both columns are refreshed because the pin can sit in
        /// either. The request blocks the calling thread. A false reply or any exception, including
        /// a reply that is not a boolean, shows the same toast and leaves the counters unchanged.
        /// </summary>
        public void SaveLikesDislikes(PinModel aPin, bool liked)
        {
            try
            {
                // The arguments are joined as the pin ID, a semicolon and True or False, using
                // standard bool formatting, before being encoded.
                string lUrl = RequestEncode("http://www.app-backend.example/app/saverating/",String.Format("{0};{1}", aPin.pinID, liked));
                using var wc = new WebClient();
                string newData = wc.DownloadString(lUrl);
                if (Convert.ToBoolean(newData))
                {
                    if (liked)
                    {
                        aPin.likes++;
                    }
                    else
                    {
                        aPin.dislikes++;
                    }
                    mPinListAdapterLeft.NotifyDataSetChanged();
                    mPinListAdapterRight.NotifyDataSetChanged();
                }
                else
                {
                    Toast.MakeText(this, "Fehler beim Speichern", ToastLength.Long).Show();
                }
            }
            catch (Exception e)
            {
                Compatibility.Log("SaveRating", e.Message);
                Toast.MakeText(this, "Fehler beim Speichern", ToastLength.Long).Show();
            }
            
        }
        

        /// <summary>
        /// Appends the hex string from MyMD5 directly to the base URL with no separator, so the
        /// base URL has to end with its own slash.
        /// </summary>
        private string RequestEncode(string aUrl, string aArgs)
        {
            MyMD5 myMD5Class = new MyMD5("YOUR_ENCODING_KEY");
            return aUrl + myMD5Class.StrEncodeHexStr(aArgs);
        }

        /// <summary>
        /// Returning false leaves the event unhandled, so the list still scrolls normally after the
        /// touched column is recorded.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (CurrentState == ActivityState.PinListe)
            {
                if (v.Equals(mPinListViewLeft))
                {
                    leftTurn = true;
                }
                else
                {
                    leftTurn = false;
                }
            }
            else
            {
                base.OnTouch(v, e);
            }
            return false;
        }

        /// <summary>
        /// Aligns the columns by absolute pixel offset rather than by row index. It sums the
        /// heights of the rows above each column's first visible row and places the other column at
        /// the same offset. Example: the left column has passed rows of 300 and 250 (550) and its
        /// first child top is -40, so it is 590 px down. The right column has passed one row of
        /// 400. newHeight = 400 - 550 - 40 = -190, which puts the right column 400 + 190 = 590 px
        /// down as well.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if (CurrentState == ActivityState.PinListe)
            {
                // Skips syncing while the scrolled view has no child, or when either first visible
                // position is not below its list's count, because the loops index the height
                // arrays up to those positions.
                if (view.GetChildAt(0)!=null && mPinListViewRight.FirstVisiblePosition < mPinListViewRight.Count && mPinListViewLeft.FirstVisiblePosition < mPinListViewLeft.Count)
                {
                    int heightLeft = 0;
                    for (int i = 0; i < mPinListViewLeft.FirstVisiblePosition; i++)
                    {
                        heightLeft += leftHeights[i];
                    }

                    int heightRight = 0;
                    for (int i = 0; i < mPinListViewRight.FirstVisiblePosition; i++)
                    {
                        heightRight += rightHeights[i];
                    }
                    if (view.Equals(mPinListViewLeft))
                    {
                        int newHeight = heightRight - heightLeft + view.GetChildAt(0).Top;
                        mPinListViewRight.SetSelectionFromTop(mPinListViewRight.FirstVisiblePosition, newHeight);
                    }
                    else if (!leftTurn)
                    {
                        // Reached only when the right column scrolled and the user last touched
                        // it. A right-column scroll caused by the left branch above fails this
                        // check, so it does not move the left column back.
                        int newHeight = heightLeft - heightRight + view.GetChildAt(0).Top;
                        mPinListViewLeft.SetSelectionFromTop(mPinListViewLeft.FirstVisiblePosition, newHeight);
                    }

                }

                if (!mPinListviewLoading && !mAllePinsLoaded)
                {
                    // Fires when the first visible row is within two rows of the last possible
                    // first position. Example: 20 rows, 6 visible, first visible 12: 20 - 6 = 14
                    // <= 14, so a next-page job is queued.
                    if ((totalItemCount - visibleItemCount) <= (firstVisibleItem+2))
                    {
                        // Set before queuing so further scroll events do not queue the same job
                        // again. Only AddPins clears it.
                        mPinListviewLoading = true;
                        
                        if (mPinPreviewThread != null)
                            mPinPreviewThread.AddJob(Angebote_PreviewThread.JOB_NEXT);

                    }
                }
            }
            else
            {
                base.OnScroll(view, firstVisibleItem, visibleItemCount, totalItemCount);
            }

        }

        public void StopPreviewThread()
        {
            if (mPinPreviewThread != null)
            {
                if (mPinPreviewThread.Started)
                {
                    mPinPreviewThread.Stop(true);
                }
                mPinPreviewThread = null;
            }
            base.StopPreviewThread();
        }

        /// <summary>
        /// Rows are sized to 45 percent of the display width, so a 1080 px screen gives 486. The
        /// thread is started before its first job is queued. mAllePinsLoaded is reset so paging
        /// works again for the new coordinate.
        /// </summary>
        public void StartSearchPins(double lat, double lng)
        {
            StopPinThread();
            mPinPreviewThread = new Pins_PreviewThread(this, lat, lng, Convert.ToInt32(WindowManager.DefaultDisplay.Width * 0.45),mErrorImage);
            mAllePinsLoaded = false;
            Compatibility.Hide(mKeinePins);
            mPinPreviewThread.Start();
            mPinPreviewThread.AddJob(Angebote_PreviewThread.JOB_FIRST);
        }

        /// <summary>
        /// Does the same as StopPreviewThread but leaves the base class's preview thread running.
        /// </summary>
        public void StopPinThread()
        {
            if (mPinPreviewThread != null)
            {
                if (mPinPreviewThread.Started)
                {
                    mPinPreviewThread.Stop(true);
                }
                mPinPreviewThread = null;
            }
        }

        /// <summary>
        /// Takes a batch only in the pin list or loading state and drops it otherwise. With clear
        /// set, both columns are emptied first, as for a new search. Each pin goes right when the
        /// left column is taller and left otherwise, so ties go left. Heights are measured again
        /// after each add, so the next pin sees the new totals. A null batch still refreshes both
        /// views and switches to the pin list.
        /// </summary>
        public void AddPins(List<PinModel> NeuePins, bool clear)
        {

            if (CurrentState == ActivityState.PinListe || CurrentState == ActivityState.Loading)
            {
                if (clear)
                {
                    mPinListAdapterLeft.Clear();
                    mPinListAdapterRight.Clear();
                }
                if (NeuePins != null)
                {
                    int compare;
                    foreach (PinModel pin in NeuePins)
                    {
                        compare = GetTotalHeightofListView(leftHeights) - GetTotalHeightofListView(rightHeights);
                        if (compare > 0)
                        {
                            mPinListAdapterRight.Add(pin);
                        }
                        else if (compare <= 0)
                        {
                            mPinListAdapterLeft.Add(pin);
                        }                        
                        EstimateListHeights();
                    }
                    // The flag stays set while the thread still has queued jobs, so OnScroll adds
                    // no duplicate request.
                    mPinListviewLoading = mPinPreviewThread.HasJobs();
                    // A batch of fewer than two pins is taken as the end of results. The shorter
                    // column is padded and paging stops.
                    if (NeuePins.Count() < 2)
                    {
                        BalanceListHeights();
                        mAllePinsLoaded = true;
                    }
                }
                mPinListAdapterLeft.NotifyDataSetChanged();
                mPinListAdapterRight.NotifyDataSetChanged();
                SetState(ActivityState.PinListe);
            }
        }

        /// <summary>
        /// Passes the pixel gap to the shorter column's adapter through AllLoaded. Example: left
        /// 1200 and right 900 give 300 to the right adapter. Equal totals change nothing.
        /// </summary>
        private void BalanceListHeights()
        {
            int diff = GetTotalHeightofListView(leftHeights) - GetTotalHeightofListView(rightHeights);
            if (diff > 0)
            {
                mPinListAdapterRight.AllLoaded(diff, true);
                mPinListAdapterRight.NotifyDataSetChanged();
            }
            else if (diff < 0)
            {
                diff = diff * -1;
                mPinListAdapterLeft.AllLoaded(diff, true);
                mPinListAdapterLeft.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Rebuilds both arrays from scratch by asking each adapter for a fresh row view, with no
        /// recycled view, and measuring it. Because AddPins calls this once per added pin, the work
        /// grows with both the batch size and the rows already shown.
        /// </summary>
        private void EstimateListHeights()
        {
            leftHeights = new int[mPinListAdapterLeft.Count];
            rightHeights = new int[mPinListAdapterRight.Count];
            for (int i = 0; i < mPinListAdapterLeft.Count; i++)
            {
                View v = mPinListAdapterLeft.GetView(i, null, mPinListViewLeft);
                // Unspecified specs in both directions make each row report its natural height,
                // independent of the list's current layout.
                v.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                leftHeights[i] = v.MeasuredHeight;
            }
            for (int i = 0; i < mPinListAdapterRight.Count; i++)
            {
                View v = mPinListAdapterRight.GetView(i, null, mPinListViewRight);
                v.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                rightHeights[i] = v.MeasuredHeight;
            }
        }

        //Einstellung: wann wird welche Maske gezeigt?
        public override void SetState(ActivityState aState)
        {
            // The base class handles the state first. This override only decides whether the pin
            // mask and its parts are visible.
            base.SetState(aState);

            switch (aState)
            {
                case ActivityState.PinListe:
                    Compatibility.Show(mMainPinsMaske);

                    // When both columns are empty, the placeholder text is shown in place of the
                    // lists.
                    if (mPinListAdapterLeft.Count <= 0 && mPinListAdapterRight.Count <= 0)
                    {
                        Compatibility.Show(mKeinePins);
                        Compatibility.Hide(mPinListViewLeft);
                        Compatibility.Hide(mPinListViewRight);
                    }
                    else
                    {
                        Compatibility.Hide(mKeinePins);
                        Compatibility.Show(mPinListViewLeft);
                        Compatibility.Show(mPinListViewRight);
                    }
                    break;
                case ActivityState.Loading:
                case ActivityState.PinDetails:
                    Compatibility.Hide(mMainPinsMaske);
                    break;
                default:
                    Compatibility.Hide(mMainPinsMaske);
                    break;
            }
        }

     }

    
}
