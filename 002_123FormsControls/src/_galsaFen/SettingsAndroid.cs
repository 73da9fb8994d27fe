/*
 * Implements the settings handler on Android with SharedPreferences. Strings go through Crypto's
 * AES helpers. The password helpers are built on those string methods with fixed keys, so only one
 * user name and password pair is held at a time.
 */
using _123FormsControls;
using Android.Content;
using _123Helpers;
using Xamarin.Forms;

namespace _galsaFen
{
	/// <summary>
	/// Strings are encrypted and kept in the default shared preferences. Booleans use the private
	/// file named by the scope.
	/// </summary>
	public class SettingsAndroid : ISettingsHandler
	{
		private string mScope;
		private Context mContext = null;

		public SettingsAndroid(Context pContext)
		{
			// Init runs before the context is stored. It only sets the scope name, fixed here,
			// that the boolean methods use.
			Init("PlantScout");
			mContext = pContext;
		}

		private ISharedPreferences Prefs
		{
			get { return this.mContext.GetSharedPreferences(mScope, FileCreationMode.Private); }
		}

		private ISharedPreferencesEditor Editor
		{
			get { return this.Prefs.Edit(); }
		}

		public void Init(string pSettingsScope)
		{
			this.mScope = pSettingsScope;
		}

		public string GetString(string pKey)
		{
            var preferences = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(mContext);
            // A missing key and an empty stored value both read back as empty, and neither is
            // passed to decryption.
            string item = preferences.GetString(pKey, string.Empty);

            if (string.IsNullOrEmpty(item))
                return string.Empty;

            return Crypto.DecryptStringAES(item, "YOUR_ENCRYPTION_KEY");
		}

		public void SetString(string pKey, string pValue)
		{
            // Null or empty values skip encryption and are stored as they are; GetString then
            // returns them as empty.
            if (!string.IsNullOrEmpty(pValue))
                pValue = Crypto.EncryptStringAES(pValue, "YOUR_ENCRYPTION_KEY");

            var editor = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(mContext).Edit();
            editor.PutString(pKey, pValue);
            // Commit writes synchronously and returns only once the write has finished.
            editor.Commit();
		}

		public bool GetBool(string pKey, bool defaultValue)
		{
            return mContext.GetSharedPreferences(mScope, FileCreationMode.Private).GetBoolean(pKey, defaultValue);
        }

		public void SetBool(string pKey, bool pValue)
		{
            var editor = mContext.GetSharedPreferences(mScope, FileCreationMode.Private).Edit();
            editor.PutBoolean(pKey, pValue);
            editor.Commit();
		}

		public bool SavePassword(string pUserName, string pPassword)
		{
            // The user name is stored under "UserEmail" and the password under "Password", each
            // encrypted by SetString. A second call overwrites the first pair.
            SetString("UserEmail", pUserName);
            SetString("Password", pPassword);
            return true;
		}

		public string GetPassword(string pUserName)
		{
			// Returns the one stored password, whatever user name is passed in.
			return GetString("Password");
		}

		public bool DeletePassword(string pUserName)
		{
            var editor = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(mContext).Edit();
            // Only the password entry is removed; the "UserEmail" entry stays.
            editor.Remove("Password");
            editor.Commit();

            return true;
		}
	}
}
