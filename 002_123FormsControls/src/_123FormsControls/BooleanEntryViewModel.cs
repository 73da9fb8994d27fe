/*
 * Settings-row view model for an on/off value whose subtitle shows ToggledTitle or UnToggledTitle;
 * tapping runs ToggledCommand with the inverted state.
 */
#region

using _123FormsControls.ViewModels;
using Xamarin.Forms;

#endregion

namespace _123FormsControls
{
	public class BooleanEntryViewModel : BaseEntryViewModel
	{
		private bool _toggled;

		public Command<bool> ToggledCommand { get; set; }

		public string UnToggledTitle { get; set; }

		public string ToggledTitle { get; set; }

		public bool Toggled
		{
			get { return _toggled; }
			set
			{
				RaiseAndSetIfChanged(() => Toggled, ref _toggled, value);
				// The subtitle is refreshed on every set, even when the value is unchanged.
				SubTitle = _toggled ? ToggledTitle : UnToggledTitle;
			}
		}

		public override void OnTapped()
		{
			base.OnTapped();
			// Toggled is not changed here; the command receives the requested value and decides.
			ToggledCommand?.Execute(!Toggled);
		}
	}
}
