// Stand-in for FFImageLoading (Forms, Svg.Forms, Helpers, Work): CachedImage and SvgCachedImage are
// Forms images with the loading options the app sets (kept as bindable properties; no caching or
// fading happens), and the logger interface the app implements.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        internal static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        internal static readonly BindableProperty FadeAnimationEnabledProperty =
            BindableProperty.Create(nameof(FadeAnimationEnabled), typeof(bool?), typeof(CachedImage), null);

        public CachedImage()
        {
        }

        public bool DownsampleToViewSize
        {
            get { return (bool)GetValue(DownsampleToViewSizeProperty); }
            set { SetValue(DownsampleToViewSizeProperty, value); }
        }

        public bool? FadeAnimationEnabled
        {
            get { return (bool?)GetValue(FadeAnimationEnabledProperty); }
            set { SetValue(FadeAnimationEnabledProperty, value); }
        }
    }
}

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
        internal static readonly BindableProperty ReplaceStringMapProperty =
            BindableProperty.Create(nameof(ReplaceStringMap), typeof(Dictionary<string, string>), typeof(SvgCachedImage), null);

        public SvgCachedImage()
        {
        }

        // Text replaced in the SVG before it is drawn.
        public Dictionary<string, string> ReplaceStringMap
        {
            get { return (Dictionary<string, string>)GetValue(ReplaceStringMapProperty); }
            set { SetValue(ReplaceStringMapProperty, value); }
        }
    }
}

namespace FFImageLoading.Helpers
{
    public interface IMiniLogger
    {
        void Debug(string message);

        void Error(string errorMessage);

        void Error(string errorMessage, Exception ex);
    }
}

namespace FFImageLoading.Work
{
    // Imported by the app for its namespace only.
    internal static class NamespaceAnchor
    {
    }
}
