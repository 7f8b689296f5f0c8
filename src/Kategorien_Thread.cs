/*
 * Fetches the category list from the server on a worker thread and hands it to the categories
 * activity. Run asks again every 50 ms until a list decodes or the thread is terminated. It then
 * refills the shared list given to the constructor and calls AddKategorien on the main thread.
 * Each Kategorie reads its fields from the binary reply according to the version byte, and version
 * 3 also downloads its image during decoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace garmetec
{
    /// <summary>
    /// Thread for retrieving the categories from the server
    /// </summary>
    class Kategorien_Thread : MyWebRequestThread
    {
        /// <summary>
        /// The concrete activity type, which AddKategorien needs.
        /// </summary>
        private Activity70Kategorien _father;

        List<Kategorie> mStore;
        public bool IsSleeping; //<<< detects when the thread finish processing

        public Kategorien_Thread(Activity70Kategorien aFather, List<Kategorie> aStore) :
            base(aFather)
        {
            _father = aFather;
            mStore = aStore;
        }
        private String RequestBuildArguments()
        {
            return String.Format("V3;{0}", 6);
        }
        public override void Run()
        {
            if (!Terminated)
            {
                List<Kategorie> lListe = null;
                // A null list means no network, no reply or a failed decode; each of these leads
                // to another attempt after 50 ms.
                while (lListe == null)
                {
                    lListe = RequestKategorien();
                    // On termination during the retries, the method returns without filling the
                    // store or notifying the activity.
                    if (Terminated) { return; }
                    if (lListe == null)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                }
                // The list passed in is emptied and refilled in place, so the object the activity
                // holds already has the new categories when AddKategorien runs.
                mStore.Clear();
                foreach (Kategorie lKategorie in lListe)
                {
                    mStore.Add(lKategorie);
                }
                Compatibility.RunOnMainThread(_father, () =>
                {
                    _father.AddKategorien();
                });
                return;
            }
            Stop(false);
        }

        private List<Kategorie> DecodePreview(MyWebRequestData lData)
        {
            if (!lData.Decode()) { return null; }
            List<Kategorie> lListe = new List<Kategorie>();
            // The header is read from offset 6: a version byte, a count byte, then one byte that
            // is skipped. With a count of 3, three records are decoded in turn.
            lData.Index = 6;
            int lVersion = lData.NextByte();
            int lAnzahl = lData.NextByte();
            lData.Index += 1;
            for (int i = 0; i < lAnzahl; i++)
            {
                Kategorie lDaten = new Kategorie();
                if (!lDaten.Decode(lData, lVersion))
                {
                    // One bad record drops the whole list, which Run treats as a failed request.
                    return null;
                }
                lListe.Add(lDaten);
            }
            return lListe;
        }
        private List<Kategorie> RequestKategorien()
        {
            if (!IsNetworkAvailable()) { return null; }
            String lUrl = RequestEncode("http://www.app-server.example/app/kategorien/", RequestBuildArguments());

            MyWebRequestData lData = RequestExecuteBin(lUrl);
            if (lData == null) return null;

            return DecodePreview(lData);
        }
    }
    /// <summary>
    /// Defines a category object, it is used by Server response when retrieving categories 
    /// </summary>
    public class Kategorie
    {
        private long mID;
        private String mBezeichnung;
        private String mTyp;
        private String mImageURL;
        private Compatibility.Bitmap mImage;
        public Kategorie()
        {
        }
        public Kategorie(int aID, String aBezeichnung, String aTyp, String aImageURL)
        {
            mID = aID;
            mTyp = aTyp;
            mBezeichnung = aBezeichnung;
            if (!String.IsNullOrEmpty(aImageURL))
            {
                // When a URL is given, the image is downloaded at once on the calling thread.
                mImage = Compatibility.Bitmap.DownloadBitmap(aImageURL, 93, true);
            }
            mImageURL = aImageURL;
        }
        public override string ToString()
        {
            return Bezeichnung;
        }
        public bool Decode(MyWebRequestData lData, int lVersion)
        {
            // Each version reads the fields of the one before and adds one: 1 has ID and name, 2
            // adds the type, and 3 adds the image URL. Any other version returns false.
            if (lVersion == 1)
            {
                if (!lData.GetLong(4, out mID)) return false;
                if (!lData.GetString(out mBezeichnung)) return false;
                return true;
            }
            else if(lVersion == 2)
            {
                if (!lData.GetLong(4, out mID)) return false;
                if (!lData.GetString(out mBezeichnung)) return false;
                if (!lData.GetString(out mTyp)) return false;
                return true;
            }
            else if (lVersion == 3) //Version 3 hat als letztes noch eine ImageURL dazu zum holen der Bilder
            {
                if (!lData.GetLong(4, out mID)) return false;
                if (!lData.GetString(out mBezeichnung)) return false;
                if (!lData.GetString(out mTyp)) return false;
                if (!lData.GetString(out mImageURL)) return false;
                // Newlines are removed from the URL before the download, and the download is
                // skipped if an image is already set.
                if (mImage == null && !String.IsNullOrEmpty(mImageURL))
                {
                    mImage = Compatibility.Bitmap.DownloadBitmap(mImageURL.Replace("\n",""),93, true);
                }
                return true;
            }
            return false;
        }
        public long ID
        {
            get { return mID; }
        }
        public String Bezeichnung
        {
            get { return mBezeichnung; }
        }
        public String ImageURL
        {
            get { return mImageURL; }
        }
        public String Typ
        {
            get { return mTyp; }
        }
        public Compatibility.Bitmap Image
        {
            get { return mImage; }
        }
    }
}
