/*
 * Platform contract that returns the device model information as a string.
 */
namespace _123FormsControls.Services
{
    public interface IDeviceModelService
    {
        string GetDeviceModelInfo();
    }
}
