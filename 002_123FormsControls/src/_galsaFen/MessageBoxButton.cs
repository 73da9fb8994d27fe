/*
 * Button sets a message box can show, from OK alone up to Yes, No and Cancel.
 */
namespace _galsaFen
{
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNo = 2,
        YesNoCancel = 3
    }
}
