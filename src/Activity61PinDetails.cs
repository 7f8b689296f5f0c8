/*
 * Adds a pin detail screen on top of the offer list, with a large image, a description and a paged
 * comment list. ShowPinDetails starts a PinImage_Thread for the image and a Comments_DataThread
 * for the comments. AddImage and AddComments receive their results and move the state from Loading
 * to PinDetails. A comment is typed in an inline editor and sent from a background thread as an
 * encoded URL, after which the comment list is reloaded. Tapping the image swaps the content view
 * to a zoomable view, and back navigation swaps it back before leaving the screen.
 */
using System;
using System.Collections.Generic;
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
using System.Net;
using Android.Views.InputMethods;

namespace garmetec
{
    /// <summary>
    /// Because the class names AbsListView.IOnScrollListener again, C# maps that interface to the
    /// new OnScroll below, which then serves both the offer list and the comment list.
    /// </summary>
    public class Activity61PinDetails : Activity60Liste, AbsListView.IOnScrollListener
    {
        /// <summary>
        /// Starts true, so the comment list asks for no extra page until AddComments has run.
        /// </summary>
        private bool mCommentListLoading = true;
        private Compatibility.LinearLayout mCommentLayout;
        private Compatibility.ImageButton mBigPinImage;
        private Comments_DataThread mDataThread;
        private Compatibility.ImageButton mAddComment;
        private Compatibility.ImageButton mSendComment;
        private Compatibility.MyTextView mAddCommentText;
        private Compatibility.EditText mAddCommentTextEdit;
        private Compatibility.MyTextView mCommentDescription;
        private Comments_Adapter mPinCommentListAdapter;
        private Compatibility.ListView mPinCommentListView;
        /// <summary>
        /// The current comment loader; ShowPinDetails and StartSearchComments stop it and replace
        /// it with a new one.
        /// </summary>
        private Comments_DataThread mCommentPreviewThread;
        private PinImage_Thread mImageThread;
        private List<PinComments> mCommentList;
        private Compatibility.View mHeader;
        private bool mAllCommentsLoaded = false;
        private Compatibility.View mainView;
        /// <summary>
        /// Built in code rather than taken from the layout, and shown by replacing the whole
        /// content view.
        /// </summary>
        MyZoomableImageView imageView;
        private InputMethodManager imm;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            mCommentLayout = FindViewById<Compatibility.LinearLayout>(Resource.Id.PinCommentLayout);
            mAddComment = FindViewById<Compatibility.ImageButton>(Resource.Id.AddComment);
            mAddComment.Click += (o, e) => { WriteComment(); };
            mSendComment = FindViewById<Compatibility.ImageButton>(Resource.Id.SendComment);
            mSendComment.Click += (o, e) => { SendComment(); };
            mAddCommentText = FindViewById<Compatibility.MyTextView>(Resource.Id.AddCommentText);
            mAddCommentTextEdit = FindViewById<Compatibility.EditText>(Resource.Id.AddCommentTextEdit);
            mPinCommentListView = FindViewById<Compatibility.ListView>(Resource.Id.listViewComments);
            mPinCommentListView.SetOnScrollListener(this);
            // The header is added before the adapter is set, an order older Android versions
            // require for ListView headers.
            View v = LayoutInflater.Inflate(Resource.Layout.PinListHeader, null);
            mPinCommentListView.AddHeaderView(v);
            // The adapter is built over PinData.kommentare, so PinData must already exist when
            // OnCreate runs.
            mPinCommentListAdapter = new Comments_Adapter(this, PinData.kommentare);
            mPinCommentListView.Adapter = mPinCommentListAdapter;
            mBigPinImage = FindViewById<Compatibility.ImageButton>(Resource.Id.ImageZoom);
            mBigPinImage.Click += (o, e) => { ImageClick(); };


            mCommentDescription = FindViewById<Compatibility.MyTextView>(Resource.Id.PinTextView);
            mainView = FindViewById<Compatibility.View>(Resource.Id.CanvasLayout);

            imageView = new MyZoomableImageView(this);
            imageView.Visibility = ViewStates.Gone;

            imm = (InputMethodManager)GetSystemService(Context.InputMethodService);

        }

