using System;
using System.IO;
using System.Threading.Tasks;
using _123FormsControls;
using _123FormsControls.Views;
using _123Helpers;
using _galsaFen;
using _lanbeTor;
using _melnoTia;
using _zenteRo;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms;

namespace _melnoTiaAndroid
{
	/// <summary>
	/// The launcher activity: starts Forms and the app with its Bluetooth and emulator connections,
	/// shows the app's dialogs, turns the screen as the app's settings ask, and hands a curve file
	/// opened with the app to it.
	/// </summary>
	[Activity(MainLauncher = true)]
	[IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault }, DataMimeType = "*/*")]
	public class MainActivity : BaseActivity, IBaseAppHandler
	{
		private readonly DialogService _dialogService = new DialogService();
		private App _app;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Forms.Init(this, savedInstanceState);

			NativeConnection = new DeviceConnectionBLEAndroid((BluetoothManager)GetSystemService(BluetoothService));
			EmulatorConnection = new DeviceConnectionEmulatorAndroid();
			_app = new App(this, new SettingsAndroid(this));
			LoadApplication(_app);
			ApplyRotation();
			_app.AppViewModel.SettingsViewModel.Rotation.PropertyChanged += (sender, e) => ApplyRotation();
			OpenDocument(Intent);
		}

		/// <summary>
		/// The screen follows the rotation picked in Settings; Auto leaves it to the phone.
		/// </summary>
		private void ApplyRotation()
		{
			var rotation = _app.AppViewModel.Settings.Rotation;
			RequestedOrientation = rotation == RotationPreferenceEnum.Portrait ? ScreenOrientation.Portrait
				: rotation == RotationPreferenceEnum.Landscape ? ScreenOrientation.Landscape : ScreenOrientation.Unspecified;
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			OpenDocument(intent);
		}

		/// <summary>
		/// A file that holds no curve is refused with an alert.
		/// </summary>
		private async void OpenDocument(Intent intent)
		{
			if (intent?.Action != Intent.ActionView || intent.Data == null)
			{
				return;
			}
			if (!_app.AppViewModel.OpenDocument(new FileInfo(intent.Data.Path)))
			{
				await DisplayAlertAsync("Open file", "The file holds no ignition curve.");
			}
		}

		public bool IsNetworkActivityIndicatorVisible { get; set; }

		public DeviceConnection NativeConnection { get; private set; }

		public DeviceConnection EmulatorConnection { get; private set; }

		/// <summary>
		/// The status bar keeps the theme's colours on Android.
		/// </summary>
		public void ShowLightStatusBar(bool visible)
		{
		}

		public float GetStatusFontSize()
		{
			return (float)Xamarin.Forms.Device.GetNamedSize(NamedSize.Small, typeof(Label));
		}

		public Task<ModalDialogResult> DisplayAlertAsync(string title, string message, Exception exception = null)
		{
			return _dialogService.DisplayAlertAsync(title, message, exception);
		}

		public Task<ModalDialogResult> DisplaySecureInputAsync(string title, string message, int maxLength, params string[] buttons)
		{
			return _dialogService.DisplaySecureInputAsync(title, message, maxLength, buttons);
		}

		public Task<ModalDialogResult> DisplayConfirmationAsync(string title, string message, params string[] buttons)
		{
			return _dialogService.DisplayConfirmationAsync(title, message, buttons);
		}

		public Task<ModalDialogResult> DisplayGetTwoNumbersInputAsync(string title, string message, string hint1, string hint2, NumericTypeEnum pNumericType1, NumericTypeEnum pNumericType2, params string[] buttons)
		{
			return _dialogService.DisplayGetTwoNumbersInputAsync(title, message, hint1, hint2, pNumericType1, pNumericType2, buttons);
		}

		public Task<ModalDialogResult> DisplaySetPINAsync(string title, string message, params string[] buttons)
		{
			return _dialogService.DisplaySetPINAsync(title, message, buttons);
		}

		public void CancelModalAlert()
		{
			_dialogService.CancelModalAlert();
		}
	}
}
