/*
 * Plays an asset bundled with the app. Each call creates a new Android MediaPlayer, which starts
 * once it is prepared and releases itself when playback completes.
 */
using Android.App;
using Android.Media;
using _123FormsControls.Services;


[assembly: Xamarin.Forms.Dependency(typeof(_galsaFen.AudioService))]

namespace _galsaFen
{
    public class AudioService : IAudioService
    {
        public AudioService()
        {
        }

        public void PlayAudioFile(string fileName)
        {
			MediaPlayer player = new MediaPlayer();
            // OpenFd returns the asset's descriptor together with its offset and length, so the
            // player reads only that slice of the package.
            var fd = Application.Context.Assets.OpenFd(fileName);
           
            // The Prepared handler is attached before the synchronous Prepare call, so it is in
            // place when Prepare raises the event.
            player.Prepared += (s, e) => {
                player.Start();
            };
            player.Completion += (s, e) => {
                player.Release();
            };

            player.SetDataSource(fd.FileDescriptor, fd.StartOffset, fd.Length);
            player.Prepare();
        }
    }
}
