// Stand-in for Android.Preferences.PreferenceManager (Mono.Android): the app's default preferences
// file, named PACKAGE_preferences as on Android.
namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context)
        {
            return context.GetSharedPreferences(context.PackageName + "_preferences", Android.Content.FileCreationMode.Private);
        }
    }
}
