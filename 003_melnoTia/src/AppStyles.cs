/*
 * Builds the app's dark theme at startup. Init first writes colours into SharedStyles and into the
 * curve colour properties, then creates keyed Style objects from those colours and the device
 * idiom, and returns them in a new ResourceDictionary. Each Setter stores a copy of the Color
 * struct when it is created, so the colours must be assigned before the styles are built, and
 * changing SharedStyles afterwards does not alter styles already returned. App-specific styles are
 * keyed through the private AddStyle by StylesEnum names, and the rest through
 * SharedStyles.AddStyle. GetStyle reads from Application.Current.Resources, so it only finds a
 * style once the returned styles are reachable there.
 */
using _123FormsControls;
using _123FormsControls.Views;
using Xamarin.Forms;

namespace _melnoTia
{
  public static class AppStyles
  {
    /// <summary>
    /// Assigned only inside Init, so these keep their default value until Init has run.
    /// </summary>
    public static Color DashboardPageBackgroundColor { get; private set; }
    public static Color CurveAxisColor { get; private set; }
    public static Color CurveLineColor { get; private set; }
    public static Color CurveBackgroundColor { get; private set; }
    public static Color CurveMajorGridColor { get; private set; }
    public static Color CurveMinorGridColor { get; private set; }

    private static ResourceDictionary _resources;

