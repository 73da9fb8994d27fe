/*
 * Shows a tappable summary of the curve file matched to a tuning device, with a chevron beside it.
 * The constructor stacks two placeholder labels and three info labels and starts with only the
 * no-curve message showing. LoadData later decides, through SetInfoVisible, whether the file
 * details or one of the placeholders is visible.
 */
using _123FormsControls;
using _123FormsControls.Helpers;
using _123FormsControls.Views;
using _123Helpers;
using _melnoTia.Model;
using System;
using Xamarin.Forms;

namespace _melnoTia.Views
{
  public class CurveInformationField : BaseField
  {
    private Image _arrowIcon;
    private Label _emptyLabel;
    private Label _noconnectionLabel;

    private Label _fileInfoLabel;
    private Label _brandModelLabel;
    private Label _authorLabel;

    /// <summary>
    /// The tapped callback runs for a tap anywhere on the field, whatever the field is showing at
    /// the time.
    /// </summary>
    public CurveInformationField(Action tapped)
    {      
      var grid = CreateLayout();

      var stackLayout = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.FillAndExpand,
      };

      _emptyLabel = GetLabel("No file matched to curve. Tap to enter information.");
      _noconnectionLabel = GetLabel("No curve read.");

      _fileInfoLabel = GetLabel("");
      _brandModelLabel = GetLabel("");
      _authorLabel = GetLabel("");

      stackLayout.Children.Add(_emptyLabel);
      stackLayout.Children.Add(_noconnectionLabel);

      stackLayout.Children.Add(_fileInfoLabel);
      stackLayout.Children.Add(_brandModelLabel);
      stackLayout.Children.Add(_authorLabel);

      stackLayout.Margin = new Thickness(5);

      grid.Children.Add(stackLayout, 0, 0);

      grid.Children.Add(GetChevron("arrow.svg"), 1, 0);

      SetInfoVisible(false, false);

      GestureRecognizers.Add(new TapGestureRecognizer((obj) =>
      {
        tapped();
      }));

      Content = grid;
    }

    /// <summary>
    /// Exactly one state shows: with visible true, the three info labels; otherwise connected picks
    /// the tap-to-enter message when true or the no-curve message when false.
    /// </summary>
    private void SetInfoVisible(bool visible, bool connected)
    {
        _noconnectionLabel.IsVisible = !connected && !visible;
        _emptyLabel.IsVisible = connected && !visible;

        _fileInfoLabel.IsVisible = visible;
        _brandModelLabel.IsVisible = visible;
        _authorLabel.IsVisible = visible;
    }

    public void LoadData(TunePlus tune, TunePlusFile file, TunePlusDescription description)
    {      
      // Despite its name, this flag is the connection state: true only when the device is
      // connected and authorized and has a first ignition curve. It picks which placeholder shows
      // when no file is matched.
      var visible = tune.Connected == true && tune.Authorized == true && tune.IgnitionCurve1 != null;

      if (file == null || description == null)
      {
        SetInfoVisible(false, visible);
        return;
      }

      SetInfoVisible(true, visible);

      _fileInfoLabel.Text = file.FileName;
      // For Brand "A", Model "B" and Engine "C" this gives "A B C"; a null part concatenates as
      // empty, leaving a double space.
      _brandModelLabel.Text = description.Brand + " " + description.Model + " " + description.Engine;
      _authorLabel.Text = description.Author;

      ForceLayout();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
      base.OnSizeAllocated(width, height);
    }
  }
}
