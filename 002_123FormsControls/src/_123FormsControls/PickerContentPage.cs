/*
 * Lists the options of a SingleListOptionEntryViewModel and marks the one equal to SelectedOption.
 * On selection it reports the chosen title to the view model and pops itself from the main page's
 * navigation stack.
 */
using System.Collections.Generic;
using _123FormsControls.ViewModels;
using _123FormsControls.Views;
using Xamarin.Forms;

namespace _123FormsControls
{
	public class PickerContentPage : BaseContentPage<SingleListOptionEntryViewModel>
	{
		public PickerContentPage(SingleListOptionEntryViewModel vm)
		{
			Title = vm.DialogTitle;
			// Going back through this button leaves without reporting a selection.
			NavigationPage.SetBackButtonTitle(this, "Cancel");
			
			var listView = new ListView(ListViewCachingStrategy.RecycleElement)
			               {
			                   Style = SharedStyles.GetStyle(SharedStylesEnum.SettingList),
			                   ItemTemplate = new DataTemplate(typeof(SingleOptionViewCell))
			               };

			var source = new List<SingleOptionViewModel>();
			foreach (var item in vm.Options)
			{
				var option = new SingleOptionViewModel();
				option.Title = item;
				// Matching is by string equality, so every option equal to SelectedOption is
				// marked.
				option.Selected = vm.SelectedOption == item;
				source.Add(option);
			}

			listView.ItemsSource = source;
			listView.ItemSelected += (sender, e) =>
			{
				vm.InvokeSelectedEvent(((SingleOptionViewModel)e.SelectedItem).Title);
				Application.Current.MainPage.Navigation.PopAsync();
			};

			Content = listView;
		}
	}
}
