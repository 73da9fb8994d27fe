/*
 * Numeric input kinds; the Android ExtendedEntry renderer acts only on the two signed ones.
 */
namespace _123FormsControls.Views
{
    public enum NumericTypeEnum
    {
        Unknown = 0,
        Number = 1,
        NumberSigned = 2,
        NumberSignedDecimal = 3,
        IntDecimal = 4,
        Float1 = 5
    }
}