    /// <summary>
    /// Each call builds a fresh dictionary, so repeated calls never collide on keys, but every call
    /// overwrites the static shared colours again.
    /// </summary>
    public static ResourceDictionary Init()
    {
      // Changes some general defaults
      SharedStyles.ToolbarColor = Color.FromRgb(33, 33, 33);
      SharedStyles.ToolbarTextColor = Color.White;
      SharedStyles.PageBackgroundColor = Color.FromRgb(48, 48, 48);
      DashboardPageBackgroundColor = Color.Black;
      SharedStyles.FrameColor = Color.FromRgb(66, 66, 66);
      SharedStyles.FrameBorderColor = Color.FromRgb(55, 55, 55);
      SharedStyles.ToastBackgroundColor = Color.FromRgb(78, 78, 78);

      SharedStyles.TextColor = Color.FromRgb(230, 230, 230);
      // Derived from TextColor, so it has to follow the line above: MultiplyAlpha(0.5) on the
      // opaque (230, 230, 230) grey gives the same grey at half opacity.
      SharedStyles.DisabledTextColor = SharedStyles.TextColor.MultiplyAlpha(0.5);
      SharedStyles.PlaceHolderColor = SharedStyles.TextColor.MultiplyAlpha(0.5);

      SharedStyles.IconColor = Color.FromRgb(180, 180, 180);
      SharedStyles.DisabledIconColor = Color.FromRgb(210, 210, 210);

      SharedStyles.AccentColor = Color.FromRgb(214, 73, 23);
      // The opaque text grey times 0.3 gives a separator at 30% opacity.
      SharedStyles.SeparatorColor = SharedStyles.TextColor.MultiplyAlpha(0.3);

      CurveAxisColor = SharedStyles.TextColor;
      CurveLineColor = Color.Red;
      CurveBackgroundColor = Color.Transparent;
      CurveMajorGridColor = SharedStyles.TextColor;
      // The integer overload reads all four values on a 0 to 255 scale, so an alpha of 200 is
      // about 78% opacity.
      CurveMinorGridColor = Color.FromRgba(200, 200, 200, 200);

      // Phones get 2 and every other idiom gets 5; the value is reused below as frame padding and
      // as list and title margins so these line up.
      var listMargin = Device.Idiom == TargetIdiom.Phone ? 2 : 5;

      var frameStyle = new Style(typeof(Frame));
      frameStyle.Setters.Add(new Setter
      {
        Property = Frame.HasShadowProperty,
        Value = true
      });
      frameStyle.Setters.Add(new Setter
      {
        Property = Frame.BorderColorProperty,
        Value = SharedStyles.FrameBorderColor
      });
      // The conditional mixes a double and a Thickness, and C# converts the 5.0 to a uniform
      // Thickness: on phones 5 on every side, elsewhere 25 left and right and 10 top and bottom.
      frameStyle.Setters.Add(new Setter
      {
        Property = Frame.MarginProperty,
        Value = Device.Idiom == TargetIdiom.Phone ? 5.0 : new Thickness(25, 10)
      });
      frameStyle.Setters.Add(new Setter
      {
        Property = Frame.PaddingProperty,
        Value = listMargin
      });
      frameStyle.Setters.Add(new Setter
      {
        Property = Frame.BackgroundColorProperty,
        Value = SharedStyles.FrameColor
      });

      var tabbedPageStyle = new Style(typeof(TabbedPage));
      tabbedPageStyle.Setters.Add(new Setter
      {
        Property = TabbedPage.BarTextColorProperty,
        Value = SharedStyles.AccentColor
      });
      tabbedPageStyle.Setters.Add(new Setter
      {
        Property = TabbedPage.BarBackgroundColorProperty,
        Value = SharedStyles.ToolbarColor
      });

      var pageStyle = new Style(typeof(ContentPage));
      pageStyle.Setters.Add(new Setter
      {
        Property = VisualElement.BackgroundColorProperty,
        Value = SharedStyles.PageBackgroundColor
      });
      pageStyle.Setters.Add(new Setter
      {
        Property = NavigationPage.BackButtonTitleProperty,
        Value = ""
      });

      var dashboardPageStyle = new Style(typeof(ContentPage));
      dashboardPageStyle.Setters.Add(new Setter
      {
        Property = VisualElement.BackgroundColorProperty,
        Value = DashboardPageBackgroundColor
      });

      // BasedOn keeps the device caption style, and the setters below override its alignment,
      // margin, colour, weight and size.
      var textLabelStyle = new Style(typeof(Label)) { BasedOn = Device.Styles.CaptionStyle };
      textLabelStyle.Setters.Add(new Setter
      {
        Property = Label.HorizontalTextAlignmentProperty,
        Value = TextAlignment.Start
      });
      textLabelStyle.Setters.Add(new Setter
      {
        Property = Label.MarginProperty,
        Value = listMargin
      });
      textLabelStyle.Setters.Add(new Setter
      {
        Property = Label.TextColorProperty,
        Value = SharedStyles.AccentColor
      });
      textLabelStyle.Setters.Add(new Setter
      {
        Property = Label.FontAttributesProperty,
        Value = FontAttributes.Bold
      });
      // GetNamedSize is resolved once, when Init runs, not each time a label is shown.
      textLabelStyle.Setters.Add(new Setter
      {
        Property = Label.FontSizeProperty,
        Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
      });
      textLabelStyle.Setters.Add(new Setter
      {
        Property = ListView.SeparatorVisibilityProperty,
        Value = SeparatorVisibility.None
      });

      var listStyle = new Style(typeof(ListView));
      listStyle.Setters.Add(new Setter
      {
        Property = VisualElement.BackgroundColorProperty,
        Value = Color.Transparent
      });
      listStyle.Setters.Add(new Setter
      {
        Property = Label.MarginProperty,
        Value = listMargin
      });

      // Matches the points list style except that it keeps the default row separators.
      var settingListStyle = new Style(typeof(SettingListView));
      settingListStyle.Setters.Add(new Setter
      {
        Property = VisualElement.BackgroundColorProperty,
        Value = Color.Transparent
      });
      settingListStyle.Setters.Add(new Setter
      {
        Property = Label.MarginProperty,
        Value = listMargin
      });
      settingListStyle.Setters.Add(new Setter
      {
        Property = ListView.SeparatorVisibilityProperty,
        Value = SeparatorVisibility.Default
      });

      // Draws button text in the icon font at 70% of the icon size, for example an IconSize of 30
      // gives 21.
      var navigationButtonStyle = new Style(typeof(Button));
      navigationButtonStyle.Setters.Add(new Setter
      {
        Property = Button.FontFamilyProperty,
        Value = BaseApp.IconFont
      });
      navigationButtonStyle.Setters.Add(new Setter
      {
        Property = Button.FontSizeProperty,
        Value = BaseApp.IconSize * 0.7
      });

      var primaryButtonStyle = new Style(typeof(Button));
      primaryButtonStyle.Setters.Add(new Setter
      {
        Property = VisualElement.BackgroundColorProperty,
        Value = SharedStyles.AccentColor
      });
      primaryButtonStyle.Setters.Add(new Setter
      {
        Property = Button.TextColorProperty,
        Value = SharedStyles.TextColor
      });

      var iconStyle = new Style(typeof(FontLabel));
      Thickness iconMargin;
      // On phones this is 5 left and right and 0 top and bottom; other idioms get 10 and 5.
      if (Device.Idiom == TargetIdiom.Phone)
      {
        iconMargin = new Thickness(5, 0);
      }
      else
      {
        iconMargin = new Thickness(10, 5);
      }

      iconStyle.Setters.Add(new Setter
      {
        Property = View.HorizontalOptionsProperty,
        Value = LayoutOptions.Center
      });
      iconStyle.Setters.Add(new Setter
      {
        Property = View.VerticalOptionsProperty,
        Value = LayoutOptions.Center
      });
      iconStyle.Setters.Add(new Setter
      {
        Property = View.MarginProperty,
        Value = iconMargin
      });
      iconStyle.Setters.Add(new Setter
      {
        Property = Label.FontFamilyProperty,
        Value = BaseApp.IconFont
      });
      iconStyle.Setters.Add(new Setter
      {
        Property = Label.FontSizeProperty,
        Value = BaseApp.IconSize
      });
      iconStyle.Setters.Add(new Setter
      {
        Property = Label.TextColorProperty,
        Value = SharedStyles.IconColor
      });
      
      // Starts from the device list item text style, then forces white text, an idiom-dependent
      // size and a left indent.
      var listItemTextStyle = new Style(typeof(Label)) { BasedOn = Device.Styles.ListItemTextStyle };
      listItemTextStyle.Setters.Add(new Setter
      {
        Property = Label.TextColorProperty,
        Value = Color.White
      });
      // On phones the medium size is scaled by 0.9, for example 18 becomes 16.2; other idioms use
      // it unscaled.
      listItemTextStyle.Setters.Add(new Setter
      {
        Property = Label.FontSizeProperty,
        Value = Device.Idiom == TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Medium, typeof(Label)) * 0.9 : Device.GetNamedSize(NamedSize.Medium, typeof(Label))
      });
      Thickness listItemMargin;
      // Only the left edge is indented, 5 on phones and 10 elsewhere, so item text lines up under
      // the detail text below.
      if (Device.Idiom == TargetIdiom.Phone)
      {
        listItemMargin = new Thickness(5, 0, 0, 0);
      }
      else
      {
        listItemMargin = new Thickness(10, 0, 0, 0);
      }
      listItemTextStyle.Setters.Add(new Setter
      {
        Property = Label.MarginProperty,
        Value = listItemMargin
      });

