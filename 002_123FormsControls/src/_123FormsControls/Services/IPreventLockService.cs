/*
 * Platform contract to turn prevention of screen locking on or off.
 */
namespace _123FormsControls.Services
{
    public interface IPreventLockService
    {
        void PreventLock(bool enablePreventLock);
    }
}
