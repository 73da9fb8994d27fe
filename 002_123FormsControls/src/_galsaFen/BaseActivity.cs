using System;
using Android.App;
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace _galsaFen
{
    /// <summary>
    /// The app's Forms activity. The result of an activity it started reaches ActivityResult.
    /// </summary>
    public class BaseActivity : FormsAppCompatActivity
    {
        public event Action<int, Result, Intent> ActivityResult;

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            ActivityResult?.Invoke(requestCode, resultCode, data);
        }
    }
}
