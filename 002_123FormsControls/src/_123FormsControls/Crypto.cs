#region

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using _123Helpers;
using Xamarin.Forms;

#endregion

namespace _123FormsControls
{
	/// <summary>
	/// Contains handy functions for doing encryption and decryption of strings using AES and Rijndael encryption.
	/// </summary>
	// ReSharper disable once InconsistentNaming
	public class Crypto
	{
		// ReSharper disable once InconsistentNaming
		// ReSharper disable once UnusedMember.Global
		public const string SharedKey = "SHARED_KEY_PLACEHOLDER";

		/// <summary>
		/// The fixed salt makes the derived key the same for a given secret on every call.
		/// </summary>
		private static byte[] _salt = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

		/// <summary>
		/// Encrypts a string using the supplied key. Encoding is done using RijndaelManaged encoding.
		/// </summary>
		/// <param name="plainText">The text to encrypt.</param>
		/// <param name="sharedSecret">A password used to generate a key for encryption.</param>
		public static string EncryptStringAES(string plainText, string sharedSecret)
		{
			// Empty input is rejected, so empty text cannot be round-tripped.
			if (string.IsNullOrEmpty(plainText))
				throw new ArgumentNullException("plainText");
			if (string.IsNullOrEmpty(sharedSecret))
				throw new ArgumentNullException("sharedSecret");

			string outStr = null;                       // Encrypted string to return
			RijndaelManaged aesAlg = null;              // RijndaelManaged object used to encrypt the data.

			try
			{
				// generate the key from the shared secret and the salt
				var key = new Rfc2898DeriveBytes(sharedSecret, _salt);

				// Create a RijndaelManaged object
				aesAlg = new RijndaelManaged();
				// KeySize is in bits; 256 bits asks for 32 bytes from the derivation.
				aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);

				// Create an encryptor to perform the stream transform.
				ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

				// Create the streams used for encryption.
				using (var msEncrypt = new MemoryStream())
				{
					// prepend the IV
					msEncrypt.Write(BitConverter.GetBytes(aesAlg.IV.Length), 0, sizeof (int));
					// Output layout is a 4-byte IV length, the IV, then ciphertext; ReadByteArray
					// reads the same prefix back.
					msEncrypt.Write(aesAlg.IV, 0, aesAlg.IV.Length);
					// The writers must be disposed before ToArray so the final padded block is
					// flushed into the stream.
					using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (var swEncrypt = new StreamWriter(csEncrypt))
						{
							//Write all data to the stream.
							swEncrypt.Write(plainText);
						}
					}

					// Hex-encoded by Base16Encoder, so the text is twice the byte count.
					outStr = Base16Encoder.Encode(msEncrypt.ToArray());
				}
			}
			finally
			{
				// Clear the RijndaelManaged object.
				if (aesAlg != null)
					aesAlg.Clear();
			}

			// Return the encrypted bytes from the memory stream.
			return outStr;
		}

		/// <summary>
		/// Decrypts a AES encoded string using the supplied key. Decoding is done using RijndaelManaged decoding.
		/// If an exception occurs, a fixed sentinel GUID string is returned as the cleartext.
		/// </summary>
		/// <param name="cipherText">The encoded string we want to decrypt.</param>
		/// <param name="sharedSecret">A password used to generate a key for decryption. </param>
		public static string DecryptStringAES(string cipherText, string sharedSecret)
		{
			// Only the argument checks throw; every later failure becomes the fixed GUID string.
			if (string.IsNullOrEmpty(cipherText))
				throw new ArgumentNullException("cipherText");
			if (string.IsNullOrEmpty(sharedSecret))
				throw new ArgumentNullException("sharedSecret");

			RijndaelManaged aesAlg = null;              // RijndaelManaged object used to decrypt the data.

			var text = "";
			try
			{
				// generate the key from the shared secret and the salt
				var key = new Rfc2898DeriveBytes(sharedSecret, _salt);

				// Create the streams used for decryption.                
				var bytes = Base16Encoder.Decode(cipherText);
				using (var msDecrypt = new MemoryStream(bytes))
				{
					// Create a RijndaelManaged object
					// with the specified key and IV.
					aesAlg = new RijndaelManaged();
					// The key must be derived exactly as in EncryptStringAES or decryption fails.
					aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
					// Get the initialization vector from the encrypted stream
					aesAlg.IV = ReadByteArray(msDecrypt);
					// Create a decrytor to perform the stream transform.
					ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
					using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (var srDecrypt = new StreamReader(csDecrypt))
						{
							// Read the decrypted bytes from the decrypting stream
							// and place them in a string.
							text = srDecrypt.ReadToEnd();
						}
					}
				}
			}
			catch
			{
				// Callers cannot tell this value apart from decrypted text that happens to match
				// it.
				text = Guid.Parse("eeeeeeee-eeee-eeee-eeee-a1100075d844").ToString();
			}
			if (aesAlg != null)
				aesAlg.Clear();

			return text;
		}

		private static byte[] ReadByteArray(Stream s)
		{
			var rawLength = new byte[sizeof (int)];
			if (s.Read(rawLength, 0, rawLength.Length) != rawLength.Length)
			{
				throw new Exception("Stream did not contain properly formatted byte array");
			}

			// The length prefix uses machine byte order, matching BitConverter in EncryptStringAES
			// on the same platform.
			var buffer = new byte[BitConverter.ToInt32(rawLength, 0)];
			if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
			{
				throw new Exception("Did not read byte array properly");
			}

			return buffer;
		}
	}
}
