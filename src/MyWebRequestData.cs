/*
 * Cursor over one binary server response. The constructor copies the stream and places the cursor
 * at 4, after the salt. Decode unscrambles the bytes and checks that the 2-byte length header at
 * offsets 4–5 matches the remaining size. The readers advance the cursor as they go: little-endian
 * integers of a given width, strings as a 2-byte length plus UTF-8, and bitmaps as a 3-byte size
 * plus the encoded image. Callers set Index to 6 after Decode to reach the payload.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;

namespace garmetec
{
	public class MyWebRequestData
	{
		private const String TAG = "WebRequestData";
		private byte[] mData;
		private int mIdx;
		private int mCount;
		private string mMyName;
		
		public MyWebRequestData(MemoryStream aStream, string aName)
		{
			mMyName = aName;
			mData = aStream.ToArray();
			mCount = mData.Count();
			mIdx = 4;
		}
		
		/// <summary>
		/// Little-endian: bytes 0x34 0x12 read with aLen 2 give 0x1234 = 4660. On a short buffer
		/// the cursor does not move.
		/// </summary>
		public Boolean GetLong(int aLen, out Int64 aResult)
		{
			if (mCount < mIdx + aLen) {
				Compatibility.Log(TAG, string.Format("{2}: unexpected EOF reading {0} bytes bei Index {1}", aLen, mIdx, mMyName));
				aResult = 0;
				return false;
			}
			aResult = mData[mIdx + aLen - 1];
			for (int i = aLen - 2; i >= 0; i--) {
				aResult = aResult * 256 + mData[mIdx + i];
			}
			mIdx += aLen;
			return true;
		}
		
		public Boolean GetString(out string aResult)
		{
			aResult = "";
			Int64 lLength;
			if (!GetLong(2, out lLength)) {
				return false;
			}
			// The declared length is checked against the bytes left before anything is decoded.
			if (mCount < mIdx + lLength) {
				Compatibility.Log(TAG, string.Format("{2}: unexpected EOF reading {0} bytes bei Index {1}", lLength, mIdx, mMyName));
				return false;
			}
			UTF8Encoding encoding = new UTF8Encoding();
	
			aResult = encoding.GetString(mData, mIdx, (int)lLength);
			mIdx += (int)lLength;
			return true;
		}
		
		public Boolean GetDateTime(out DateTime aResult)
		{
			Int64 lLength;
			String result = "";
			aResult = DateTime.MinValue;
			if (!GetLong(2, out lLength)) {
				return false;
			}
			if (mCount < mIdx + lLength) {
				Compatibility.Log(TAG, string.Format("{2}: unexpected EOF reading {0} bytes bei Index {1}", lLength, mIdx, mMyName));
				return false;
			}
			UTF8Encoding encoding = new UTF8Encoding();
			result = encoding.GetString(mData, mIdx, (int)lLength);
			mIdx += (int)lLength;
			// An unparseable date is logged, yet the method still returns true with
			// DateTime.MinValue and the cursor past the string.
			try {
				aResult = Convert.ToDateTime(result);
			} catch {
				Compatibility.Log(TAG, string.Format("Not able to convert {0} to datetime", result));
			}
			return true;
		}
		
		public Boolean Decode()
		{
			// At least 7 bytes are needed: 4 salt, 2 length, and 1 payload byte.
			if (mCount < 7) {
				Compatibility.Log(TAG, string.Format("{1}: nur {0} bytes", mCount, mMyName));
				return false;
			}
			MyMD5 md = new MyMD5("SHARED_SECRET_PLACEHOLDER");
			md.ByteArrayDecodeByteArray(ref mData);
			// The header counts every byte after the salt, itself included, so a 100-byte response
			// must declare 96.
			int lLen = mData[4] + mData[5] * 256;
			if (lLen != mCount - 4) {
				Compatibility.Log(TAG, string.Format("{2}: Falsche Größe (geladen =  {0}, header = {1} )", (mCount - 4), lLen, mMyName));
				return false;
			}
			Compatibility.Log("DECODED", mMyName);
			return true;
		}
		
		public bool GetBitmap(out Compatibility.Bitmap aBitmap, int aImgWidth, int aImgHeight)
		{
			Int64 imgSize;

			aBitmap = null;
			if (mCount - mIdx < 3) {
				Compatibility.Log(TAG, string.Format("{1}: {0} bytes, aber imagesize fehlt", mCount, mMyName));
				return false;
			}
			if (!GetLong(3, out imgSize)) {
				return false;
			}
			// Size 0 means no image was sent, which is accepted only when the expected area is not
			// positive.
			if (imgSize == 0) {
				if ((aImgWidth * aImgHeight) > 0) {
					Compatibility.Log(TAG, "Es fehlen alle  Bilder ");
					return false;
				}
				return true;
			}
			try {
				aBitmap = new Compatibility.Bitmap(mData, mIdx, (int)imgSize);
			} catch (Exception e) {
				Compatibility.Log(TAG, string.Format("{4}: Error decoding image: {0} Size={1} bei {3}/{2}",
				                                     e.Message, imgSize, mData.Count(), mIdx, mMyName));
				return false;
			}
			// The cursor moves past the image before the size checks, so a mismatch still leaves
			// it after the image bytes.
			mIdx += (int)imgSize;
			if (aBitmap == null) {
				Compatibility.Log(TAG, string.Format("{0}: Error decoding image...", mMyName));
				return false;
			}
			// A non-positive expected width or height turns that check off.
			if (aBitmap.Width != aImgWidth && aImgWidth > 0) {
				Compatibility.Log(TAG, string.Format("{2}: Error in ImageWidth ({0} expected but {1} found)", aImgWidth, aBitmap.Width, mMyName));
				return false;
			}
			if (aBitmap.Height != aImgHeight && aImgHeight > 0) {
				Compatibility.Log(TAG, string.Format("{2}: Error in ImageHeight ({0} expected but {1} found)", aImgHeight, aBitmap.Height, mMyName));
				return false;
			}
			return true;
		}

		/// <summary>
		/// No bounds check is made here, unlike the other readers.
		/// </summary>
		public byte NextByte()
		{
			return mData[mIdx++];
		}
		
		public int Count
		{
			get { return mCount; }
		}
		
		public int Index
		{
			get { return mIdx; }
			set { mIdx = value; }
		}
	}
}
