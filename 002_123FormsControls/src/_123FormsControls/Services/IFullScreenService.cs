/*
 * Platform contract to hide or show system navigation, chosen by a flag.
 */
namespace _123FormsControls.Services
{
    public interface IFullScreenService
    {
        void HideNavigation(bool hide);
    }
}
