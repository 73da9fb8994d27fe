/*
 * An entry that accepts signed decimal numbers, set through the inherited NumericType.
 */
using _123Helpers;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    public class DoubleEntry : ExtendedEntry
    {
        public DoubleEntry()
        {
            NumericType = NumericTypeEnum.NumberSignedDecimal;
        }
    }
}
