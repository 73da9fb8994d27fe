/*
 * An enum option cell for RotationPreferenceEnum, with its options built from the given
 * translation function.
 */
using System;
using _123Helpers;

namespace _123FormsControls.Views
{
    public class RotationPreferenceViewCell : EnumListOptionViewCell<RotationPreferenceEnum>
    {
        public RotationPreferenceViewCell(Func<RotationPreferenceEnum, string> translateOption)
            : base(translateOption)
        {
        }
    }
}
