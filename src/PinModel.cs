/*
 * Holds one pin: its text, place, coordinates, vote counts, comments, and a small and a big
 * picture. Decode fills the fields from a server reply, and EncodeImage turns the big picture into
 * Base64 text for upload. Dispose frees both pictures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Android.Graphics;
using Android.Util;

namespace garmetec
{
    public class PinModel : IDisposable
    {
        public long pinID;
        public string title;
        public Compatibility.Bitmap myImageSmall;
        public Compatibility.Bitmap myImageBig;
        public string imgURL;
        public string description;
        public string locationName;
        public double lat;
        public double lng;
        public long likes;
        public long dislikes;
        public List<PinComments> kommentare;
        public int pinHeight;

        /// <summary>
        /// Until Decode or a caller sets them, the place and coordinates default to Hannover.
        /// </summary>
        public PinModel()
        {
            locationName = "Hannover";
            lat = 52.374444;
            lng = 9.738611;
            kommentare = new List<PinComments>();
        }

        public string EncodeImage() {
            try
            {
                MemoryStream stream = new MemoryStream();
                // Any failure, including a missing big picture, is printed and gives an empty
                // string.
                this.myImageBig.Graphic.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                byte[] bytes = stream.ToArray();
                return Base64.EncodeToString(bytes, Base64Flags.Default);
            }
            catch (Exception e)
            {
                Console.WriteLine("EncodeImage" + e.Message);
                return "";
            }
        }

        /// <summary>
        /// Fields are read in a fixed order, and the version is ignored. Newlines are stripped from
        /// the title and description. The method returns false at the first field that can't be
        /// read, with the earlier fields already set.
        /// </summary>
        public bool Decode(MyWebRequestData lData, int lVersion)
        {
            if (!lData.GetLong(5, out pinID)) return false;
            if (!lData.GetString(out title)) return false;
            title = title.Replace("\n", "");
            if (!lData.GetString(out description)) return false;
            description = description.Replace("\n", "");
            if (!lData.GetString(out locationName)) return false;
            long gpsWert;
            if (!lData.GetLong(5, out gpsWert)) return false;
            // Coordinates come as value * 1e9, for example 52374444000 becomes 52.374444.
            lat = gpsWert / 1000000000.0;
            if (!lData.GetLong(5, out gpsWert)) return false;
            lng = gpsWert / 1000000000.0;
            if (!lData.GetString(out imgURL)) return false;
            if(!lData.GetLong(5, out likes)) return false;
            if(!lData.GetLong(5, out dislikes)) return false;

            return true;
        }
        public void Dispose()
        {
            if (myImageBig != null) { myImageBig.Dispose(); }
            if (myImageSmall != null) { myImageSmall.Dispose(); }
        }
    }
}
