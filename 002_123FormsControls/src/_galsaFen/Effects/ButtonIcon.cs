/*
 * Android effect, registered as "ButtonIcon" under the "torvolio" resolution group, that gives the
 * native button the typeface named by its Forms FontFamily. Typefaces are loaded from the app's
 * assets and cached in a static dictionary keyed by font name. Every button using the same name
 * shares one Typeface object, and each name is looked up only once per process.
 */
using System;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using Android.Graphics;
using System.Collections.Generic;
using _123Helpers;
using Android.Text;
using Android.Content.Res;

[assembly: ResolutionGroupName("torvolio")]
[assembly: ExportEffect(typeof(_galsaFen.Effects.ButtonIcon), "ButtonIcon")]

namespace _galsaFen.Effects
{
    public class ButtonIcon : PlatformEffect
    {
		SystemLog _log = new SystemLog(typeof(ButtonIcon));

        protected override void OnAttached()
        {
            try
            {
                // Both casts use as. If the effect is attached to something that is not a button,
                // the null reference throws inside the try and is only logged to the console.
                var label = Element as Xamarin.Forms.Button;
                var control = Control as Android.Widget.Button;

                // An empty or unset FontFamily leaves the native default typeface in place.
                if (!string.IsNullOrEmpty(label.FontFamily))
                {
                    control.Typeface = TrySetFont(label.FontFamily);
                }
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

        /// <summary>
        /// Static, so it is shared by every ButtonIcon instance. It is keyed by the exact
        /// FontFamily string, so "a.ttf" and "fonts/a.ttf" become separate entries.
        /// </summary>
        static Dictionary<string, Typeface> _typeFaces = new Dictionary<string, Typeface>();

        /// <summary>
        /// Tries the name as an asset path, then in the assets' "fonts" folder, then
        /// Typeface.Default. Failures are cached as Default, so a missing "Icons.ttf" is never
        /// retried.
        /// </summary>
        Typeface TrySetFont(string fontName)
        {
            if (_typeFaces.ContainsKey(fontName))
            {
                return _typeFaces[fontName];
            }
            else
            {

                Typeface typeFace = null;
                try
                {
                    typeFace = Typeface.CreateFromAsset(Forms.Context.Assets, fontName);
                }
                catch (Exception)
                {
                    try
                    {
                        typeFace = Typeface.CreateFromAsset(Forms.Context.Assets, "fonts/" + fontName);
                    }
                    catch (Exception)
                    {
                        typeFace = Typeface.Default;
                    }
                }
                finally
                {
                    // By this point typeFace has been set on every path, so the first outcome for
                    // a name, whether a loaded font or the fallback, is the one stored.
                    if (typeFace != null)
                    {
                            _typeFaces.Add(fontName, typeFace);
                    }
                }

                return typeFace;
            }
        }
    }
}