        /// <summary>
        /// While zoomed, back returns to mainView instead of leaving. Otherwise the big bitmap is
        /// recycled before the inherited back handling runs.
        /// </summary>
        public override void OnBackPressed()
        {
            if (imageView.Visibility == ViewStates.Visible)
            {
                imageView.Visibility = ViewStates.Gone;
                mainView.Visibility = ViewStates.Visible;
                SetContentView(mainView);
            }
            else
            {
                if (PinData.myImageBig != null)
                {
                    PinData.myImageBig.Graphic.Recycle();
                }
                base.OnBackPressed();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            StopDataThread();
        }


		/// <summary>
		/// In PinDetails it pages comments with a two-row margin: 15 rows, 6 visible, first visible
		/// 7 gives 9 &lt;= 9, which queues JOB_NEXT. In any other state the call goes to the offer
		/// list's paging.
		/// </summary>
		public new void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
			if (CurrentState == ActivityState.PinDetails) {
				if (!mCommentListLoading
					&& !mAllCommentsLoaded
					&& (totalItemCount - visibleItemCount) <= (firstVisibleItem + 2)) {
					mCommentListLoading = true;
					if (mCommentPreviewThread != null)
						mCommentPreviewThread.AddJob (Angebote_PreviewThread.JOB_NEXT);
				}
			} else {
				base.OnScroll (view, firstVisibleItem, visibleItemCount, totalItemCount);
			}
        }


        // Image Zoom
        private void ImageClick()
        {
            // Requires PinData.myImageBig, which AddImage sets.
            imageView.SetBitmap(PinData.myImageBig.Graphic);
            imageView.SetBackgroundColor(Android.Graphics.Color.White);
            imageView.Visibility = ViewStates.Visible;
            mainView.Visibility = ViewStates.Gone;
            // Replacing the content view takes mainView off screen; the back handlers restore it
            // with SetContentView(mainView).
            SetContentView(imageView);

        }

        /// <summary>
        /// Does the same as OnBackPressed, but ends in base.OnBackPressed, which skips the override
        /// above, so the bitmap is recycled only once.
        /// </summary>
        public override void BtnBackClick()
        {
            if (imageView.Visibility == ViewStates.Visible)
            {
                imageView.Visibility = ViewStates.Gone;
                mainView.Visibility = ViewStates.Visible;
                SetContentView(mainView);
            }
            else
            {
                if (PinData.myImageBig != null)
                {
                    PinData.myImageBig.Graphic.Recycle();
                }
                base.OnBackPressed();
            }

        }

        

        /// <summary>
        /// Swaps the label and add button for an emptied editor and the send button.
        /// </summary>
        private void WriteComment()
        {
            Compatibility.Hide(mAddComment);
            Compatibility.Hide(mAddCommentText);
            mAddCommentTextEdit.Text = "";
            Compatibility.Show(mAddCommentTextEdit);
            Compatibility.Show(mSendComment);
        }

        private void SendComment()
        {
            // Kommentar abschicken, im Hintergrund, damit die Oberflaeche nicht wartet
            string url = RequestEncode("http://www.pinwall-service.example/app/savecomment/", 
                String.Format("{0};{1};{2}", PinData.pinID, mAddCommentTextEdit.Text, DateTime.Now.ToString()));
            // The url is built before the thread starts and before the editor is hidden below, so
            // the typed text is already captured.
            new System.Threading.Thread(() =>
            {
                bool lSaved = false;
                try
                {
                    using var client = new WebClient();
                    // The reply must parse as a boolean. Any other reply or a network error leaves
                    // lSaved false and is logged.
                    lSaved = Convert.ToBoolean(client.DownloadString(url));
                }
                catch (Exception e)
                {
                    Compatibility.Log("SaveComment", e.Message);
                }
                // Back on the UI thread, a failure produces a toast, and in both cases the
                // comments are reloaded.
                RunOnUiThread(() =>
                {
                    if (lSaved)
                    {
                        // erfolgreich, Liste erneuern.
                        mPinCommentListAdapter.NotifyDataSetChanged();
                    }
                    else
                    {
                        Toast.MakeText(this, "Fehler beim Speichern", ToastLength.Short).Show();
                    }
                    StartSearchComments();
                });
            }).Start();

            // Runs right after the thread starts, without waiting for the reply.
            Compatibility.Show(mAddCommentText);
            Compatibility.Show(mAddComment);
            Compatibility.Hide(mAddCommentTextEdit);
            Compatibility.Hide(mSendComment);
            imm.HideSoftInputFromWindow(mAddCommentTextEdit.WindowToken, 0);
        }

