/*
 * Generic page base that pairs a ContentPage with a view model of type T and chooses between
 * portrait and landscape content. The view model's PropertyChanged is hooked while the page has a
 * parent and unhooked when the page is removed. Each change is passed to subclasses on the main
 * thread as a property name. Setting either content view, or reporting a new orientation, calls
 * SetContent to pick what is shown. Helpers build styled card labels, frames and single-column
 * grids.
 */
using System;
using System.ComponentModel;
using _123Helpers;
using _123FormsControls.ViewModels;
using Xamarin.Forms;

namespace _123FormsControls
{
	public class BaseContentPage<T> : ContentPage where T : BaseViewModel
	{
		private T _viewModel;
		protected ContentView _contentView;
		private View _portraitContent;
		private View _landscapeContent;
		private bool _showNavigationBar = true;

		public BaseContentPage()
		{
			Style = SharedStyles.GetStyle(SharedStylesEnum.ContentPage);

			// Device.OnPlatform takes its values in iOS, Android, WinPhone order, so only iOS gets
			// a 20-unit top padding.
			Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();

			// ViewModel must be set before the page gets a parent, because setting it later does
			// not subscribe to its changes.
			if (Parent != null && ViewModel != null)
			{
				ViewModel.PropertyChanged += OnViewModelPropertyChanged;
			}

			if (Parent == null && ViewModel != null)
			{
				ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
			}
		}

		/// <summary>
		/// Clears BindingContext only when it implements IDisposable and has been disposed.
		/// </summary>
		protected void DisposeBindingContext()
		{
			var disposable = BindingContext as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
				BindingContext = null;
			}
		}

		~BaseContentPage()
		{
			DisposeBindingContext();
		}

		public T ViewModel
		{
			get { return _viewModel; }
			set
			{
				_viewModel = value;
				// Runs on every assignment, including the same value or null.
				OnViewModelChanged(value);
			}
		}

		protected virtual void OnViewModelChanged(T vm)
		{
		}

		protected virtual void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// Make sure we're always on the main thread
			Device.BeginInvokeOnMainThread(() =>
			{
				OnViewModelPropertyChanged(propertyChangedEventArgs.PropertyName);
			});
		}

		protected virtual void OnViewModelPropertyChanged(string propertyName)
		{
		}

		public View PortraitContent
		{
			get { return _portraitContent; }
			set
			{
				// The reference-equality check skips change events and a content swap when the
				// same view is set again.
				if (_portraitContent == value)
				{
					return;
				}
				OnPropertyChanging("PortraitContent");
				_portraitContent = value;
				OnPropertyChanged("PortraitContent");

				SetContent();
			}
		}

		public View LandscapeContent
		{
			get { return _landscapeContent; }
			set
			{
				if (_landscapeContent == value)
				{
					return;
				}
				OnPropertyChanging("LandscapeContent");
				_landscapeContent = value;
				OnPropertyChanged("LandscapeContent");

				SetContent();
			}
		}

		public bool ShowNavigationBar
		{
			get { return _showNavigationBar; }
			set
			{
				if (_showNavigationBar == value)
				{
					return;
				}
				OnPropertyChanging("ShowNavigationBar");
				_showNavigationBar = value;
				OnPropertyChanged("ShowNavigationBar");
			}
		}

		private void SetContent()
		{
			// With both views null, Content is left as it is. With only one view set, that view is
			// shown regardless of orientation. With both set, Orientation decides, so Landscape
			// shows _landscapeContent and any other value shows _portraitContent.
			if (_portraitContent != null || _landscapeContent != null)
			{
				if (_portraitContent != null && _landscapeContent == null)
				{
					Content = _portraitContent;
				}
				else if (_portraitContent == null && _landscapeContent != null)
				{
					Content = _landscapeContent;
				}
				else
				{
					Content = Orientation == OrientationEnum.Landscape ? _landscapeContent : _portraitContent;
				}
			}
		}

		protected OrientationEnum Orientation { get; set; }

		public virtual void OnOrientationChanging()
		{
		}

		public virtual void OnOrientationChanged(OrientationEnum orientation)
		{
			// A repeated orientation returns early, so Content is not reassigned.
			if (Orientation == orientation)
			{
				return;
			}
			Orientation = orientation;

			SetContent();
		}

		public virtual void WillAppear()
		{
			// Calls the page's own appearing hook directly, so overrides of OnAppearing run here
			// as well.
			OnAppearing();
		}

		public virtual void WillDisappear()
		{
			OnDisappearing();
		}

		protected Label GetCardTitleLabel(string title)
		{
			return new Label { Text = title, Style = SharedStyles.GetStyle(SharedStylesEnum.CardTitle) };
		}

		protected Grid GetFrameGrid(int noRows)
		{
			var grid = new Grid { ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, VerticalOptions = LayoutOptions.FillAndExpand };
			// noRows = 3 yields three auto-height rows in one star-width column.
			for (var i = 0; i < noRows; i++)
			{
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			}

			return grid;
		}

		protected Frame GetFrame(Layout<View> view)
		{
			return new Frame { Style = SharedStyles.GetStyle(SharedStylesEnum.Frame), Content = view };
		}
	}
}
