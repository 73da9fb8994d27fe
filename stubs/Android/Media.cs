// Stand-in for Android.Media.MediaPlayer (Mono.Android): playing a sound reports its file on
// Stubs.Phone; events arrive on the main thread. No audio is decoded, so playback completes at
// once.
using System;
using System.IO;
using Stubs;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        private string _source;
        private bool _prepared;
        private bool _released;

        public MediaPlayer()
        {
        }

        public event EventHandler Prepared;

        public event EventHandler Completion;

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            if (_released)
            {
                throw new Java.Lang.IllegalStateException("MediaPlayer released");
            }
            // Offset and length are ignored and only the file's path is kept, whereas Android
            // plays just that range of the file.
            _source = fd.Path;
        }

        public void Prepare()
        {
            if (_source == null || _released)
            {
                throw new Java.Lang.IllegalStateException("MediaPlayer has no data source");
            }
            _prepared = true;
            MainLooper.Post(() => Prepared?.Invoke(this, EventArgs.Empty));
        }

        public void Start()
        {
            if (!_prepared || _released)
            {
                throw new Java.Lang.IllegalStateException("MediaPlayer not prepared");
            }
            Phone.PlaySound(Path.GetFileName(_source));
            MainLooper.Post(() => Completion?.Invoke(this, EventArgs.Empty));
        }

        public void Release()
        {
            _released = true;
        }
    }
}
