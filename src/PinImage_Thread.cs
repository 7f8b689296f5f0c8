/*
 * Downloads one pin picture from a path relative to the app server and scales it to the given
 * width. It hands the result to the pin details activity through AddImage on the main thread, then
 * stops after this single run.
 */
using System;
using Android.Graphics;

namespace garmetec
{
    class PinImage_Thread : MyThread
    {
        private Activity61PinDetails mFather;
        private String mURL;
        private int mImgWidth;
        public PinImage_Thread(Activity61PinDetails aFather, String url, int imgWidth)
        {
            this.mFather = aFather;
            this.mURL = url;
            this.mImgWidth = imgWidth;
        }
        public override void Run()
        {
            if (!Terminated)
            {
                // A failed download shows the app's own error picture, decoded for this screen.
                Compatibility.Bitmap result = new Compatibility.Bitmap(DownloadBitmap(this.mURL) ?? BitmapFactory.DecodeResource(this.mFather.Resources, Resource.Drawable.img_error));
                Compatibility.RunOnMainThread(this.mFather, () =>
                {
                    this.mFather.AddImage(result);
                });
            }
            Stop(false);
        }
        private Android.Graphics.Bitmap DownloadBitmap(string url)
        {
            Android.Graphics.Bitmap newBitmap = null;
            try
            {
                Java.Net.URL lURL = new Java.Net.URL("http://www.app-server.example"+url);
                Android.Graphics.BitmapFactory.Options o = new Android.Graphics.BitmapFactory.Options();
                // The first pass reads only the size. The stream is opened a second time for the
                // actual decode; each is closed after its pass.
                o.InJustDecodeBounds = true;
                using (System.IO.Stream lStream = lURL.OpenStream())
                    Android.Graphics.BitmapFactory.DecodeStream(lStream, null, o);
                int hoch = o.OutHeight;
                int breit = o.OutWidth;

                double newWidth = mImgWidth;
                // The height keeps the aspect ratio: a width of 480 and a 1200 x 900 picture give
                // 480 / 1200 * 900 = 360.
                double newHeight = newWidth / breit * hoch;

                // A sample size from the shared helper lets the decoder skip pixels, so less
                // memory is used before the exact scaling below.
                o.InSampleSize = Activity91AddPin.CalculateInSampleSize(o, Convert.ToInt32(newWidth), Convert.ToInt32(newHeight));

                o.InJustDecodeBounds = false;

                using (System.IO.Stream lStream = lURL.OpenStream())
                    newBitmap = BitmapFactory.DecodeStream(lStream, null, o);
                if (newBitmap != null)
                {
                    Android.Graphics.Bitmap lDecoded = newBitmap;
                    newBitmap = Android.Graphics.Bitmap.CreateScaledBitmap(lDecoded, Convert.ToInt32(newWidth), Convert.ToInt32(newHeight), true);
                    // CreateScaledBitmap can return the same bitmap when the size already matches,
                    // so the decoded bitmap is recycled only when a new one was made.
                    if (newBitmap != lDecoded)
                        lDecoded.Recycle();
                }
            }
            catch (Exception e)
            {
                // Any failure is printed and null is returned, which makes Run fall back to the
                // error picture.
                Console.WriteLine("Error Loading PinImage: " + e);
            }
            return newBitmap;
        }
    }
}
