/*
 * Text keys for single message box buttons, with Ok as zero.
 */
namespace _galsaFen
{
    public enum MessageBoxButtonText
    {
        Ok = 0,
        Cancel = 1,
        Yes = 2,
        No = 3
    }
}
