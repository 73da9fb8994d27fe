using Xamarin.Forms;

namespace _123FormsControls.ViewModels
{
	/// <summary>
	/// Settings row that runs its command when tapped.
	/// </summary>
	public class ActionEntryViewModel : BaseEntryViewModel
	{
		public Command Command { get; set; }

		public override void OnTapped()
		{
			base.OnTapped();
			Command?.Execute(null);
		}
	}
}
