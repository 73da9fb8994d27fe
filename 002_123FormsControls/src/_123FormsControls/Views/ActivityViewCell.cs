/*
 * Adds a running activity indicator to a title-style DefaultViewCell and drives it from the
 * bindable IsActive flag. Each change of IsActive calls UpdateUi, which starts and shows the
 * indicator when true and stops and hides it when false, but only after the base cell reports it
 * is initialized.
 */
using Xamarin.Forms;
using _123Helpers;

namespace _123FormsControls.Views
{
	public class ActivityViewCell : DefaultViewCell
	{
		ActivityIndicator _activeIndicator;
        SystemLog _log = new SystemLog(typeof(ActivityViewCell));

        public ActivityViewCell() : base(DefaultViewCellStyle.Title)
		{

		}

		protected override void InitializeComponent()
		{
			base.InitializeComponent();

			_activeIndicator = new ActivityIndicator
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Color = Device.OnPlatform(Color.Default, SharedStyles.AccentColor, Color.Default)
			};

			_layout.Children.Add(_activeIndicator, 3, 0);
		}

		public bool IsActive
		{
			get { return (bool)GetValue(IsActiveProperty); }
			set { SetValue(IsActiveProperty, value); }
		}

		public static readonly BindableProperty IsActiveProperty = BindableProperty.Create<ActivityViewCell, bool>(p => p.IsActive, false, BindingMode.OneWay, null, OnIsActiveViewPropertyChanged, null, null, null);
		private static void OnIsActiveViewPropertyChanged(BindableObject bindable, bool oldValue, bool newValue)
		{
			var source = bindable as ActivityViewCell;
			if (source == null)
				return;

			source.UpdateUi();
		}

		protected override void UpdateUi()
		{
			base.UpdateUi();

			// The indicator is null until InitializeComponent runs, so property changes that
			// arrive earlier must stop here.
			if (!IsInitialized)
				return;
		
            _activeIndicator.IsRunning = IsActive;
            _activeIndicator.IsVisible = IsActive;
        }
    }
}
