/*
 * Loads pins page by page on one long-running worker thread. Each queued job is a number of pins.
 * Run takes a job and requests that many pins from the current offset around the given
 * coordinates, asking again every 50 ms until a list arrives. It then passes the list to AddPins
 * on the main thread. The offset moves forward by the number of pins each successful reply held.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Util;

namespace garmetec
{
    //Hier wird aus den übergebenen Daten mehrere Pins ausgelesen
    class Pins_PreviewThread : MyWebRequestThread
    {
        private Activity62PinListe _father;

        private double mLat;
        private double mLng;

        private int mImgWidth;

        private Compatibility.Bitmap mErrorImage;

        private int mPosition;
        private const String TAG = "DECODE_PINS";

        public void AddJob(int anzahl)
        {
            Jobs.Enqueue(anzahl);
        }
        //Used by moving Thread
        public bool HasJobs()
        {
            // True while jobs are waiting; the job being worked on is already out of the queue.
            return Jobs.Count > 0;
        }

        private System.Collections.Concurrent.ConcurrentQueue<int> Jobs = new System.Collections.Concurrent.ConcurrentQueue<int>();

        public Pins_PreviewThread(Activity62PinListe aFather, double lat, double lng, int ImgWidth, Compatibility.Bitmap aErrorImage)
            : base(aFather)
        {
            _father = aFather;

            mLat = lat;
            mLng = lng;

            mImgWidth = ImgWidth;
            mPosition = 0;
            mErrorImage = aErrorImage;
        }

        private String RequestBuildArguments(int anzahl)
        {
            // The invariant culture keeps a decimal point: offset 20, count 10 and the default
            // coordinates give "V1;6;20;10;52.37444400;9.73861100".
            return String.Format(System.Globalization.CultureInfo.InvariantCulture, "V1;{0};{1};{2};{3:0.00000000};{4:0.00000000}",
            new object[] { 6, this.mPosition, anzahl, this.mLat, this.mLng});
        }

        private List<PinModel> DecodePreview(MyWebRequestData lData)
        {
            if (!lData.Decode()) { return null; }
            List<PinModel> lListe = new List<PinModel>();
            // From offset 6, the reply holds the pin count and then the version byte, in that
            // order.
            lData.Index = 6;
            int AnzahlPins = lData.NextByte();
            int lVersion = lData.NextByte();
            for (int i = 0; i < AnzahlPins; i++)
            {
                PinModel lDaten = new PinModel();
                if (!lDaten.Decode(lData, lVersion))
                {
                    return null;
                }
                // Each thumbnail is downloaded in turn during decoding, with mImgWidth as the
                // width.
                lDaten.myImageSmall = Compatibility.Bitmap.DownloadBitmap(lDaten.imgURL, mImgWidth, false);
                // A failed thumbnail falls back to a copy of the error image, as each pin's bitmaps
                // are disposed with the pin.
                if (lDaten.myImageSmall == null) { lDaten.myImageSmall = new Compatibility.Bitmap(mErrorImage.Graphic.Copy(Bitmap.Config.Argb8888, false)); }
                lListe.Add(lDaten);
            }
            return lListe;
        }
        //Lädt mehrere Pins anhand der gegebenen anzahlLoad und speichert diese in myValues
        public List<PinModel> RequestPins(int aAnzahl)
        {
            if (!IsNetworkAvailable()) { return null; }

            String lUrl = RequestEncode("http://www.app-server.example/app/getpins/", RequestBuildArguments(aAnzahl));
            MyWebRequestData lData = RequestExecuteBin(lUrl);
            if (lData == null) return null;

            List<PinModel> lResult = DecodePreview(lData);
            if (lResult != null)
            {
                // The offset moves only on success, so a retried request asks for the same pins
                // again.
                mPosition += lResult.Count;
            }

            return lResult;
        }

        public override void Run()
        {
            while (!Terminated)
            {
                int anzahl;
                if (Jobs.Count > 0)
                {
                    Jobs.TryDequeue(out anzahl);
                    List<PinModel> liste = null;

                    // This is read before the request moves the offset, so AddPins learns whether
                    // this list starts at 0, the first page.
                    int lOldPos = mPosition;

                    while (liste == null)
                    {
                        liste = RequestPins(anzahl);
                        // On termination during the retries, the job ends without reaching the
                        // activity.
                        if (Terminated) { return; }
                        if (liste == null)
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                    }
                    Compatibility.RunOnMainThread(_father, () =>
                    {
                        _father.AddPins(liste, lOldPos == 0);
                    });
                }
                else
                {
                    // An empty queue is polled every 50 ms until the thread is terminated.
                    System.Threading.Thread.Sleep(50);
                }
            }
        }
    }
}
