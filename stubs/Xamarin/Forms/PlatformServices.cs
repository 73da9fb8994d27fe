// Stand-in for the Forms Android platform's services (Xamarin.Forms.Platform.Android.dll): what
// Forms asks of the phone (main thread, timers, the animation ticker, named font sizes, the
// system text styles, hashes, the app's storage under Stubs.Phone.DataFolder, opening a URI, the
// screen: 1080 x 1920 pixels at density 3, turned to landscape 1920 x 1080).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Stubs;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal static class PhoneScreen
    {
        internal static int WidthPixels => Phone.Landscape ? 1920 : 1080;
        internal static int HeightPixels => Phone.Landscape ? 1080 : 1920;
        internal const double Density = 3;
    }

    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired
        {
            get { return !MainLooper.IsMainThread; }
        }

        /// <summary>
        /// RequestedTheme is always Light in this stub, whereas Xamarin.Forms on Android reports
        /// Dark or Light from the night-mode bits of the current configuration.
        /// </summary>
        public OSAppTheme RequestedTheme
        {
            get { return OSAppTheme.Light; }
        }

        public string RuntimePlatform
        {
            get { return Device.Android; }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            MainLooper.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new LooperTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        // Android's text sizes in scaled pixels.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 18;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                default:
                    return typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            // A failed status code throws here through EnsureSuccessStatusCode, whereas
            // Xamarin.Forms on Android logs a warning and returns null for such a response.
            HttpResponseMessage response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new AppStorage(Phone.DataFolder);
        }

        // Hands the address to whichever app views it.
        public void OpenUriAction(Uri uri)
        {
            var intent = new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, new global::Android.Net.Uri(uri.ToString(), null));
            global::Android.App.Application.Context.StartActivity(intent);
        }

        // The callback runs on the main thread each interval until it returns false.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Phone.After(interval, () =>
            {
                if (callback())
                {
                    StartTimer(interval, callback);
                }
            });
        }

        // Android apps do not quit themselves.
        public void QuitApplication()
        {
            Trace.WriteLine("W/Forms: Platform doesn't implement QuitApp");
        }

        // Nothing is drawn, so a view's size comes from its requests or, for text, from its length
        // and font size.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as InputView)?.Text;
            double fontSize = (view as Label)?.FontSize ?? (view as Button)?.FontSize ?? 14;
            double width = view.WidthRequest >= 0 ? view.WidthRequest : (text ?? string.Empty).Length * fontSize * 0.55;
            double height = view.HeightRequest >= 0 ? view.HeightRequest : text != null ? fontSize * 1.4 : 0;
            var size = new Size(Math.Min(width, widthConstraint), Math.Min(height, heightConstraint));
            return new SizeRequest(size, size);
        }

        // Frames for Forms animations, about 60 a second, on the main thread.
        private sealed class LooperTicker : Ticker
        {
            private readonly Timer _timer;
            private int _pending;

            internal LooperTicker()
            {
                _timer = new Timer(_ =>
                {
                    if (Interlocked.Exchange(ref _pending, 1) == 0)
                    {
                        MainLooper.Post(() =>
                        {
                            _pending = 0;
                            SendSignals();
                        });
                    }
                });
            }

            protected override void EnableTimer()
            {
                _timer.Change(16, 16);
            }

            protected override void DisableTimer()
            {
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        // The app's own storage: paths relative to its data folder.
        private sealed class AppStorage : IIsolatedStorageFile
        {
            private readonly string _root;

            internal AppStorage(string root)
            {
                _root = root;
            }

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path)
            {
                return Task.FromResult(Directory.Exists(Full(path)));
            }

            public Task<bool> GetFileExistsAsync(string path)
            {
                return Task.FromResult(File.Exists(Full(path)));
            }

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
            {
                return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
            {
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }

            private string Full(string path)
            {
                return Path.Combine(_root, path);
            }
        }
    }

    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        internal AndroidDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize
        {
            get { return new Size(PhoneScreen.WidthPixels, PhoneScreen.HeightPixels); }
        }

        public override Size ScaledScreenSize
        {
            get { return new Size(PhoneScreen.WidthPixels / PhoneScreen.Density, PhoneScreen.HeightPixels / PhoneScreen.Density); }
        }

        public override double ScalingFactor
        {
            get { return PhoneScreen.Density; }
        }
    }

    // The system text styles (Device.Styles) in Android's sizes.
    internal sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // Each style carries only a fixed font size here, whereas Xamarin.Forms on Android
            // builds these styles from the theme's text appearance attributes, which also give the
            // text colour.
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(22);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(18);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(14);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(12);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(18);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
            return resources;
        }

        private static Style LabelStyle(double fontSize)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
            return style;
        }
    }
}
