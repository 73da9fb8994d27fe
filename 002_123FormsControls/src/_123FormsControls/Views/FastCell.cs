/*
 * Base for recycled view cells. PrepareCell builds the views and runs the first setup before
 * setting IsInitialized. After that, each binding-context change reruns SetupCell with isRecycled
 * true; changes that arrive before PrepareCell are ignored.
 */
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    public abstract class FastCell : ViewCell
    {
        internal object OriginalBindingContext;

        protected abstract void InitializeCell();

        public abstract void SetupCell(bool isRecycled);

        public bool IsInitialized { get; private set; }

        public void PrepareCell()
        {
            InitializeCell();

            SetupCell(false);

            IsInitialized = true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            
            if (IsInitialized)
                SetupCell(true);
        }
    }
}
