/*
 * Keeps a map from device serial number to PIN. The map is loaded once from an AES-encrypted file
 * in the documents folder, and the whole file is rewritten after each add or update. The
 * Authorizations property parses the decrypted text, stored as "serial-pin;" entries, and caches
 * the result in a static field that every query and write goes through.
 * AddOrUpdateAuthorizedDevice changes the cached map first; SaveAuthorizations then serializes the
 * whole map and passes it to SaveData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using _123Helpers;

namespace _123FormsControls
{
	public static class AuthorizedDevices
	{
		private static readonly SystemLog _log = new SystemLog(typeof(AuthorizedDevices));

		private const string FileName = "authorizeddevices.bin";
		private static Dictionary <string, string> _authorizedDevices;

		public static bool HasAuthorizedDevices
		{
			get { return Authorizations.Count > 0; }
		}
		public static bool IsDeviceShallowAuthorized(string serialNumber)
		{
			return Authorizations.ContainsKey(serialNumber);
		}
		public static bool IsDeviceAuthorized(string serialNumber, string pin)
		{
			var authorizations = Authorizations;
			// Requires both a known serial and an exact, case-sensitive PIN match.
			return authorizations.ContainsKey(serialNumber) && authorizations[serialNumber] == pin;
		}
		public static bool AddOrUpdateAuthorizedDevice(string serialNumber, string pin)
		{
			if (!Authorizations.ContainsKey(serialNumber))
			{
				Authorizations.Add(serialNumber, pin);
			}
			else
			{
				Authorizations[serialNumber] = pin;
			}

			// A false result means the file was not written, but the in-memory map already holds
			// the new PIN.
			return SaveAuthorizations();
		}
		private static bool SaveAuthorizations()
		{
			StringBuilder sb = new StringBuilder();
			foreach(var pair in Authorizations)
			{
				// A serial "A1" with PIN "42" becomes "A1-42;".
				sb.Append(pair.Key + "-" + pair.Value + ";");
			}

			return SaveData(sb.ToString());
		}

		private static Dictionary<string, string> Authorizations
		{
			get
			{
				if (_authorizedDevices != null)
				{
					return _authorizedDevices;
				}

				var data = GetData();

				// The cache is assigned before parsing, so a missing or empty file still yields a
				// cached empty map and the file is not read again.
				_authorizedDevices = new Dictionary<string, string>();
				if (String.IsNullOrEmpty(data))
				{
					return _authorizedDevices;
				}
				var pairs = data.Split(new char[] { ';' });
				foreach (var item in pairs)
				{
					if (!String.IsNullOrEmpty(item))
					{
						var pair = item.Split(new char[] { '-' });
						// Entries that do not split into exactly two parts are skipped; when
						// decryption fails, Crypto returns its fixed GUID text, which splits into
						// five parts and adds nothing.
						if (pair.Length == 2)
						{
							if (!_authorizedDevices.ContainsKey(pair[0]))
							{
								_authorizedDevices.Add(pair[0], pair[1]);
							}
							else
							{
								// For a serial that appears more than once, the last entry wins.
								_authorizedDevices[pair[0]] = pair[1];
							}
						}
					}
				}
				return _authorizedDevices;
			}
		}
		private static string GetData()
		{
			// Check if file exists
			var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), FileName);
			if (!File.Exists(filePath))
			{
				return string.Empty;
			}

			return Crypto.DecryptStringAES(File.ReadAllText(filePath), "SHARED_KEY_PLACEHOLDER");
		}
		private static bool SaveData(string data)
		{
			try
			{
				string encoded = Crypto.EncryptStringAES(data, "SHARED_KEY_PLACEHOLDER");
				string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), FileName);
				if (File.Exists(filePath))
				{
					// The old file is deleted before the full map is written fresh.
					File.Delete(filePath);
				}
				File.WriteAllText(filePath, encoded);
				return true;
			}
			catch (Exception ex)
			{
				_log.Error("SaveData error: " + ex);
				return false;
			}
		}
	}
}
