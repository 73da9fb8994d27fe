using System;
using System.Runtime.CompilerServices;
using _123FormsControls.ViewModels;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
	public class ExtendedEntry : Entry
	{
		private Color _normalColor = Color.Default;

		public static readonly BindableProperty PlaceholderFormatStringProperty = BindableProperty.Create("PlaceholderFormatString", typeof(string), typeof(ExtendedEntry), "#", BindingMode.TwoWay, null, OnPropertyChanged);
		public static readonly BindableProperty FormatStringProperty = BindableProperty.Create("FormatString", typeof(string), typeof(ExtendedEntry), "#", BindingMode.TwoWay, null, OnPropertyChanged);
		/// <summary>
		/// The registered names differ from the property names, so bindings by name must use these
		/// strings.
		/// </summary>
		public static readonly BindableProperty ErrorProperty = BindableProperty.Create("ErrorProperty", typeof(string), typeof(ExtendedEntry), "", BindingMode.TwoWay, null, OnErrorPropertyChanged);
		public static readonly BindableProperty NumericTypeProperty = BindableProperty.Create("NumericTypeProperty", typeof(NumericTypeEnum), typeof(ExtendedEntry), NumericTypeEnum.Unknown, BindingMode.TwoWay, null, OnPropertyChanged);
		public static readonly BindableProperty SelectAllOnFocusProperty = BindableProperty.Create("SelectAllOnFocusProperty", typeof(bool), typeof(ExtendedEntry), false, BindingMode.TwoWay, null, OnPropertyChanged);
		public static readonly BindableProperty IsEditableProperty = BindableProperty.Create("IsEditableProperty", typeof(bool), typeof(ExtendedEntry), true, BindingMode.TwoWay, null, OnPropertyChanged);

		public ExtendedEntry()
		{
			this.Style = SharedStyles.GetStyle(SharedStylesEnum.Entry);
			// These bindings expect an EntryViewModel as BindingContext; with another context they
			// silently resolve to nothing.
			this.SetBinding(PlaceholderProperty, nameof(ViewModel.PlaceHolder));
			this.SetBinding(TextProperty, nameof(ViewModel.Text));
			this.SetBinding(ErrorProperty, nameof(ViewModel.Error));
			this.SetBinding(IsEditableProperty, nameof(ViewModel.IsEnabled));
			this.SetBinding(IsEnabledProperty, nameof(ViewModel.IsEnabled));

			// Update the value as soon as the control changes
			this.Unfocused += (sender, e) =>
			{
				// If we don't have a view model, this will blow up
				if (ViewModel == null ||
				    !ViewModel.UpdateImmediately)
				{
					return;
				}

				ViewModel.UpdateValue(Text);
			};

			// Update the value as soon as the control changes
			this.TextChanged += (sender, e) =>
			{
				// If we don't have a view model, this will blow up
				if (ViewModel == null ||
				    !ViewModel.UpdateImmediately)
				{
					return;
				}

				ViewModel.UpdateValue(Text);
			};

			// Completed pushes the value regardless of UpdateImmediately.
			this.Completed += (s, e) =>
			{
				if (ViewModel == null)
				{
					return;
				}

				ViewModel.UpdateValue(Text);
			};
		}

		public void TriggerUpdate()
		{
			ViewModel?.UpdateValue(Text);
		}

		public string PlaceholderFormatString
		{
			get { return (string)GetValue(PlaceholderFormatStringProperty); }
			set { SetValue(PlaceholderFormatStringProperty, value); }
		}

		public string FormatString
		{
			get { return (string)GetValue(FormatStringProperty); }
			set { SetValue(FormatStringProperty, value); }
		}

		public string Error
		{
			get { return (string)GetValue(ErrorProperty); }
			set { SetValue(ErrorProperty, value); }
		}

		private static void OnErrorPropertyChanged(Object bindable, Object oldValue, Object newValue)
		{
			(bindable as ExtendedEntry)?.UpdateError();
		}

		public NumericTypeEnum NumericType
		{
			get { return (NumericTypeEnum)GetValue(NumericTypeProperty); }
			set { SetValue(NumericTypeProperty, value); }
		}

		public bool SelectAllOnFocus
		{
			get { return (bool)GetValue(SelectAllOnFocusProperty); }
			set { SetValue(SelectAllOnFocusProperty, value); }
		}

		/// <summary>
		/// The first call caches the current TextColor as the normal colour. If that colour is
		/// Color.Default it is never cached and is re-read on each call, except while the error red
		/// shows.
		/// </summary>
		public void UpdateError()
		{
			// If we don't have a normal color, save the default
			if (_normalColor == Color.Default && TextColor != Color.Red)
			{
				_normalColor = TextColor;
			}
			TextColor = string.IsNullOrEmpty(Error) ? _normalColor : Color.Red;
		}

		public bool IsEditable
		{
			get { return (bool)GetValue(IsEditableProperty); }
			set { SetValue(IsEditableProperty, value); }
		}

		private static void OnPropertyChanged(BindableObject bindable, Object oldValue, Object newValue)
		{
		}

		public virtual void OnFocus()
		{
			IsFocusedCustom = true;
		}

		public bool IsFocusedCustom
		{ get; set; }

		/// <summary>
		/// Only pushes after OnFocus set the flag, so a repeated unfocus does not push twice.
		/// </summary>
		public virtual void OnUnfocus()
		{
			if (ViewModel == null ||
				!IsFocusedCustom)
			{
				return;
			}

			ViewModel.UpdateValue(Text);
			IsFocusedCustom = false;
		}

		public event EventHandler<TextChangedEventArgs> TextInputted;

		public void OnTextInput(string text)
		{
			TextInputted?.Invoke(this, new TextChangedEventArgs(string.Empty, text));
		}

		public event EventHandler Tap;

		public void OnTap()
		{
			Tap?.Invoke(this, null);
		}

		/// <summary>
		/// Null whenever BindingContext is not an EntryViewModel; every caller checks for that.
		/// </summary>
		public EntryViewModel ViewModel
		{
			get
			{
				return BindingContext as EntryViewModel;
			}
		}
	}
}
