/*
 * Adds a two-way bindable TabBarHidden flag to a tabbed page, defaulting to false; this class
 * itself changes no layout from it.
 */
using Xamarin.Forms;

namespace _123FormsControls
{
	public class HideableTabbedPage : TabbedPage
	{
		public static readonly BindableProperty TabBarHiddenProperty = BindableProperty.Create(nameof(TabBarHidden), typeof(bool), typeof(HideableTabbedPage), false, BindingMode.TwoWay);

		public bool TabBarHidden
		{
			get
			{
				return (bool) GetValue(TabBarHiddenProperty);
			}
			set
			{
				SetValue(TabBarHiddenProperty, value);
			}
		}
	}
}
