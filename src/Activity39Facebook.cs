/*
 * Adds Facebook sharing to the activity chain: each FacebookPost builds a new MyFacebook with
 * AppID and attaches the callback before posting.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using Android.Telephony;

namespace garmetec
{
    [Activity(Label = "Activity39Facebook")]
    public abstract class Activity39Facebook : Activity35Settings
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

        }

        public void FacebookPost(string aTitle, string aText, string aLink, string aImageLink, MyConst.StringDelegate aMessageCallback)
        {
            MyFacebook lFacebook = new MyFacebook(this, AppID);
            lFacebook.MessageCallback = aMessageCallback;
            lFacebook.PostShare(aTitle, aText, aLink, aImageLink);
        }


        /// <summary>
        /// Empty override, so activity results are not passed to the base classes.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode,
        Intent data)
        {
        }

    }
}
