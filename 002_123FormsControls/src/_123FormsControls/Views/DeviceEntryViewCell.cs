/*
 * Device row. On platforms other than iOS, it stacks a checkmark label bound to IsConnected and an
 * indicator bound to IsConnecting in column 2. Taps are passed to the view model's OnTapped.
 */
using _123FormsControls.Services;
using _123FormsControls.ViewModels;
using _123Helpers;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
	public class DeviceEntryViewCell : BaseEntryViewCell
	{
		ActivityIndicator _connectingIndicator;
		Label _connectedLabel;
		Image _connectedImage;

		SystemLog _log = new SystemLog(typeof(DeviceEntryViewCell));

		public DeviceEntryViewCell()
		{
			var layout = CreateLayout(1);

			// On iOS, column 2 stays empty.
			if (Device.OS != TargetPlatform.iOS)
			{
				_connectedLabel = new FontLabel
				{
					Text = BaseApp.CheckmarkIcon,
					Style = SharedStyles.GetStyle(SharedStylesEnum.IconLabel),
					TextColor = SharedStyles.AccentColor
				};

				layout.Children.Add( _connectedLabel, 2, 0);
				_connectedLabel.SetBinding(VisualElement.IsVisibleProperty, "IsConnected");

				_connectingIndicator = new ActivityIndicator();
				// Shares the checkmark's grid cell, so both show at once if IsConnected and
				// IsConnecting are both true.
				layout.Children.Add( _connectingIndicator , 2, 0);

				_connectingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsConnecting");
				_connectingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsConnecting");
			}

			Tapped += (sender, e) => 
			{
				DeviceEntryViewModel vm = BindingContext as DeviceEntryViewModel;

				if (vm == null) {
					return;
				}

				vm.OnTapped();
			};

			View = layout;
		}
	}
}
