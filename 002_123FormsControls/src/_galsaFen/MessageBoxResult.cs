/*
 * Button result of a message box, with None as zero when no button applies.
 */
namespace _galsaFen
{
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 3,
        No = 4
    }
}
