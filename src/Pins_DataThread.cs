using System;
using System.Net;
using System.Collections.Specialized;

namespace garmetec
{
    class Pins_DataThread : MyWebRequestThread
    {
        private Activity91AddPin _father;

        private String lastError = "";
        
        private PinModel _data;

        public Pins_DataThread(Activity91AddPin aFather, PinModel data) :
            base(aFather)
        {
            _father = aFather;
            this._data = data;
        }

        private String RequestBuildArguments()
        {
            // Fields are separated by ';', so a ';' in title, description or place becomes ','.
            // Coordinates use 8 decimals and a decimal point; the date keeps the phone's format.
            return String.Format(System.Globalization.CultureInfo.InvariantCulture, "V1;{0};{1};{2};{3};{4:0.00000000};{5:0.00000000};{6}", new object[] { 6, _data.title.Replace(';', ','), _data.description.Replace(';', ','), _data.locationName.Replace(';', ','), _data.lat, _data.lng ,DateTime.Now.ToString()});
        }

        //reference: http://stackoverflow.com/questions/3078367/sending-telemetry-with-android-gps-data-via-a-wifi-to-a-server-using-c
        private bool SavePin()
        {
            using (var client = new WebClient())
            {
                try
                {
                    String url = "http://www.app-server.example/app/savepin/";

                    // Collect your parameters as NameValueCollection
                    // and UploadValues uploads them as POST parameters.
                    // Values are UTF-8 encoded by default.
                    var values = new NameValueCollection();
                    values.Add("data", RequestEncode("", RequestBuildArguments()));
                    // An empty string is sent if the image encoding fails.
                    values.Add("image", this._data.EncodeImage());
                    client.UploadValues(url, "POST", values);
                    return true;
                }
                catch (Exception uex)
                {
                    // lastError keeps the message so the UI thread can show it in Finished.
                    this.lastError = uex.Message;
                    return false;
                }
            }
        }

        public override void Run()
        {
            if (!Terminated)
            {
                Boolean result = SavePin();
                Compatibility.RunOnMainThread(_father, () => 
                {
                    _father.Finished(result, lastError);
                });
            }
            Stop(false);
        }
    }
}
