/*
 * Stacks field views vertically with FieldSeparatorView dividers, filled either by hand through
 * AddItem and RemoveItem or from an ItemsSource rendered through ItemDataTemplate. Replacing the
 * source detaches the change handler from the old collection, attaches it to the new one if that
 * one is observable, and rebuilds. Any later collection change or template change rebuilds the
 * whole list from scratch, discarding every child, hand-added ones included.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
	public class FieldLayout : StackLayout
	{
		/// <summary>
		/// Only PopulateItems reads this; AddItem uses its own parameter instead.
		/// </summary>
		public bool AddSeparator { get; set; } = true;

		public FieldLayout()
		{
			Spacing = 10;
			Padding = new Thickness(5, 0, 10, 10);
		}

		public void AddItem(View item, bool addSeparator = true)
		{
			// Separators go between items, so the first item gets none: adding A, B and C gives A,
			// sep, B, sep, C.
			if (addSeparator && Children.Count > 0)
			{
				Children.Add(new FieldSeparatorView());
			}
			Children.Add(item);
		}

		public void RemoveItem(View item)
		{
			var index = Children.IndexOf(item);
			if (index == -1)
			{
				return;
			}
			Children.RemoveAt(index);
			// Also removes the separator that follows the item: with A, sep, B, removing A leaves
			// sep at index 0, which is removed too, leaving B.
			if (Children.Count > index && Children[index] is FieldSeparatorView)
			{
				Children.RemoveAt(index);
			}
		}

		public void Clear()
		{
			Children.Clear();
		}

		#region ItemSource
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
			nameof(ItemsSource), typeof(IEnumerable), typeof(FieldLayout), default(IEnumerable), BindingMode.TwoWay, null, OnItemsSourcePropertyChanged, OnItemsSourcePropertyChanging);

		public IEnumerable ItemsSource
		{
			get
			{
				return (IEnumerable)GetValue(ItemsSourceProperty);
			}
			set
			{
				SetValue(ItemsSourceProperty, value);
			}
		}

		static void OnItemsSourcePropertyChanging(BindableObject bindable, object oldvalue, object newvalue)
		{
			((FieldLayout)bindable).OnItemsSourceChanging();
		}

		/// <summary>
		/// Runs before the new value is stored, so ItemsSource still holds the old collection here,
		/// and the handler is detached from it.
		/// </summary>
		public void OnItemsSourceChanging()
		{
			if (ItemsSource != null)
			{
				var observable = ItemsSource as INotifyCollectionChanged;
				if (observable != null)
				{
					observable.CollectionChanged  -= ItemsSourceCollectionChanged;
				}
			}
		}

		//ItemSource changed
		static void OnItemsSourcePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			((FieldLayout)bindable).OnItemsSourceCollectionChanged();
		}

		/// <summary>
		/// Every source fills the layout, and a null source empties it; only observable collections
		/// also refill it when they change.
		/// </summary>
		public void OnItemsSourceCollectionChanged()
		{
			if (ItemsSource != null)
			{
				// subscribe to the INotifyCollection event and repopulate the items
				var observable = ItemsSource as INotifyCollectionChanged;
				if (observable != null)
				{
					observable.CollectionChanged += ItemsSourceCollectionChanged;
				}
			}
			PopulateItems();
		}

		void ItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			PopulateItems();
		}
		#endregion

		#region ItemTemplate

		public static readonly BindableProperty ItemDataTemplateProperty = BindableProperty.Create(
			nameof(ItemDataTemplate), typeof(DataTemplate), typeof(FieldLayout), default(DataTemplate), BindingMode.TwoWay, null, OnItemDataTemplatePropertyChanged);

		static void OnItemDataTemplatePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			((FieldLayout)bindable).PopulateItems();
		}

		public DataTemplate ItemDataTemplate
		{
			get { return (DataTemplate)GetValue(ItemDataTemplateProperty); }
			set { SetValue(ItemDataTemplateProperty, value); }
		}

		#endregion

		//Populate items of the StackLayout with the ItemSource
		public void PopulateItems()
		{
			// clear the list
			Clear();
			if (ItemsSource == null)
			{
				return;
			}
			if (ItemDataTemplate == null)
			{
				// The items are built when the template is set.
				return;
			}
			// Each item gets its own template instance, with the item as its BindingContext, and
			// content that is not a View is skipped. With AddSeparator on, a separator follows
			// every item, including the last, unlike AddItem.
			foreach (var item in ItemsSource)
			{
				var cell = ItemDataTemplate.CreateContent() as View;
				if (cell != null)
				{
					cell.BindingContext = item;
					Children.Add(cell);
					if (AddSeparator)
					{
						Children.Add(new FieldSeparatorView());
					}
				}
			}
		}
	}
}
