namespace _123Helpers
{
	/// <summary>
	/// Key-value store of the app's settings on the platform.
	/// </summary>
	public interface ISettingsHandler
	{
		string GetString(string key);

		void SetString(string key, string value);

		bool GetBool(string key, bool defaultValue);

		void SetBool(string key, bool value);
	}
}
