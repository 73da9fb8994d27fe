namespace _123FormsControls
{
    /// <summary>
    /// Keys for shared styles, numbered 0 to 13, so stored values keep their meaning.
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
        SettingList = 13
    }
}
