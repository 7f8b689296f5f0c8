/*
 * Two list adapters bind comments and categories to their row layouts. Each GetView reuses the row
 * it is given if there is one, otherwise inflates a new row. It keeps a view holder in the row's
 * Tag so child views are looked up only once per row. Comment rows show a date and text; category
 * rows show the name and, when MyParams allows it and the category has an image, that picture.
 */
using System;
using System.Collections.Generic;

using Android.Locations;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Content;
using Android.Views;
using Android.Graphics;

using Java.IO;
using Java.Lang;
using Java.Text;
using File = Java.IO.File;
using Console = System.Console;
using Object = System.Object;
using Exception = Java.Lang.Exception;
using String = System.String;
using Uri = Android.Net.Uri;

namespace garmetec
{
	class Comments_Adapter: ArrayAdapter<PinComments>{
		private readonly Context mContext;

		public Comments_Adapter(Context context, List<PinComments> values)
			: base(context, Resource.Layout.CommentCell, values) {
			this.mContext = context;

		}

		/// <summary>
		/// Holds only the row being built in the current GetView call; every call overwrites it.
		/// </summary>
		private View rowView;

		public override View GetView(int position, View convertView, ViewGroup parent) {
			this.rowView = convertView;

			if (this.rowView == null) {
				LayoutInflater inflater = (LayoutInflater) this.mContext.GetSystemService (Context.LayoutInflaterService);
				this.rowView = inflater.Inflate (Resource.Layout.CommentCell, parent, false);
			}
			// A freshly inflated row has no Tag yet, so the cast gives null and a holder is
			// created just below.
			Comments_AdapterViewholder viewHolder = (Comments_AdapterViewholder) this.rowView.Tag;

			if (viewHolder == null) {
				viewHolder = new Comments_AdapterViewholder(this.rowView);
				this.rowView.Tag = viewHolder;
			}
			PinComments comment = this.GetItem(position);

			// Uses a 24-hour clock, so an afternoon time shows as 14:00 rather than 02:00.
			viewHolder.CommentDate.Text = comment.datumUndZeit.ToString ("dd.MM.yyyy HH:mm");
			viewHolder.CommentText.Text = comment.kommentar;
			return this.rowView;
		}

		/// <summary>
		/// Derives from Java.Lang.Object because View.Tag stores a Java object.
		/// </summary>
		private class Comments_AdapterViewholder : Java.Lang.Object
		{
			public TextView CommentDate;
			public TextView CommentText;

			public Comments_AdapterViewholder (View aView) {
				CommentDate = aView.FindViewById<TextView>(Resource.Id.CommentDateText);
				CommentText = aView.FindViewById<TextView>(Resource.Id.CommentText);
			}
		}
	}


	// types of adapters
	// -------------
	class Kategorien_Adapter: ArrayAdapter<Kategorie>{
		private readonly Context mContext;

		public Kategorien_Adapter(Context context, List<Kategorie> values)
			: base(context, Resource.Layout.KategorieCell, values) {
			this.mContext = context;

		}

		private View rowView;

		public override View GetView(int position, View convertView, ViewGroup parent) {
			this.rowView = convertView;

			if (this.rowView == null) {
				LayoutInflater inflater = (LayoutInflater) this.mContext.GetSystemService (Context.LayoutInflaterService);
				this.rowView = inflater.Inflate (Resource.Layout.KategorieCell, parent, false);
			}
			// Same holder pattern as the comment adapter: the lookup in the row's Tag is null only
			// for newly inflated rows.
			Kategorien_AdapterViewholder viewHolder = (Kategorien_AdapterViewholder) this.rowView.Tag;

			if (viewHolder == null) {
				viewHolder = new Kategorien_AdapterViewholder(this.rowView);
				this.rowView.Tag = viewHolder;
			}
			Kategorie kategorie = this.GetItem(position);
			viewHolder.KategorieText.Text = kategorie.Bezeichnung;
			// Rows are reused, so the true branch shows the image again in a row hidden before.
			if (MyParams.HasKategorieImage && kategorie.Image != null) {
				viewHolder.KategorieBild.SetImageBitmap(kategorie.Image.Graphic);
				Compatibility.Show (viewHolder.KategorieBild);
			} else {
				Compatibility.Hide (viewHolder.KategorieBild);
			}

			return this.rowView;
		}

		private 
		class Kategorien_AdapterViewholder : Java.Lang.Object
		{
			public TextView KategorieText;
			public ImageView KategorieBild;

			/// <summary>
			/// Finds both child views once per inflated row; reused rows take them from the Tag
			/// instead.
			/// </summary>
			public Kategorien_AdapterViewholder (View aView) {
				KategorieText = aView.FindViewById<TextView>(Resource.Id.KategorieText);
				KategorieBild =  aView.FindViewById<ImageView>(Resource.Id.KategorieBild);
			}
		}
	}


}
