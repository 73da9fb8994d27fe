/*
 * Accessory choices for a default view cell, with Off as zero.
 */
namespace _123FormsControls.Views
{
    public enum DefaultViewCellAccessoryOptions
    {
        Off = 0,
        DisclosureIndicator = 1,
        Checkmark = 2,
        Info = 3
    }
}
