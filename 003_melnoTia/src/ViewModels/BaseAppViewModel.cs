using _123FormsControls.Services;
using _123FormsControls.ViewModels;
using _melnoTia.Model;
using Xamarin.Forms;

namespace _melnoTia.ViewModels
{
    /// <summary>
    /// Base of the app's view models: the app view model, its tune and the in-app notifications.
    /// The app view model passes null and is then its own AppViewModel.
    /// </summary>
    public class BaseAppViewModel : BaseViewModel
    {
        TunePlus _tune;

        public BaseAppViewModel(AppViewModel appViewModel)
        {
            AppViewModel = appViewModel ?? (AppViewModel)this;
        }

        public AppViewModel AppViewModel { get; private set; }

        /// <summary>
        /// The one tune of the app, held by the app view model.
        /// </summary>
        public TunePlus Tune
        {
            get { return AppViewModel == this ? _tune : AppViewModel.Tune; }
            protected set { _tune = value; }
        }

        public IInAppNotificationService NotificationService
        {
            get { return DependencyService.Get<IInAppNotificationService>(); }
        }
    }
}
