/*
 * Keeps two lists of favourite IDs as decimal strings, one for branches (Filialen) and one for
 * providers (Anbieter). Each list is stored in the preferences as one comma-joined string. The
 * constructor reads both back, but starts with empty lists while the first-time flag is still set.
 * Decode takes server records that add an ID and save at once; the branch record also sets the
 * activity's AppID and clears the first-time flag. Send first starts the preset load if still in
 * first-time mode, then starts the data thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;

namespace garmetec
{
    public class Favoriten
    {
        /// <summary>
        /// String List of Filial ID's
        /// </summary>
        List<string> mFilialen;
        /// <summary>
        /// String List of Anbieter ID's
        /// </summary>
        List<string> mAnbieter;

        Activity25Data _father;

        public Favoriten(Activity25Data aActivity)
        {
            _father = aActivity;

            String lStr = MyPreferences.GetString(MyConst.LABEL_FILIALEN,"");
            // A stored value of "12,34" becomes the list ["12", "34"]; an empty value gives an
            // empty list instead of a list holding one empty string.
            mFilialen = ((FirstTime) || (string.IsNullOrEmpty(lStr)) ) ? new List<string>() : new List<string>(lStr.Split(','));

            lStr = MyPreferences.GetString(MyConst.LABEL_ANBIETER, "");
            mAnbieter = ((FirstTime) || (String.IsNullOrEmpty(lStr))) ? new List<string>() : new List<string>(lStr.Split(','));
        }
        /// <summary>
        /// Returns only the branch IDs, the same string as FilialenToString.
        /// </summary>
        public override string ToString()
        {
            return String.Join(",",mFilialen.ToArray());
        }
        public string FilialenToString()
        {
            return String.Join(",", mFilialen.ToArray()); 
        }
        public string AnbieterToString()
        {
            return String.Join(",", mAnbieter.ToArray());
        }
        public void LoadPreset(Activity25Data aActivity,double aLat,double aLng)
        {
            FavoritenPresetLoadThread lThread = new FavoritenPresetLoadThread(aActivity, this, aLat, aLng);
            lThread.Start();
        }
        /// <summary>
        /// Saves the favorites to the preferences
        /// </summary>
        public void Save()
        {
            MyPreferences.PutString(MyConst.LABEL_FILIALEN, FilialenToString());
            MyPreferences.PutString(MyConst.LABEL_ANBIETER, AnbieterToString());
        }
        public void AddFiliale(long aID)
        {
            String lStr = aID.ToString();
            // The Contains check keeps each ID at most once, so adding the same ID twice leaves
            // one entry.
            if (!mFilialen.Contains(lStr))
            {
                mFilialen.Add(lStr);
            }
        }
        public void RemoveFiliale(long aID)
        {
            String lStr = aID.ToString();
            if (mFilialen.Contains(lStr))
            {
                mFilialen.Remove(lStr);
            }
        }
        public bool ContainsFiliale(long aID)
        {
            String lStr = aID.ToString();
            return mFilialen.Contains(lStr);
        }
        public void AddAnbieter(long aID)
        {
            String lStr = aID.ToString();
            if (!mAnbieter.Contains(lStr))
            {
                mAnbieter.Add(lStr);
            }
        }
        public void RemoveAnbieter(long aID)
        {
            String lStr = aID.ToString();
            if (mAnbieter.Contains(lStr))
            {
                mAnbieter.Remove(lStr);
            }
        }
        public bool ContainsAnbieter(long aID)
        {
            String lStr = aID.ToString();
            return mAnbieter.Contains(lStr);
        }
        public bool Decode(MyWebRequestData lData)
        {
            // The first byte picks the record: 1 carries a provider ID, and 2 carries a branch ID
            // followed by the app ID string. Any other value returns false without changing
            // anything.
            int lRecordType = lData.NextByte();
            
            if (lRecordType == 1)
            {
                long lID;
                if (!lData.GetLong(4, out lID)) return false;
                // An ID of zero or less is read but not added; the lists are saved either way.
                if (lID > 0) AddAnbieter(lID);
                Save();
                return true;
            }
            else if (lRecordType == 2)
            {
                long lID;
                if (!lData.GetLong(4, out lID)) return false;
                if (lID > 0) AddFiliale(lID);
                String lStr;
                // If the string can't be read, the branch ID stays added in memory, but nothing is
                // saved and the first-time flag stays set.
                if (!lData.GetString(out lStr)) return false;
                _father.AppID = lStr;
                // Writing "no" ends first-time mode, so later constructions load the stored lists
                // and Send skips the preset load.
                MyPreferences.PutString(MyConst.LABEL_FIRST_TIME, "no");
                Save();
                return true;
            }
            
            return false;
        }
        public bool FirstTime
        {
            get
            {
                return (MyPreferences.GetString(MyConst.LABEL_FIRST_TIME, "yes") == "yes");
            }
        }
        public void Send(Activity25Data aActivity)
        {
            if (FirstTime)
            {
                LoadPreset(aActivity, aActivity.Lat, aActivity.Lng);
            }
            Favoriten_DataThread lThread = new Favoriten_DataThread(aActivity);
            lThread.Start();
        }
        public int FilialenCount
        {
            get
            {
                return (mFilialen != null) ? mFilialen.Count : 0;
            }
        }
        public int AnbieterCount
        {
            get
            {
                return (mAnbieter != null) ? mAnbieter.Count : 0;
            }
        }
    }
}
