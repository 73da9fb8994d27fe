/*
 * Platform contract for playing an audio file named by fileName.
 */
namespace _123FormsControls.Services
{
    public interface IAudioService
    {
        void PlayAudioFile(string fileName);
    }
}
