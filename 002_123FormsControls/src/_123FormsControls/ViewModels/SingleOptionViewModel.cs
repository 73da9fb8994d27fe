/*
 * Entry view model adding nothing to BaseEntryViewModel.
 */
using Xamarin.Forms;

namespace _123FormsControls.ViewModels
{
	public class SingleOptionViewModel : BaseEntryViewModel
	{
		public SingleOptionViewModel()
		{
		}
	}
}
