/*
 * Picks the list cell template for device-list items: DeviceEntryViewCell for device entries, and
 * ActionEntryViewCell for activity entries and any other entry type.
 */
using _123FormsControls.ViewModels;
using _123FormsControls.Views;
using Xamarin.Forms;

namespace _123FormsControls
{
	public class DeviceTemplateSelector : DataTemplateSelector
	{
		readonly DataTemplate activityEntryDataTemplate;
		readonly DataTemplate deviceEntryDataTemplate;

		public DeviceTemplateSelector()
		{
			activityEntryDataTemplate = new DataTemplate(typeof(ActionEntryViewCell));
			deviceEntryDataTemplate = new DataTemplate(typeof(DeviceEntryViewCell));
		}

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			var vm = item as BaseEntryViewModel;
			if (vm == null)
			{
				// Items that are not entry view models, including null, get no template.
				return null;
			}

			if (vm is ActivityEntryViewModel)
			{
				return activityEntryDataTemplate;
			}
			if (vm is DeviceEntryViewModel)
			{
				return deviceEntryDataTemplate;
			}

			// Entry types other than activity or device fall back to the activity cell.
			return activityEntryDataTemplate;
		}
	}
}
