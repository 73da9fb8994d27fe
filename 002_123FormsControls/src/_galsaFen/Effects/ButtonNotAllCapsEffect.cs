/*
 * Android effect, registered as "ButtonNotAllCapsEffect", that turns off the native button's
 * automatic upper-casing so the label keeps the letter case of its text.
 */
using System;

using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using Android.Graphics;
using _galsaFen.Effects;
using Xamarin.Forms.Internals;
using _123Helpers;

[assembly: ExportEffect(typeof(_galsaFen.Effects.ButtonNotAllCapsEffect), "ButtonNotAllCapsEffect")]

namespace _galsaFen.Effects
{
    public class ButtonNotAllCapsEffect : PlatformEffect
    {

		private SystemLog _log = new SystemLog(typeof(ButtonNotAllCapsEffect));

        protected override void OnAttached()
        {
            try
            {
                var control = Control as Android.Widget.Button;
                // If Control is not an Android button, the cast yields null. The resulting
                // exception is caught and logged, and the element is left unchanged.
                control.SetAllCaps(false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Cannot set property on attached control. Error: {0}", ex.Message);
            }
        }

        protected override void OnDetached()
        {
        }

        protected override void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);
        }
    }
}
