/*
 * Overlays three invisible tap buttons, for retard, toggle tuning and advance, on a tuning-control
 * background image, with a highlight image beneath each button. A tap checks the view model's
 * can-execute method, runs its command and plays a short fade on the matching image through
 * AnimateFadeImage, which stops the same name from restarting while it runs. The ViewModel setter
 * moves the PropertyChanged subscription to the new model, so highlight opacity follows IsTuning.
 */
using System;
using System.ComponentModel;
using _123Helpers;
using _melnoTia.ViewModels;
using Xamarin.Forms;

namespace _melnoTia.Views
{
  public class RealTimeTuneView : ContentView
  {

    private readonly SystemLog _log = new SystemLog(typeof(RealTimeTuneView));

    private Image _bgImage;

	  /// <summary>
	  /// Holds the name of the fade in progress, or empty when none is running; AnimateFadeImage
	  /// both reads and clears it.
	  /// </summary>
	  private string _animatingName = "";

    private Image _advance;
    private Image _retard;
    private Image _toggleTune;

    private Button _toggleTuneButton;
    private Button _advanceButton;
    private Button _retardButton;
    private TapGestureRecognizer _advanceTap;
    private TapGestureRecognizer _retardTap;

    private DashboardViewModel _vm;

    public RealTimeTuneView(DashboardViewModel vm)
    {
      BackgroundColor = Color.Transparent;
      VerticalOptions = LayoutOptions.FillAndExpand;

	    _bgImage = new Image
	    {
		    Source = "tune_background.png",
		    VerticalOptions = LayoutOptions.CenterAndExpand,
	    };

      if (_123FormsControls.BaseApp.ShowLayout)
      {
        BackgroundColor = Color.FromRgba(150, 40, 0, .6);
      }

      var content = new Grid
      {
        RowSpacing = 0,
        ColumnSpacing = 0,
        VerticalOptions = LayoutOptions.FillAndExpand,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        RowDefinitions =
        {
          new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } //0          
        },
        ColumnDefinitions =
        {
          new ColumnDefinition { Width = new GridLength(.3020408163265306, GridUnitType.Star) }, //0
          new ColumnDefinition { Width = new GridLength(.4, GridUnitType.Star) }, //1
          new ColumnDefinition { Width = new GridLength(.2979591836734694, GridUnitType.Star) }, //2
        }
      };


      // The buttons have no text and a transparent background, so they only catch taps while the
      // images beneath provide the look.
      _toggleTuneButton = new Button
      {
        Text = "",
        BackgroundColor = Color.Transparent,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand,
      };

      _toggleTuneButton.Clicked += (sender, e) =>
      {
        OnToggleTuning();
      };

      _retardButton = new Button
      {
        Text = "",
        BackgroundColor = Color.Transparent,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand,
      };

      _retardButton.Clicked += (sender, e) =>
      {
        OnRetard();
      };

      _advanceButton = new Button
      {
        Text = "",
        BackgroundColor = Color.Transparent,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand,
      };

      _advanceButton.Clicked += (sender, e) =>
      {
        OnAdvance();
      };

      // The highlights start fully transparent and become visible only through an IsTuning change
      // or a tap fade.
      _retard = GetImage("bt_retard_highlight.png");
      _retard.Opacity = 0;

      _toggleTune = GetImage("tune_highlight.png");
      _toggleTune.Opacity = 0;

      _advance = GetImage("bt_advance_highlight.png");
      _advance.Opacity = 0;

      // The background spans all three columns of the single row.
      content.Children.Add(_bgImage, 0, 3, 0, 1);

      content.Children.Add(_retard, 0, 0);
      content.Children.Add(_toggleTune, 1, 0);
      content.Children.Add(_advance, 2, 0);

      // The buttons are added last, so they lie on top and receive taps ahead of the images.
      content.Children.Add(_retardButton, 0, 0);
      content.Children.Add(_toggleTuneButton, 1, 0);
      content.Children.Add(_advanceButton, 2, 0);

      if (_123FormsControls.BaseApp.ShowLayout)
      {
        content.BackgroundColor = Color.FromRgba(240, 50, 0, .6);
      }

      Content = content;
      ViewModel = vm;

    }

    public DashboardViewModel ViewModel
    {
      get { return _vm; }
      set
      {
        // Unsubscribing from the old model stops it from updating this view after replacement;
        // assigning null leaves the view unsubscribed.
        if (_vm != null)
        {
          _vm.PropertyChanged -= OnViewModelPropertyChanged;
        }

        _vm = value;
        BindingContext = _vm;

        if (_vm != null)
        {
          _vm.PropertyChanged += OnViewModelPropertyChanged;
        }
      }
    }

    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "IsTuning":
          {
            // While tuning, the highlights become fully opaque; otherwise they are dimmed to 0.1
            // rather than returned to their starting 0.
            var opacity = ViewModel.IsTuning ? 1 : .1;

            _toggleTune.FadeTo(opacity);
            _advance.FadeTo(opacity);
            _retard.FadeTo(opacity);
          }


          break;

      }
    }

    public async void OnTuneOnTap(View arg1, object arg2)
    {
      OnToggleTuning();
    }

    private async void OnTuneOffTap(View arg1, object arg2)
    {
      OnToggleTuning();
    }

    private async void OnAdvanceTap(View arg1, object arg2)
    {
      OnAdvance();
    }

    private async void OnRetardTap(View arg1, object arg2)
    {
      OnRetard();
    }

    private async void OnToggleTuning()
    {
      _log.Debug("OnToggleTuning");
      
      if (!ViewModel.CanExecuteSwitchTuning())
      {
        return;
      }

      // The fade starts before the command runs, so the highlight animates when tuning is being
      // switched off and the background when it is being switched on. The fade is not awaited, so
      // the command executes while it plays.
      if (ViewModel.IsTuning)
      {
        AnimateFadeImage(_toggleTune, "toggle");
      }
      else
      {
        AnimateFadeImage(_bgImage, "bg");
      }

      ViewModel.SwitchTuningCommand.Execute(null);
    }

    private async void OnAdvance()
    {
      _log.Debug("OnAdvance");

      if (!ViewModel.CanExecuteAdvance())
      {
        return;
      }

      // Here the command runs first and the fade follows, again without being awaited.
      ViewModel.AdvanceCommand.Execute(null);
      AnimateFadeImage(_advance, "advance");
    }

    private async void OnRetard()
    {
      _log.Debug("OnRetard");
      if (!ViewModel.CanExecuteRetard())
      {
        return;
      }

      ViewModel.RetardCommand.Execute(null);
      AnimateFadeImage(_retard, "retard");
    }

    private async void AnimateFadeImage(Image image, string name)
    {

      try
      {
	      // Only a fade with the same name is blocked, so different images can fade at once.
	      // Starting a second name overwrites _animatingName, which lets the first name start again
	      // before its own fade has finished.
	      if (!string.IsNullOrEmpty(_animatingName) && _animatingName == name)
	      {
		      return;
	      }
				
				_animatingName = name;

				// The fade dips to 0.1 over 50 ms, then returns to full over 100 ms. Afterwards
				// the image stays fully opaque, whatever opacity IsTuning had set before.
				await image.FadeTo(.1, 50);
        await image.FadeTo(1, 100);

				_animatingName = "";
      }
      catch (Exception ex)
      {
        // An exception from the fade is logged and not rethrown, which matters because this method
        // is async void and an exception would otherwise escape to the synchronization context.
        _log.Error(ex);
      }
    }

    private static Image GetImage(string source)
    {
      return new Image
      {
        Source = source,
        Aspect = Aspect.AspectFit,
      };
    }
  }
}
