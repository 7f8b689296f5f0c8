/*
 * Scrambles request arguments and unscrambles responses with a key derived from a random 4-byte
 * salt. The salt, written as hex and followed by the shared secret, is hashed with MD5 to give 16
 * key bytes. Payload bytes are XOR-ed with the key repeating every 16 bytes. Encoded output is the
 * raw salt followed by the XOR-ed payload, which lets the decoder rebuild the same key.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

namespace garmetec
{
	internal class MyMD5
	{
		private string mSharedSecret = "";
		private RandomNumberGenerator mRnd = RandomNumberGenerator.Create();
		
		public MyMD5(string aSharedSecret)
		{	
			mSharedSecret = aSharedSecret;
		}

		public string StrEncodeHexStr(string aStr)
		{
			return ByteArrayEncodeHexStr(System.Text.Encoding.Default.GetBytes(aStr));
		}

		public string ByteArrayEncodeHexStr(byte[] aSrc)
		{
			return BitConverter.ToString(ByteArrayEncodeByteArray(aSrc)).Replace("-", "");
		}
	
		public byte[] ByteArrayEncodeByteArray(byte[] aSrc)
		{
			byte[] rnd = new byte[4];
			mRnd.GetBytes(rnd);
			
			string secret = BitConverter.ToString(rnd).Replace("-", "") + mSharedSecret;
			byte[] secretbytes = System.Text.Encoding.Default.GetBytes(secret);
			
			var md5 = new MD5CryptoServiceProvider();
			byte [] hash = md5.ComputeHash(secretbytes);
			
			// Output is 4 salt bytes plus the payload; byte i is XOR-ed with hash[i mod 16].
			byte[] result = new byte[(aSrc.Count() + 4)];
			Array.Copy(rnd, result, 4);
			
			for (int i = 0; i < aSrc.Count(); i++) {
				result[i+4] = (byte)(aSrc[i] ^ hash[i & 0x0F]);
			}
			
			return result;
		}
			
		/// <summary>
		/// Works in place from byte 4 on, leaving the salt untouched; the array needs at least 4
		/// bytes.
		/// </summary>
		public void ByteArrayDecodeByteArray(ref byte[] aSrc)
		{
			string  secret = BitConverter.ToString(aSrc, 0, 4).Replace("-", "") + mSharedSecret;
			var md5 = new MD5CryptoServiceProvider();
			byte[] hash = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(secret));

			for (int i = 0; i < aSrc.Count() - 4; i++) {
				aSrc[i+4] = (byte)(aSrc[i+4] ^ hash[i & 0x0F]);
			}
		}
	}
}
