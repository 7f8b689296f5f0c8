/*
 * Holds one pin comment. Decode reads its text and then its date and time, returns false if either
 * read fails, and ignores the version.
 */
using System;

namespace garmetec
{
    public class PinComments
    {
        public string kommentar;
        public DateTime datumUndZeit;
        public int commentHeight;

        public PinComments()
        {
        }

        public bool Decode(MyWebRequestData lData, int lVersion)
        {
            if (!lData.GetString(out kommentar)) return false;
            if (!lData.GetDateTime(out datumUndZeit)) return false;
            return true;
        }
    }
}
