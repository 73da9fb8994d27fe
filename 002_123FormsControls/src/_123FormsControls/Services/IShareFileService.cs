/*
 * Platform contract to share a file path, with title, message and authority.
 */
using System.Threading.Tasks;

namespace _123FormsControls.Services
{
    public interface IShareFileService
    {
        Task Show(string title, string message, string filePath, string authority);
    }
}
