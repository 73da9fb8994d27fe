/*
 * Option row whose tap opens a PickerContentPage for itself; SelectedOption is also copied into
 * SubTitle.
 */
using System.Collections.Generic;
using _123FormsControls.Views;
using Xamarin.Forms;

namespace _123FormsControls.ViewModels
{
	public class SingleListOptionEntryViewModel : BaseEntryViewModel
	{
		string _selectedOption;

		public SingleListOptionEntryViewModel()
		{ 
		}
		
		public string SelectedOption 
		{
			get
			{
				return _selectedOption;
			}
			set
			{
				// The notification is raised on every set, changed or not.
				_selectedOption = value;
				SubTitle = value;

				RaisePropertyChanged("SelectedOption");
			}
		}

		public string DialogTitle { get; set; }

		public List<string> Options { get; set; }

		public virtual void InvokeSelectedEvent(string newValue)
		{			
		}

		public override async void OnTapped()
		{
			base.OnTapped();

			// Pushing needs MainPage to support navigation, such as a NavigationPage.
			Application.Current.MainPage.Navigation.PushAsync(new PickerContentPage(this));
		}
	}
}
