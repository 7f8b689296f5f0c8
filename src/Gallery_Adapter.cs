using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace garmetec
{
    /// <summary>
    /// Dieser Thread holt von einer URL eine Bitmap und ruft dann einen Handler auf
    /// </summary>
    class Gallery_Thread : MyThread
    {
        /// <summary>
        /// Holds the adapter so the worker can ask for URLs and hand back bitmaps by position.
        /// </summary>
        private Gallery_Adapter mFather;
        public Gallery_Thread(Gallery_Adapter aFather)
        {
            mFather = aFather;
        }
        /// <summary>
        /// Filled from the UI thread by AddJob and drained by Run on this thread; the concurrent
        /// queue needs no lock.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentQueue<int> Jobs = new System.Collections.Concurrent.ConcurrentQueue<int>();
        public void AddJob(int aPosition)
        {
            Jobs.Enqueue(aPosition);
        }
        /// <summary>
        /// Polls until Terminated: takes one queued position at a time, otherwise sleeps 50 ms so
        /// the loop does not spin.
        /// </summary>
        public override void Run()
        {
            while (!Terminated)
            {
                if (Jobs.Count > 0)
                {
                    Jobs.TryDequeue(out int lPos);
                    // The download runs on this worker thread; SetImage then moves the result onto
                    // the UI thread.
                    mFather.SetImage(lPos, DownloadBitmap(mFather.ImageUrl(lPos)));
                }
                else
                {
                    System.Threading.Thread.Sleep(50);
                }
            }
        }
        /// <summary>
        /// Diese Methode läd eine Bitmap von einer URL.
        /// Sie ist zum auslagern in einen Thread besser geeignet,
        /// weil sie nicht auf den UI Thread erwartet.
        /// </summary>
        private Bitmap DownloadBitmap(string aUrl)
        {
            // Stays null on any failure, which SetImage treats as a request for the error image.
            Bitmap lBitmap = null;

            try
            {
                Java.Net.URL lURL = new Java.Net.URL(aUrl);
                Java.Net.URLConnection lConn = lURL.OpenConnection();
                lConn.Connect();
                using System.IO.Stream lInStream = lConn.InputStream;
                lBitmap = BitmapFactory.DecodeStream(lInStream);
                // The stream is closed on success and on an exception alike.
                lInStream.Close();
            }
            catch (Exception e)
            {
                // Errors are only logged, so one bad URL never stops the worker loop.
                Android.Util.Log.Error("DEBUGTAG", "Remote Image Exception", e);
            }

            return lBitmap;
        }
    }
    /// <summary>
    /// Dieser Adapter druckt die Bilder vertikal ab
    /// </summary>
    class Gallery_Adapter : BaseAdapter
    {
        private Android.App.Activity mFather;

        private int mWidth;
        private int mCount;

        private Gallery_Thread mThread;

        private String[] mUrls;
        
        ImageView[] mImgViews;

        /// <summary>
        /// aImgUrls is one string with the URLs separated by '|'; an empty string still gives one
        /// entry, so Count is at least 1.
        /// </summary>
        public Gallery_Adapter(Android.App.Activity aFather, String aImgUrls, int aWidth)
        {
            mUrls = aImgUrls.Split('|');
            mCount = mUrls.Count();//Anzahl der Bilder

            mFather = aFather;
            // One slot per image; a slot stays null until GetView first asks for that position.
            mImgViews = new ImageView[mCount];
            for (int lIndex = 0; lIndex < mCount; lIndex++)
            {
                mImgViews[lIndex] = null;
            }

            mWidth = aWidth;
            
            mThread = new Gallery_Thread(this);
            // The worker starts here and runs until Dispose terminates it.
            mThread.Start();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            mThread.Stop(false);
            // Recycles each bitmap that is still shown but the activity's shared loading and error
            // bitmaps; this assumes every drawable is a BitmapDrawable.
            foreach (ImageView lImg in mImgViews)
            {
                if (lImg != null)
                {
                    Bitmap lBitmap = ((BitmapDrawable)lImg.Drawable).Bitmap;
                    if (lBitmap != ((Activity00Google)mFather).mLoadingBitmap && lBitmap != ((Activity00Google)mFather).mErrorBitmap)
                        lBitmap.Recycle();
                    lImg.Dispose();
                }
            }
        }
        public override int Count
        {
            get { return mCount; }
        }
        public override Java.Lang.Object GetItem(int position)
        {
            // The position stands in as both the item and its id.
            return position;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Positions past the end are clamped to the last image.
            if (position >= Count) { position = Count - 1;}
            // Each view is created once and kept; only the first request queues a download, later
            // calls return the cached view.
            if (mImgViews[position] == null)
            {
                ImageView lImgView = new ImageView(mFather);

                lImgView.LayoutParameters = new Gallery.LayoutParams(mWidth, ViewGroup.LayoutParams.FillParent);

                // The loading image stays until the worker delivers the real bitmap.
                lImgView.SetImageBitmap(((Activity00Google)mFather).mLoadingBitmap);

                mImgViews[position] = lImgView;

                mThread.AddJob(position);
            }
            return mImgViews[position];
        }
        public string ImageUrl(int position)
        {
            if (mUrls[position].StartsWith("http://"))
            {
                return mUrls[position];
            }
            else
            {
                return "http://www.app-server.example" + mUrls[position];
            }
        }
        /// <summary>
        /// Called from the worker thread, so the view is only touched inside RunOnUiThread.
        /// </summary>
        public void SetImage(int position, Bitmap aBitmap)
        {
            if (aBitmap != null)
            {
                mFather.RunOnUiThread(() =>
                {
                    mImgViews[position].SetImageBitmap(aBitmap);
                });
            }
            else
            {
                mFather.RunOnUiThread(() =>
                {
                    mImgViews[position].SetImageBitmap(((Activity00Google)mFather).mErrorBitmap);
                });
            }

        }
        /// <summary>
        /// Expects GetView to have created this position already and its drawable to be a
        /// BitmapDrawable.
        /// </summary>
        public Bitmap GetImage(int Position)
        {
            ImageView img = mImgViews[Position];
            Android.Graphics.Drawables.BitmapDrawable lDrawable = (Android.Graphics.Drawables.BitmapDrawable)img.Drawable;
            return lDrawable.Bitmap;
        }
    }
}
