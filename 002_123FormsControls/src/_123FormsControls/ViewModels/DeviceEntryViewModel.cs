using System.ComponentModel;
using Xamarin.Forms;
using Device = _zenteRo.Device;

namespace _123FormsControls.ViewModels
{
	/// <summary>
	/// Row of one found device: its description as title and its subtitle, connected and
	/// connecting flags that follow the device and its connection; a tap selects the device.
	/// </summary>
	public class DeviceEntryViewModel : BaseEntryViewModel
	{
		readonly Command<Device> _selectCommand;
		Device _device;

		public DeviceEntryViewModel(Device device, Command<Device> selectCommand)
		{
			_selectCommand = selectCommand;
			Device = device;
		}

		/// <summary>
		/// Setting null detaches the row from its device, which then no longer updates it.
		/// </summary>
		public Device Device
		{
			get { return _device; }
			set
			{
				if (_device != null)
				{
					_device.PropertyChanged -= OnDevicePropertyChanged;
					_device.Connection.PropertyChanged -= OnConnectionPropertyChanged;
				}
				_device = value;
				if (_device != null)
				{
					_device.PropertyChanged += OnDevicePropertyChanged;
					_device.Connection.PropertyChanged += OnConnectionPropertyChanged;
					Title = _device.Description;
					SubTitle = _device.SubTitle;
				}
			}
		}

		public bool IsConnected
		{
			get { return _device != null && _device.IsConnected; }
		}

		public bool IsConnecting
		{
			get { return _device != null && _device.Connection.IsConnecting && _device.Connection.AttemptConnectDevice == _device; }
		}

		/// <summary>
		/// Hides BaseEntryViewModel.OnTapped: the row's cell calls this one, while the list's own
		/// tap handler calls the base one, so one tap selects the device once.
		/// </summary>
		public new void OnTapped()
		{
			_selectCommand.Execute(_device);
		}

		void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var device = (Device)sender;
			switch (e.PropertyName)
			{
				case nameof(Device.Description):
					Title = device.Description;
					break;
				case nameof(Device.SubTitle):
					SubTitle = device.SubTitle;
					break;
				case nameof(Device.IsConnected):
					RaisePropertyChanged(nameof(IsConnected));
					break;
			}
		}

		void OnConnectionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(_zenteRo.DeviceConnection.IsConnecting))
			{
				RaisePropertyChanged(nameof(IsConnecting));
			}
		}
	}
}
