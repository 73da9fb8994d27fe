/*
 * Platform contract to hide the on-screen keyboard when it is called.
 */
namespace _123FormsControls.Services
{
    public interface IKeyboardService
    {
        void HideKeyboard();
    }
}
