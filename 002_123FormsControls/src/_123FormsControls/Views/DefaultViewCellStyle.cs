/*
 * Style choices for a default view cell, with Title as zero.
 */
namespace _123FormsControls.Views
{
    public enum DefaultViewCellStyle
    {
        Title = 0,
        SubTitle = 1
    }
}
