/*
 * Maps each settings-row view model to its view cell template by runtime type, and throws for null
 * items or entry types it does not handle.
 */
using System;
using Xamarin.Forms;
using _123FormsControls.ViewModels;
using _123FormsControls.Views;

namespace _123FormsControls
{
	public class SettingsTemplateSelector : DataTemplateSelector
	{
		readonly DataTemplate actionEntryDataTemplate;
		readonly DataTemplate booleanEntryDataTemplate;
		readonly DataTemplate integerEntryDataTemplate;
		readonly DataTemplate segmentEntryDataTemplate;
		readonly DataTemplate deviceEntryDataTemplate;
		readonly DataTemplate singleListOptionEntryDataTemplate;

		public SettingsTemplateSelector()
		{
			actionEntryDataTemplate = new DataTemplate(typeof(ActionEntryViewCell));
			booleanEntryDataTemplate = new DataTemplate(typeof(BooleanEntryViewCell));
			integerEntryDataTemplate = new DataTemplate(typeof(IntegerEntryViewCell));
			segmentEntryDataTemplate = new DataTemplate(typeof(SegmentEntryViewCell));
			singleListOptionEntryDataTemplate = new DataTemplate(typeof(SingleListOptionEntryViewCell));
		}

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			if (item == null)
			{
				// A null item throws here, unlike the device selector, which returns null.
				throw new Exception("Item is null");
			}

			var entryItemViewModel = item as BaseEntryViewModel;
			if (entryItemViewModel == null)
			{
				// Objects that are not entry view models get no template.
				return null;
			}

			// Checks run in order and the first match wins, so a type that derives from several of
			// these gets the earliest listed template.
			if (entryItemViewModel is ActionEntryViewModel)
			{
				return actionEntryDataTemplate;
			}
			if (entryItemViewModel is SingleListOptionEntryViewModel)
			{
				return singleListOptionEntryDataTemplate;
			}
			if (entryItemViewModel is BooleanEntryViewModel)
			{
				return booleanEntryDataTemplate;
			}
			if (entryItemViewModel is IntegerEntryViewModel)
			{
				return integerEntryDataTemplate;
			}
			if (entryItemViewModel is SegmentEntryViewModel)
			{
				return segmentEntryDataTemplate;
			}

			// Any other entry type throws, so a new entry view model needs its own branch here.
			throw new Exception("No template found for item: " + item);
		}
	}
}
