/*
 * Binds the pin list to rows of the PinView layout: title, thumbnail, description, and like and
 * dislike counts. Inflated rows keep a view holder in their Tag and are reused. The title and
 * description heights are measured for 45 percent of the screen width. Button and image clicks
 * find their pin through the position stored in the clicked view's Tag and go to
 * Activity62PinListe. Once AllLoaded reports that all pins are in, the last row gets a spacer as
 * high as the summed height difference.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;

namespace garmetec
{
    class Pins_Adapter : ArrayAdapter<PinModel>
    {
        Context context;
        /// <summary>
        /// Sums the diff values of every AllLoaded call; it is never reset here.
        /// </summary>
        int HeightDifference;
        bool allPinsLoaded;

        List<PinModel> myValues;
        View rowView;
        int mScreenWidth;
        StaticLayout measure;

        public Pins_Adapter(Context context, List<PinModel> values, int screenWidth)
            : base(context, Resource.Layout.PinView, values)
        {
            this.context = context;
            myValues = values;
            mScreenWidth = screenWidth;
        }

        public override void Clear()
        {
            // Each pin's pictures are disposed before the pins are removed, so a pin object must
            // not be shown again after Clear.
            for (int i = 0; i < Count; i++) { this.GetItem(i).Dispose(); }
            base.Clear();
        }

        public void AllLoaded(int diff, bool allLoaded)
        {
            HeightDifference += diff;
            allPinsLoaded = allLoaded;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            this.rowView = convertView;

            Pins_AdapterViewholder viewHolder;
            if (rowView == null)
            {
                LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
                rowView = inflater.Inflate(Resource.Layout.PinView, parent, false);
                viewHolder = new Pins_AdapterViewholder(rowView);
                rowView.Tag = viewHolder;

                //richte die Bilder aus
                viewHolder.PinPreviewImage.LayoutParameters.Width = Convert.ToInt32(mScreenWidth * 0.45);

                // Handlers are attached only when a row is inflated, so a reused row keeps exactly
                // one of each. The position they act on comes from the Tags set at the end of
                // every bind.
                viewHolder.PinPreviewLikeButton.Click += this.OnLikeButtonClick;
                viewHolder.PinPreviewDislikeButton.Click += this.OnDislikeButtonClick;
                viewHolder.PinPreviewImage.Click += this.OnImageClick;
            }
            else
            {
                viewHolder = (Pins_AdapterViewholder)rowView.Tag;
            }

            // Get Values
            PinModel value = this.GetItem(position);

            // Set Values
            measure = new StaticLayout(value.title, viewHolder.PinPreviewTitle.Paint, Convert.ToInt32(mScreenWidth * 0.45), Android.Text.Layout.Alignment.AlignNormal, 1.0f, 1.0f, false);
            // One extra line is added as margin: three lines at a line height of 40 px give (3 +
            // 1) * 40 = 160 px.
            int height = (measure.LineCount + 1) * viewHolder.PinPreviewTitle.LineHeight;
            if (viewHolder.PinPreviewTitle.LayoutParameters.Height != height)
            {
                viewHolder.PinPreviewTitle.LayoutParameters.Height = height;
            }
            viewHolder.PinPreviewTitle.Text = value.title;

            // Without a thumbnail, a reused row keeps the picture and height of the pin it showed
            // before.
            if (value.myImageSmall != null)
            {
                viewHolder.PinPreviewImage.LayoutParameters.Height = value.myImageSmall.Height;
                viewHolder.PinPreviewImage.SetImageBitmap(value.myImageSmall.Graphic);
            }

            measure = new StaticLayout(value.description, viewHolder.PinPreviewDescription.Paint, Convert.ToInt32(mScreenWidth * 0.45), Android.Text.Layout.Alignment.AlignNormal, 1.0f, 1.0f, false);
            height = (measure.LineCount + 1) * viewHolder.PinPreviewDescription.LineHeight;
            if (viewHolder.PinPreviewDescription.LayoutParameters.Height != height)
            {
                viewHolder.PinPreviewDescription.LayoutParameters.Height = height;
            }
            viewHolder.PinPreviewDescription.Text = value.description;


            viewHolder.PinPreviewLikeText.Text = value.likes.ToString();
            viewHolder.PinPreviewDislikeText.Text = value.dislikes.ToString();

            // PinModel does not override Equals, so this matches the last pin by reference. Any
            // other row gets its spacer set back to 0, since a reused former last row would
            // otherwise keep it.
            if (value.Equals(this.GetItem(this.Count-1)) && allPinsLoaded)
            {
                viewHolder.Space.LayoutParameters.Height = this.HeightDifference;
            }
            else
            {
                if (viewHolder.Space.LayoutParameters.Height > 0)
                {
                    viewHolder.Space.LayoutParameters.Height = 0;
                }
            }

            viewHolder.PinPreviewLikeButton.Tag = position;
            viewHolder.PinPreviewDislikeButton.Tag = position;
            viewHolder.PinPreviewImage.Tag = position;
            return rowView;
        }

        public void OnLikeButtonClick(object o, EventArgs e)
        {
            ImageButton b = (ImageButton)o;
            // The Tag holds the row position written in GetView. It picks the pin whose vote is
            // saved, with true for a like and false for a dislike.
            PinModel aktPin = this.GetItem(Convert.ToInt32(b.Tag));

            ((Activity62PinListe)context).SaveLikesDislikes(aktPin, true);
        }

        public void OnDislikeButtonClick(object o, EventArgs e)
        {
            ImageButton b = (ImageButton)o;
            PinModel aktPin = this.GetItem(Convert.ToInt32(b.Tag));
            
            ((Activity62PinListe)context).SaveLikesDislikes(aktPin, false);
        }
        public void OnImageClick(object o, EventArgs e)
        {
            // The preview image is also an ImageButton, so the same cast works; its pin goes to
            // the list activity as an item click.
            ImageButton b = (ImageButton)o;
            PinModel aktPin = this.GetItem(Convert.ToInt32(b.Tag));

            ((Activity62PinListe)context).OnItemClick(aktPin);
        }
        // This is how to save on scrolling
        class Pins_AdapterViewholder : Java.Lang.Object
        {
            public TextView PinPreviewTitle;
            public ImageButton PinPreviewImage;
            public TextView PinPreviewDescription;
            public TextView PinPreviewLikeText;
            public ImageButton PinPreviewLikeButton;
            public TextView PinPreviewDislikeText;
            public ImageButton PinPreviewDislikeButton;
            public View Space;

            /// <summary>
            /// Looks up each child view once per inflated row, so later binds need no further
            /// searches.
            /// </summary>
            public Pins_AdapterViewholder(View aView)
            {
                PinPreviewTitle = aView.FindViewById<TextView>(Resource.Id.pinPreviewTitle);
                PinPreviewImage = aView.FindViewById<ImageButton>(Resource.Id.pinPreviewImageButton);
                PinPreviewDescription = aView.FindViewById<TextView>(Resource.Id.pinPreviewDescription);
                PinPreviewLikeText = aView.FindViewById<TextView>(Resource.Id.pinPreviewLikeText);
                PinPreviewLikeButton = aView.FindViewById<ImageButton>(Resource.Id.pinPreviewLikeButton);
                PinPreviewDislikeText = aView.FindViewById<TextView>(Resource.Id.pinPreviewDislikeText);
                PinPreviewDislikeButton = aView.FindViewById<ImageButton>(Resource.Id.pinPreviewDislikeButton);
                Space = aView.FindViewById<View>(Resource.Id.space);
            }
        }
    }
}
