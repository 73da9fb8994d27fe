/*
 * Entry cell with a Switch in column 2. Toggling runs the view model's ToggledCommand with the new
 * state, and the switch and cell bind to Toggled and IsEnabled.
 */
using Xamarin.Forms;
using _123FormsControls.ViewModels;
using _123Helpers;

namespace _123FormsControls.Views
{
	public class BooleanEntryViewCell : BaseEntryViewCell
	{
		Switch _switch;

		SystemLog _log = new SystemLog(typeof(BooleanEntryViewCell));

		public BooleanEntryViewCell()
		{			
			_switch = new Switch
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			// Fires whenever IsToggled changes, including through the Toggled binding.
			_switch.Toggled += (sender, e) => 
			{
				if (BindingContext != null) {
					BooleanEntryViewModel vm = BindingContext as BooleanEntryViewModel;

					if (vm == null) {
						return;
					}

					// A null ToggledCommand is skipped.
					vm.ToggledCommand?.Execute(e.Value);
				}
			};
				
			BindingContextChanged += (sender, e) =>
			{						
				// Bindings are added only for a BooleanEntryViewModel context.
				if ((BindingContext is BooleanEntryViewModel) == false || _switch == null) {
					return;
				}

				_switch.SetBinding(Switch.IsToggledProperty, "Toggled");
				this.SetBinding(Cell.IsEnabledProperty, "IsEnabled");
			};

			var layout = CreateLayout(1);
			layout.Children.Add(_switch, 2, 0);

			View = layout;
		}
	}
}
