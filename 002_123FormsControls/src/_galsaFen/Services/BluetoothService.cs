/*
 * Asks the user to turn Bluetooth on when the adapter is off, and returns a task that reports
 * whether Bluetooth ended up enabled. A nested listener subscribes to the BaseActivity's
 * ActivityResult event before the system enable dialog starts, and completes its task on the next
 * activity result. In every other case, including no BaseActivity, no adapter, or an adapter that
 * is already on, the returned task is already completed with true.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Hardware.Usb;
using Android.Media;
using Android.Widget;
using _123FormsControls.Services;
using Plugin.CurrentActivity;
using Android.Hardware;
using Android.Bluetooth;

[assembly: Xamarin.Forms.Dependency(typeof(_galsaFen.Services.BluetoothService))]

namespace _galsaFen.Services
{
    public class BluetoothService : IBluetoothService
    {
        /// <summary>
        /// Handles waiting for user to enable Bluetooth service
        /// </summary>
        class ActivityResultListener
        {
            TaskCompletionSource<bool> Complete = new TaskCompletionSource<bool>();
            public Task<bool> Task { get { return Complete.Task; } }

            public ActivityResultListener(BaseActivity activity)
            {
                activity.ActivityResult += OnActivityResult;
            }

            /// <summary>
            /// requestCode is not checked, so the first activity result after subscribing completes
            /// the task. It unsubscribes from whichever BaseActivity is current at that moment.
            /// </summary>
            void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
            {
                if (CrossCurrentActivity.Current.Activity is BaseActivity activity)
                {
                    activity.ActivityResult -= OnActivityResult;
                }

                if (resultCode == Result.Ok)
                {
                    // On OK it also calls Enable and reports that call's return value; any other
                    // result gives false. TrySetResult ignores any later completion attempt.
                    var enabled = BluetoothAdapter.DefaultAdapter.Enable();
                    Complete.TrySetResult(enabled);
                }
                else
                {
                    Complete.TrySetResult(false);
                }
            }
        }

        /// <summary>
        /// Asks the user to enable Bluetooth when it is switched off
        /// </summary>
        public Task<bool> RequestBluetooth()
        {
            BaseActivity activity = CrossCurrentActivity.Current.Activity as BaseActivity;

            if (activity == null)
                return Task.FromResult(true);

            var bluetoothManager = (BluetoothManager)activity.BaseContext.GetSystemService(Context.BluetoothService);
            if (bluetoothManager.Adapter != null)
            {
                if (bluetoothManager.Adapter.IsEnabled == false)
                {
                    var listener = new BluetoothService.ActivityResultListener(activity);
                    var enableBTIntent = new Intent(BluetoothAdapter.ActionRequestEnable);
                    // Passes request code 2 to the system. The listener was created first, so it
                    // is already subscribed when the result arrives.
                    activity?.StartActivityForResult(enableBTIntent, 2);
                    return listener.Task;
                }

            }
            else
            {
                return Task.FromResult(true);
            }

            return Task.FromResult(true);
        }
    }
}
