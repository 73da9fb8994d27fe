/*
 * Visibility states an element can be set to, with Default as zero.
 */
namespace _123FormsControls
{
    public enum ElementVisibility
    {
        Default = 0,
        Visible = 1,
        Hidden = 2,
        None = 3,
        Collapsed = 4
    }
}
