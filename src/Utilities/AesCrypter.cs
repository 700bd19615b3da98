/*
 * Encrypts strings with AES into Base64 text and decrypts that text back, using a key string and
 * an IV set at construction or later through the properties. Setting Key immediately derives a
 * 32-byte key array through CreateKeyBytes, while KeyIv is stored as given. Encrypt and Decrypt
 * check that both are present, then pass to private helpers that stream the text through a
 * CryptoStream. Decrypt expects Base64 produced by Encrypt with the same key and IV.
 */
namespace Common.Utilities
{
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Runtime.CompilerServices;

public class AesCrypter
	{
		#region Variables
		/// <summary>
		/// Derived from _key on every Key set; it is assigned nowhere else, so it stays in step
		/// only through the property.
		/// </summary>
		private byte[] _keyBytes;
		private byte[] _keyIv;
		private string _key;
		#endregion
		#region Properties
		public byte[] KeyIv
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _keyIv;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_keyIv = value;
			}
		}
		public string Key
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _key;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_key = value;
				// A null key throws here, because CreateKeyBytes reads key.Length.
				_keyBytes = CreateKeyBytes(_key);
			}
		}
		#endregion
		#region Initializer
		/// <summary>
		/// Constructor for AesCrypter class
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AesCrypter(string key, byte[] keyIv)
		{
			// Key goes through its setter, so _keyBytes is built before any Encrypt or Decrypt
			// call.
			Key = key;
			KeyIv = keyIv;
		}
		#endregion

		#region Public functions
		/// <summary>
		/// Encrypt a string message using the initialized key and key initialization vector
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Encrypt(string message)
		{
			if (_keyBytes == null)
			{
				throw new Exception((string)LookupString(438));
			}
			if (_keyIv == null)
			{
				throw new Exception((string)LookupString(488));
			}
			return Convert.ToBase64String(EncryptStringToBytes(message, _keyBytes, _keyIv));
		}

		/// <summary>
		/// Decrypts a encrypted string using initialized key and key initialization vector
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Decrypt(string encryptedString)
		{
			byte[] cipherBytes;
			if (_keyBytes == null)
			{
				throw new Exception((string)LookupString(438));
			}
			if (_keyIv == null)
			{
				throw new Exception((string)LookupString(488));
			}
			// Invalid Base64 throws FormatException here, before any decryption is attempted.
			cipherBytes = Convert.FromBase64String(encryptedString);
			return DecryptStringFromBytes(cipherBytes, _keyBytes, _keyIv);
		}
		#endregion
		#region Private Function
		/// <summary>
		/// Pads or cuts the key to 32 characters and returns the first 32 of its UTF-8 bytes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] CreateKeyBytes(string key)
		{
			// Example: a 10-character key gets the id 542 string appended until it is at least 32
			// characters long, then it is cut to exactly 32.
			while (key.Length < 32)
			{
				key = string.Concat(key, (string)LookupString(542));
			}
			key = key.Substring(0, 32);
			// Non-ASCII characters take more than one UTF-8 byte, so 32 characters can yield more
			// than 32 bytes; Resize trims the array to exactly 32, a 256-bit AES key.
			byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(key);
			Array.Resize(ref keyBytes, 32);
			return keyBytes;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] EncryptStringToBytes(string plainText, byte[] key, byte[] keyIv)
		{
			// Empty plaintext is rejected too, so Encrypt("") throws ArgumentNullException.
			if (plainText == null || plainText.Length <= 0)
			{
				throw new ArgumentNullException((string)LookupString(548));
			}
			if (key == null || key.Length <= 0)
			{
				throw new ArgumentNullException((string)LookupString(570));
			}
			if (keyIv == null || keyIv.Length <= 0)
			{
				throw new ArgumentNullException((string)LookupString(580));
			}
			byte[] encrypted = null;
			using (Aes aes = Aes.Create())
			{
				if (aes != null)
				{
					aes.Key = key;
					aes.IV = keyIv;
					ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
					using (MemoryStream memoryStream = new MemoryStream())
					{
						using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
						{
							// Disposing the writer flushes it and closes the CryptoStream, which
							// writes the final padded block. That is why ToArray is read only
							// after this block; MemoryStream.ToArray still works once the stream
							// is closed.
							using (StreamWriter writer = new StreamWriter(cryptoStream))
							{
								writer.Write(plainText);
							}
							encrypted = memoryStream.ToArray();
						}
					}
				}
			}
			return encrypted;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string DecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] keyIv)
		{
			if (cipherText == null || cipherText.Length <= 0)
			{
				throw new ArgumentNullException((string)LookupString(588));
			}
			if (key == null || key.Length <= 0)
			{
				throw new ArgumentNullException((string)LookupString(570));
			}
			if (keyIv == null || keyIv.Length <= 0)
			{
				throw new ArgumentNullException((string)LookupString(580));
			}
			string text = null;
			using (Aes aes = Aes.Create())
			{
				if (aes != null)
				{
					aes.Key = key;
					aes.IV = keyIv;
					// Key and IV must match those used to encrypt; otherwise ReadToEnd can throw
					// CryptographicException or return garbled text.
					ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
					using (MemoryStream memoryStream = new MemoryStream(cipherText))
					{
						using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
						{
							using (StreamReader reader = new StreamReader(cryptoStream))
							{
								// StreamReader defaults to UTF-8, matching the UTF-8 that
								// StreamWriter wrote by default during encryption.
								text = reader.ReadToEnd();
							}
						}
					}
				}
			}
			return text;
		}
		#endregion
		#region Redirects
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LookupString(int id)
		{
			// Forwards the id unchanged, like Consts.LookupString.
			return ResourceStrings.ResourceStrings.GetString(id);
		}
		#endregion
	}
}
