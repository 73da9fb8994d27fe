// Stand-in for Plugin.CurrentActivity 2.x: the activity in front (set by Forms.Init) and the
// application context.
namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        /// <summary>
        /// Read-only here, unlike the plugin, whose Activity also has a public setter.
        /// </summary>
        Android.App.Activity Activity { get; }

        Android.Content.Context AppContext { get; }
    }

    public static class CrossCurrentActivity
    {
        private static readonly CurrentActivity Instance = new CurrentActivity();

        public static ICurrentActivity Current
        {
            get { return Instance; }
        }

        internal static void SetActivity(Android.App.Activity activity)
        {
            Instance.Activity = activity;
        }

        private sealed class CurrentActivity : ICurrentActivity
        {
            public Android.App.Activity Activity { get; set; }

            public Android.Content.Context AppContext
            {
                get { return Android.App.Application.Context; }
            }
        }
    }
}
