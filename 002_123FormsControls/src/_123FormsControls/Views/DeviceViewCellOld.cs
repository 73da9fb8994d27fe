/*
 * Row showing one _zenteRo.Device. Assigning Device unhooks the previous device, hooks
 * PropertyChanged on the new one, builds the components if IsInitialized is false, and fills in
 * title, subtitle, icon and connected state. Later device changes are applied on the main thread.
 * Android shows a font checkmark and other platforms an image, in column 3 of _layout.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Timers;
using _zenteRo;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
	public class DeviceViewCellOld : DefaultViewCell
	{		
		Image _connectedImage;
		FontLabel _connectedLabel;

		public DeviceViewCellOld() : base(DefaultViewCellStyle.SubTitle)
		{
		}

		public static string CheckmarkIcon { get; set; }
		public static string DeviceIcon { get; set; }

		/// <summary>
		/// Must run before the connected marker is used, since the marker is created here; the
		/// Device setter calls it when IsInitialized is false.
		/// </summary>
		protected override void InitializeComponent()
		{
			base.InitializeComponent();


			if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
			{
				_connectedLabel = new FontLabel
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					FontFamily = BaseApp.IconFont,
					Text = BaseApp.CheckmarkIcon,
					FontSize = BaseApp.IconSize,
					TextColor = SharedStyles.IconColor
				};
			}
			else
			{
				_connectedImage = new Image
				{
					Aspect =  Aspect.AspectFit,
					HorizontalOptions = LayoutOptions.Center,
					Source = "icon_checkmark.png"
				};
			}

			var absoluteLayout = new AbsoluteLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding =  Xamarin.Forms.Device.OnPlatform(0,5,0)
			};                   
			
			if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
			{
				absoluteLayout.Children.Add(_connectedLabel, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			}
			else
			{
				absoluteLayout.Children.Add(_connectedImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			}

			_layout.Children.Add(absoluteLayout, 3, 0);
		}				

		_zenteRo.Device _device;
		public _zenteRo.Device Device
		{ 
			get
			{
				return _device;
			}
			set
			{
				// Assigning null only detaches and leaves the displayed values as they were.
				if (_device != null)
				{
					_device.PropertyChanged -= OnDevicePropertyChanged;
				}

				_device = value;

				if (_device != null)
				{					
					_device.PropertyChanged += OnDevicePropertyChanged;

					if (IsInitialized == false)
					{
						InitializeComponent();
					}

					UpdateTitle();

					UpdateSubTitle();																

					Icon = BaseApp.DeviceIcon;

					IconSize = BaseApp.IconSize;

					// Unlike the change handler, this does not set IsEnabled.
					Accessory = _device.IsConnected ? DefaultViewCellAccessoryOptions.Checkmark : DefaultViewCellAccessoryOptions.Off;

					if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
					{
						_connectedLabel.IsVisible = _device != null && _device.IsConnected;
					}
					else
					{
						_connectedImage.IsVisible = _device != null && _device.IsConnected;
					}
				}                          
			}
		}
			
		public virtual void UpdateTitle()
		{
			if (Device == null) {
				return;
			}

			Title = _device.Description;
		}		

		void UpdateSubTitle()
		{
			if (Device == null) {
				return;
			}
			
			// Example: serial 1234 with firmware 1.2 gives "#1234 - v1.2, last seen: 14:05:09";
			// firmware 0 drops the version part.
			SubTitle = "#" + Device.SerialNumber + (Math.Abs(Device.FirmwareVersion) < 0.01 ? string.Empty : " - v" + Device.FirmwareVersion.ToString ("0.0", CultureInfo.InvariantCulture)) + ", last seen: " + Device.LastSeenTime.ToString ("HH:mm:ss");
		}

		void OnDevicePropertyChanged (object sender, PropertyChangedEventArgs args)
		{
			// The handlers change UI properties, so they are posted to the main thread.
			Xamarin.Forms.Device.BeginInvokeOnMainThread( () => 
			{											
				switch (args.PropertyName)
				{
					case nameof(Device.IsConnected):

						Accessory = _device != null && _device.IsConnected ? DefaultViewCellAccessoryOptions.Checkmark : DefaultViewCellAccessoryOptions.Off;

						IsEnabled = _device != null && _device.IsConnected;

						if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
						{
							_connectedLabel.IsVisible = _device != null && _device.IsConnected;
						}
						else
						{
							_connectedImage.IsVisible = _device != null && _device.IsConnected;
						}

						break;

					// Any of these refreshes both title and subtitle.
					case nameof(Device.LastSeenTime):
					case nameof(Device.DiscoverTime):
					case nameof(Device.Description):
					case nameof(Device.FirmwareVersion):
					case nameof(Device.SerialNumber):
						UpdateTitle();
						UpdateSubTitle();
						break;
				}
			});				
		}
	}
}
