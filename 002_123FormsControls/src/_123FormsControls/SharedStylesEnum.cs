/*
 * Enumerates the keys of shared styles. There are 34 values, 0 to 33, each number written out so
 * that it never shifts when a member is added.
 */
namespace _123FormsControls
{
    /// <summary>
    /// Keys for shared styles, numbered from 0, so stored values keep their meaning.
    /// </summary>
    public enum SharedStylesEnum
    {
        IconLabel = 0,
        TitleLabel = 1,
        SubTitleLabel = 2,
        UnitLabel = 3,
        FontLabel = 4,
        IconButton = 5,
        Button = 6,
        TabbedPage = 7,
        ContentPage = 8,
        CardTitle = 9,
        Frame = 10,
        Entry = 11,
        EntryError = 12,
        SettingList = 13,
        SettingListItemView = 14,
        /// <summary>
        /// A key separate from TabbedPage = 7, even though the names overlap.
        /// </summary>
        TabbedPageStyle = 15,
        SharedPage = 16,
        NavigationButtonStyle = 17,
        IconStyle = 18,
        ListItemText = 19,
        ListItemDetailText = 20,
        LabelEntryText = 21,
        ActionStyle = 22,
        /// <summary>
        /// A key separate from Button = 6, and ActionButton = 26 is another separate key.
        /// </summary>
        ButtonStyle = 23,
        CardFrame = 24,
        FrameStandard = 25,
        ActionButton = 26,
        TitleLabelBlack = 27,
        MediumText = 28,
        SmallText = 29,
        NormalLabel = 30,
        SmallLabelGrey = 31,
        TabsWithBackgroundColor = 32,
        /// <summary>
        /// Highest value so far; a new key takes the next number, 34.
        /// </summary>
        MainFrame = 33
    }
}
