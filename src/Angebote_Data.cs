/*
 * Holds the detail record of one offer, read in sequence from a decoded binary response. The
 * record contains provider texts, contact flags, image URLs, images cut from one horizontal strip
 * and a logo. Decode reads an image-count byte and a version byte, then a fixed run of
 * length-prefixed strings; version 3 adds a Facebook link and a 5-byte provider id. The data
 * object must already be positioned at the payload. Fields read before a failure stay set when
 * Decode returns false. Dispose releases the tile bitmaps and the logo.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace garmetec
{
	public class Angebote_Data : IDisposable
	{
		private const string TAG = "DETAILS_DECODE";
		private Int64 mAnbieterID = 0;
		private String mText = "";
		private String mAnbieterName1 = "";
		private String mAnbieterName2 = "";
		private String mAnbieterStrasse = "";
		private String mAnbieterOrt = "";
		private String mAnbieterOeffnungszeiten = "";
		private String mAnbieterBeschreibung = "";
		/// <summary>
		/// Unlike the other strings this starts out null and stays null for versions up to 2,
		/// because only version 3 reads it.
		/// </summary>
		private String mFacebookLink;
		private String mEmail = "";
		private String mTelefon = "";
		private Boolean mIsTelefon = false;
		private Boolean mIsEmail = false;
		private List<Compatibility.Bitmap> mImages = new List<Compatibility.Bitmap>();
		private List<string> mImgUrls = new List<string>();
		private Compatibility.Bitmap mAnbieterLogo = null;
		
		/// <summary>
		/// The images arrive as one strip aAnzahl tiles wide, followed by the logo. With a width of
		/// 300 and 3 images, the strip must measure 900 by aImgHeight, and tiles are cut at x = 0,
		/// 300 and 600.
		/// </summary>
		public Boolean GetBitmaps(MyWebRequestData lData, int aImgWidth, int aImgHeight, int aAnzahl)
		{
			Compatibility.Bitmap bitmap = null;
			if (!lData.GetBitmap(out bitmap, aImgWidth * aAnzahl, aImgHeight)) {
				return false;
			}
			// A null strip means the server sent size 0 while the expected area was not positive,
			// for example with aAnzahl 0; no tiles are added then.
			if(bitmap != null)
			{			  
			  for(var i = 0; i < aAnzahl; i++)
			  {
			    mImages.Add(Compatibility.Bitmap.CreateBitmap(bitmap, i * aImgWidth, 0, aImgWidth, aImgHeight));
			  }
			}
			// Passing -1 for both dimensions turns off the size checks in GetBitmap. Because
			// (-1)·(-1) is positive, a zero-length logo makes GetBitmap return false.
			if (!lData.GetBitmap(out mAnbieterLogo, -1, -1)) {
				return false;
			}
			return true;
		}

		public void Dispose()
		{
			if (mImages == null) {
				return;
			}
			// Only the bitmaps are disposed; the list keeps its now-disposed entries.
			foreach(Compatibility.Bitmap lImg in mImages) {
				if (lImg != null) {
					lImg.Dispose();
				}
			}
			if (mAnbieterLogo != null) {
				mAnbieterLogo.Dispose();
			}
		}
		
		public Boolean Decode(MyWebRequestData lData, int aImgWidth, int aImgHeight)
		{
			String lString;
			
			// Header bytes: the image count, then the format version; each is in the range 0–255.
			int lNumImages = lData.NextByte();
			int lVersion = lData.NextByte();
			// Versions 0, 1 and 2 share one layout.
			if (lVersion <= 2) {
				if (!lData.GetString(out mText)) {
					return false;
				}
				if (!lData.GetString(out lString)) {
					return false;
				}
				// Only the exact string "J" sets a flag; anything else, including empty, means
				// false.
				mIsTelefon = (lString == "J");
				if (!lData.GetString(out lString)) {
					return false;
				}
				mIsEmail = (lString == "J");
				if (!lData.GetString(out mAnbieterName1)) {
					return false;
				}
				 if (!lData.GetString(out mAnbieterName2)) {
					return false;
				}
 				if (!lData.GetString(out mAnbieterStrasse)) {
					return false;
				}
				 if (!lData.GetString(out lString)) {
					return false;
				}
				// The second street part is appended with a separating space only when it is
				// non-empty.
				if (lString != "") {
					mAnbieterStrasse += " " + lString;
				}
				if (!lData.GetString(out mAnbieterOrt)) {
					return false;
				}
				if (!lData.GetString(out lString)) {
					return false;
				}
				// Unlike the street, the second city part is always appended, so an empty part
				// leaves a trailing space.
				mAnbieterOrt += " " + lString;
				if (!lData.GetString(out mAnbieterBeschreibung)) {
					return false;
				}
				if (!lData.GetString(out mAnbieterOeffnungszeiten)) {
					return false;
				}
				if (!lData.GetString(out mEmail)) {
					return false;
				}
				if (!lData.GetString(out mTelefon)) {
					return false;
				}
				// One URL per image, in the same order as the tiles cut later.
				for(var i = 0; i < lNumImages; i++)
				{
					if(!lData.GetString(out lString))
					{
						return false;
					}
					mImgUrls.Add(lString);
				}
				GetBitmaps(lData, aImgWidth, aImgHeight, lNumImages);
				return true;
			} 
			// Version 3 repeats the earlier layout and then reads the Facebook link and the
			// provider id before the URLs.
			if (lVersion == 3) {
				if (!lData.GetString(out mText)) {
					return false;
				}
				if (!lData.GetString(out lString)) {
					return false;
				}
				mIsTelefon = (lString == "J");
				if (!lData.GetString(out lString)) {
					return false;
				}
				mIsEmail = (lString == "J");
				if (!lData.GetString(out mAnbieterName1)) {
					return false;
				}
				 if (!lData.GetString(out mAnbieterName2)) {
					return false;
				}
 				if (!lData.GetString(out mAnbieterStrasse)) {
					return false;
				}
				 if (!lData.GetString(out lString)) {
					return false;
				}
				if (lString != "") {
					mAnbieterStrasse += " " + lString;
				}
				if (!lData.GetString(out mAnbieterOrt)) {
					return false;
				}
				if (!lData.GetString(out lString)) {
					return false;
				}
				mAnbieterOrt += " " + lString;
				if (!lData.GetString(out mAnbieterBeschreibung)) {
					return false;
				}
				if (!lData.GetString(out mAnbieterOeffnungszeiten)) {
					return false;
				}
				if (!lData.GetString(out mEmail)) {
					return false;
				}
				if (!lData.GetString(out mTelefon)) {
					return false;
				}
				if (!lData.GetString(out mFacebookLink)) {
					return false;
				}
				// Provider id is a 5-byte little-endian integer.
				if (!lData.GetLong(5, out mAnbieterID)) {
					return false;
				}
				for(var i = 0; i < lNumImages; i++)
				{
					if(!lData.GetString(out lString))
					{
						return false;
					}
					mImgUrls.Add(lString);
				}
				GetBitmaps(lData, aImgWidth, aImgHeight, lNumImages);
				return true;
			} 
			// Any other version is logged and rejected after only the two header bytes have been
			// read.
			Compatibility.Log("DATA", string.Format("ungültige Version #{0}", lVersion));
			return false;
		}
		
		public Int64 AnbieterID
		{
			get { return mAnbieterID; }
		}
		
		public String Text
		{
			get { return mText; }
		}
		
		public String AnbieterName1
		{
			get { return mAnbieterName1; }
		}
		
		public String AnbieterName2
		{
			get { return mAnbieterName2; }
		}
		
		public String AnbieterStrasse
		{
			get { return mAnbieterStrasse; }
		}
		
		public String AnbieterOrt
		{
			get { return mAnbieterOrt; }
		}
		
		public String AnbieterOeffnungszeiten
		{
			get { return mAnbieterOeffnungszeiten; }
		}
		
		public String AnbieterBeschreibung
		{
			get { return mAnbieterBeschreibung; }
		}		
		
		public bool IsTelefon
		{
			get { return mIsTelefon; }
		}
		
		public bool IsEmail
		{
			get { return mIsEmail; }
		}
		
		public String Email
		{
			get { return mEmail; }
		}
		
		public String Telefon
		{
			get { return mTelefon; }
		}
		
		/// <summary>
		/// Returns the live list, not a copy; its bitmaps become unusable after Dispose.
		/// </summary>
		public List<Compatibility.Bitmap>Images
		{
			get { return mImages; }
		}
		public List<string>ImgUrls
		{
			get { return mImgUrls; }
		}
		
		public Compatibility.Bitmap AnbieterLogo
		{
			get { return mAnbieterLogo; }
		}
	
		public String FacebookLink
		{
			get { return mFacebookLink; }
		}
	}
}
