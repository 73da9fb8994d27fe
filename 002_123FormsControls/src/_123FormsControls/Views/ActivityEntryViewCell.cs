/*
 * Entry cell with an ActivityIndicator in column 2, whose running state binds to the view model's
 * IsBusy.
 */
using _123Helpers;
using _123FormsControls.ViewModels;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
	public class ActivityEntryViewCell : BaseEntryViewCell
	{
		ActivityIndicator _activeIndicator;
		SystemLog _log = new SystemLog(typeof(ActivityEntryViewCell));

		public ActivityEntryViewCell()
		{
			var layout = CreateLayout(1);

			// Device.OnPlatform takes the iOS, Android and Windows Phone values in that order, so
			// only Android gets the accent color.
			_activeIndicator = new ActivityIndicator
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Color = Device.OnPlatform(Color.Default, SharedStyles.AccentColor, Color.Default)
			};

			layout.Children.Add(_activeIndicator, 2, 0);

			BindingContextChanged += (sender, e) =>
			{
				var vm = BindingContext as ActivityEntryViewModel;

				// Other binding contexts leave the indicator unbound.
				if (vm == null) {
					return;
				}

				_activeIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
			};

			View = layout;
		}
	}
}