      var listItemDetailTextStyle = new Style(typeof(Label)) { BasedOn = Device.Styles.ListItemDetailTextStyle };
      listItemDetailTextStyle.Setters.Add(new Setter
      {
        Property = Label.TextColorProperty,
        Value = Color.FromRgb(220, 220, 220)
      });
      listItemDetailTextStyle.Setters.Add(new Setter
      {
        Property = Label.FontSizeProperty,
        Value = Device.Idiom == TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) * 0.9 : Device.GetNamedSize(NamedSize.Small, typeof(Label))
      });
      Thickness listItemDetailMargin;
      // Same left indent as the item text plus a bottom gap: 2 on phones, 5 elsewhere.
      if (Device.Idiom == TargetIdiom.Phone)
      {
        listItemDetailMargin = new Thickness(5, 0, 0, 2);
      }
      else
      {
        listItemDetailMargin = new Thickness(10, 0, 0, 5);
      }
      listItemDetailTextStyle.Setters.Add(new Setter
      {
        Property = Label.MarginProperty,
        Value = listItemDetailMargin
      });

      var entryStyle = new Style(typeof(Entry));
      entryStyle.Setters.Add(new Setter
      {
        Property = Entry.TextColorProperty,
        Value = Color.White
      });
      entryStyle.Setters.Add(new Setter
      {
        Property = Entry.BackgroundColorProperty,
        Value = Color.Transparent
      });

      // Inherits colour, size and margin from listItemTextStyle, so that style has to be built
      // first.
      var labelEntryStyle = new Style(typeof(Label)) { BasedOn = listItemTextStyle };
      labelEntryStyle.Setters.Add(new Setter
      {
        Property = Entry.TextColorProperty,
        Value = Color.White
      });

