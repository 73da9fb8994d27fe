using Xamarin.Forms;

namespace _melnoTia
{
    /// <summary>
    /// The list of curve files; a type of its own so the platform can give it its own renderer.
    /// </summary>
    public class CurveFileListView : ListView
    {
    }
}