        /// <summary>
        /// Encodes the argument string with a MyMD5 instance built from a fixed key and appends the
        /// hex result to the base URL.
        /// </summary>
        private String RequestEncode(string aUrl, string aArgs)
        {
            MyMD5 md5pwd = new MyMD5("<API_KEY>");
            return aUrl + md5pwd.StrEncodeHexStr(aArgs);
        }

        /// <summary>
        /// Stops only this class's mDataThread; the base classes stop their own loaders in their
        /// own OnPause.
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

        /// <summary>
        /// Switches to Loading first. PinDetails follows either in AddImage, when the comment
        /// thread reports IsSleeping, or in AddComments. The display width is passed to the image
        /// thread.
        /// </summary>
        public void ShowPinDetails()
        {
            SetState(ActivityState.Loading);
            mImageThread = new PinImage_Thread(this, PinData.imgURL, this.Window.WindowManager.DefaultDisplay.Width);
            mImageThread.Start();
            if (mCommentPreviewThread != null)
                mCommentPreviewThread.Stop(false);
            mCommentPreviewThread = new Comments_DataThread(this, PinData);
            mAllCommentsLoaded = false;
            mCommentPreviewThread.Start();
            mCommentPreviewThread.AddJob(Angebote_PreviewThread.JOB_NEXT);
            mCommentDescription.Text = PinData.description;

        }

        /// <summary>
        /// Restarts the comment loader the same way ShowPinDetails does, without reloading the
        /// image; SendComment calls it after every send.
        /// </summary>
        public void StartSearchComments()
        {
            if (mCommentPreviewThread != null)
                mCommentPreviewThread.Stop(false);
            mCommentPreviewThread = new Comments_DataThread(this, PinData);
            mAllCommentsLoaded = false;
            mCommentPreviewThread.Start();
            mCommentPreviewThread.AddJob(Angebote_PreviewThread.JOB_NEXT);

        }

        /// <summary>
        /// Disposes any previous big image, sizes the button to the new bitmap, and leaves Loading
        /// only if the comment thread reports IsSleeping; otherwise AddComments makes the switch.
        /// mCommentPreviewThread must already exist.
        /// </summary>
        public void AddImage(Compatibility.Bitmap img)
        {
            if (PinData.myImageBig != null)
            {
                PinData.myImageBig.Dispose();
            }
			PinData.myImageBig = img;
			mBigPinImage.LayoutParameters.Height = PinData.myImageBig.Height;
            mBigPinImage.LayoutParameters.Width = PinData.myImageBig.Width;
            mBigPinImage.SetImageBitmap(PinData.myImageBig.Graphic);

            if (mCommentPreviewThread.IsSleeping && CurrentState == ActivityState.Loading)
            {
                SetState(ActivityState.PinDetails);
            }
        }

        /// <summary>
        /// Comment pages are accepted only in PinDetails, Loading or None, but NotifyDataSetChanged
        /// runs in every case.
        /// </summary>
        public void AddComments(List<PinComments> NeueKommentare, bool clear)
        {
            if (CurrentState == ActivityState.PinDetails || CurrentState == ActivityState.Loading || CurrentState == ActivityState.None)
            // nur wenn die Liste Aktiv ist
            {
                if (clear)
                {
                    mPinCommentListAdapter.Clear();
                }
                if (NeueKommentare != null)
                {
                    foreach (var preview in NeueKommentare)
                    {
                        mPinCommentListAdapter.Add(preview);
                    }
                    // Loading stays true while the thread still has queued jobs, so OnScroll does
                    // not queue another request.
                    mCommentListLoading = mCommentPreviewThread.HasJobs();

                    if (NeueKommentare.Count() < Angebote_PreviewThread.JOB_NEXT) mAllCommentsLoaded = true;
                }
                SetState(ActivityState.PinDetails);
            }
            mPinCommentListAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Runs the base handling first, then shows the comment layout only in PinDetails.
        /// </summary>
        public override void SetState(ActivityState aState)
        {
            base.SetState(aState);
            if (aState == ActivityState.PinDetails)
            {
                Compatibility.Show(mCommentLayout);
            }
            else
            {
                Compatibility.Hide(mCommentLayout);
            }
        }
    }
}
