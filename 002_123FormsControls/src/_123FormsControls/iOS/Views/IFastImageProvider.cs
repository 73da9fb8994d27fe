/*
 * Contract for a view whose image is set from a URL string.
 */
namespace _123FormsControls.iOS.Views
{
    public interface IFastImageProvider
    {
        void SetImageUrl(string imageUrl);
    }
}