      // Inherits everything from entryStyle; only the text colour differs.
      var entryErrorStyle = new Style(typeof(Entry)) { BasedOn = entryStyle };
      entryErrorStyle.Setters.Add(new Setter
      {
        Property = Entry.TextColorProperty,
        Value = Color.Red
      });

      // Close to the icon style, but tinted with the accent colour and given its own margins.
      var fontLabelStyle = new Style(typeof(FontLabel));
      fontLabelStyle.Setters.Add(new Setter
      {
        Property = Label.FontSizeProperty,
        Value = BaseApp.IconSize
      });
      fontLabelStyle.Setters.Add(new Setter
      {
        Property = View.HorizontalOptionsProperty,
        Value = LayoutOptions.Center
      });
      fontLabelStyle.Setters.Add(new Setter
      {
        Property = View.VerticalOptionsProperty,
        Value = LayoutOptions.Center
      });
      fontLabelStyle.Setters.Add(new Setter
      {
        Property = Label.FontFamilyProperty,
        Value = BaseApp.IconFont
      });
      Thickness actionMargin;
      // On phones this is 5 left and right and 2 top and bottom; other idioms get 10 and 5.
      if (Device.Idiom == TargetIdiom.Phone)
      {
        actionMargin = new Thickness(5, 2);
      }
      else
      {
        actionMargin = new Thickness(10, 5);
      }
      fontLabelStyle.Setters.Add(new Setter
      {
        Property = View.MarginProperty,
        Value = actionMargin
      });
      fontLabelStyle.Setters.Add(new Setter
      {
        Property = Label.TextColorProperty,
        Value = SharedStyles.AccentColor
      });
      
      // Keys must be unique in this dictionary, since ResourceDictionary.Add rejects a key that is
      // already present.
      var resources = new ResourceDictionary();
      AddStyle(resources, StylesEnum.PointsList, listStyle);
      AddStyle(resources, StylesEnum.DashboardPage, dashboardPageStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.SettingListItemView, settingListStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.TabbedPageStyle, tabbedPageStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.SharedPage, pageStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.CardTitle, textLabelStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.NavigationButtonStyle, navigationButtonStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.ButtonStyle, primaryButtonStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.CardFrame, frameStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.IconStyle, iconStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.ListItemText, listItemTextStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.ListItemDetailText, listItemDetailTextStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.LabelEntryText, labelEntryStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.Entry, entryStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.EntryError, entryErrorStyle);
      SharedStyles.AddStyle(resources, SharedStylesEnum.ActionStyle, fontLabelStyle);
      // The keys the pages ask for without a look of their own get the plainest style.
      foreach (var key in new[] { SharedStylesEnum.ContentPage, SharedStylesEnum.Frame, SharedStylesEnum.Button, SharedStylesEnum.SettingList,
        SharedStylesEnum.IconLabel, SharedStylesEnum.TitleLabel, SharedStylesEnum.SubTitleLabel, SharedStylesEnum.UnitLabel,
        SharedStylesEnum.FrameStandard, SharedStylesEnum.ActionButton, SharedStylesEnum.TitleLabelBlack, SharedStylesEnum.MediumText,
        SharedStylesEnum.SmallText, SharedStylesEnum.NormalLabel, SharedStylesEnum.SmallLabelGrey, SharedStylesEnum.TabsWithBackgroundColor,
        SharedStylesEnum.MainFrame })
      {
        // An empty style on VisualElement sets nothing, so a control that looks up one of these
        // keys finds a style and keeps its own defaults.
        SharedStyles.AddStyle(resources, key, new Style(typeof(VisualElement)));
      }

      return resources;
    }

    private static void AddStyle(ResourceDictionary resources, StylesEnum style, Style pStyle)
    {
      // The key is the enum member's name, so StylesEnum.PointsList is stored under "PointsList";
      // GetStyle relies on the same conversion.
      resources.Add(style.ToString(), pStyle);
    }

    public static Style GetStyle(StylesEnum style)
    {
      // Looks in the application's resources rather than in the dictionary Init returned, then
      // casts the entry to Style.
      return (Style) Application.Current.Resources[style.ToString()];
    }
  }
}
