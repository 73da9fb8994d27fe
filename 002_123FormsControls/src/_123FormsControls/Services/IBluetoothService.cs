/*
 * Platform contract to ask for Bluetooth, with the task giving a true or false outcome.
 */
using System.Threading.Tasks;

namespace _123FormsControls.Services
{
    public interface IBluetoothService
    {
        Task<bool> RequestBluetooth();
    }
}
