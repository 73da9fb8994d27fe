// Stand-in for Android's own resource ids (Android.Resource, Mono.Android) and for
// Android.Runtime.ResourceIdManager, which on a phone fixes library resource ids up to the app's;
// here the generated ids are used as they are, so there is nothing to update.
namespace Android
{
    public sealed class Resource
    {
        private Resource()
        {
        }

        public sealed class Id
        {
            // The content view of every activity's window.
            public const int Content = 16908290;

            private Id()
            {
            }
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
