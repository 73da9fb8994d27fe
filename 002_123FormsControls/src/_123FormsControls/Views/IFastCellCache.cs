/*
 * Contract for a cell cache that can flush all of its caches in one call.
 */
namespace _123FormsControls.Views
{
    public interface IFastCellCache
    {
        void FlushAllCaches();
    }
}
