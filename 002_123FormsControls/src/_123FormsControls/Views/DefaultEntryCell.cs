/*
 * Builds a title-style cell with an ExtendedEntry in column 2 and a unit label in column 3. Almost
 * every bindable property shares one change callback that calls UpdateUi, which copies all values
 * onto the child views once they exist. Error has its own callback that only recolors the entry
 * text. When the user completes the entry, its text is written back through UpdateValue and then
 * Completed is raised.
 */
using System;
using Xamarin.Forms;
using System.Linq.Expressions;
using _123Helpers;

namespace _123FormsControls.Views
{
	public class DefaultEntryCell : DefaultViewCell
	{
        static SystemLog _log = new SystemLog(typeof(DefaultEntryCell));

        /// <summary>
        /// Text and Placeholder bind TwoWay by default, so text written back in UpdateValue flows
        /// out to the bound source.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(DefaultEntryCell), null, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnPropertyChanged), null, null, null);
		public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(DefaultEntryCell), null, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnPropertyChanged), null, null, null);
		public static readonly BindableProperty KeyboardProperty = BindableProperty.Create("Keyboard", typeof(Keyboard), typeof(DefaultEntryCell), Keyboard.Default, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnPropertyChanged), null, null, null);
		public static readonly BindableProperty XAlignProperty = BindableProperty.Create("XAlign", typeof(TextAlignment), typeof(DefaultEntryCell), TextAlignment.Start, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnPropertyChanged), null, null, null);
		public static readonly BindableProperty PlaceholderFormatStringProperty = BindableProperty.Create("PlaceholderFormatString", typeof(string), typeof(DefaultEntryCell), "#", BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnPropertyChanged), null, null, null);
		public static readonly BindableProperty FormatStringProperty = BindableProperty.Create("FormatString", typeof(string), typeof(DefaultEntryCell), "#", BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnPropertyChanged), null, null, null);
		/// <summary>
		/// Error uses its own callback, so an error change only recolors the entry instead of
		/// running a full refresh.
		/// </summary>
		public static readonly BindableProperty ErrorProperty = BindableProperty.Create<DefaultEntryCell, string>(p => p.Error, null, BindingMode.OneWay, null, OnErrorPropertyChanged, null, null, null);
        /// <summary>
        /// DivideBy defaults to 1.
        /// </summary>
        public static readonly BindableProperty DivideByProperty = BindableProperty.Create("DivideBy", typeof(int), typeof(DefaultEntryCell), 1, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnPropertyChanged), null, null, null);
        public static readonly BindableProperty UnitProperty = BindableProperty.Create("Unit", typeof(string), typeof(DefaultEntryCell), string.Empty, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnPropertyChanged), null, null, null);
		public static readonly BindableProperty UnitMeasureProperty = BindableProperty.Create("UnitMeasure", typeof(string), typeof(DefaultEntryCell), string.Empty, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnPropertyChanged), null, null, null);
		public static readonly BindableProperty IsEditableProperty = BindableProperty.Create("IsEditable", typeof(bool), typeof(DefaultEntryCell), true, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnPropertyChanged), null, null, null);

        protected ExtendedEntry _entry;
		protected Label _unitLabel;
		protected Label _unitMeasureLabel;
		protected AbsoluteLayout _unitLayout;

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			// Clearing the text also clears Error, so an emptied field stops showing red. This
			// runs only when the CLR setter is used. A value that arrives through a binding goes
			// straight to SetValue and skips it.
			set
			{
				SetValue(TextProperty, value);

				if (string.IsNullOrEmpty(Text))
					Error = string.Empty;
			}
		}
		public string Placeholder
		{
			get { return (string)GetValue(PlaceholderProperty); }
			set { SetValue(PlaceholderProperty, value); }
		}
		public Keyboard Keyboard
		{
			get { return (Keyboard)GetValue(KeyboardProperty); }
			set { SetValue(KeyboardProperty, value); }
		}
		public TextAlignment XAlign
		{
			get { return (TextAlignment)GetValue(XAlignProperty); }
			set { SetValue(XAlignProperty, value); }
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

		#region ErrorProperty
		private static void OnErrorPropertyChanged(BindableObject bindable, string oldValue, string newValue)
		{
			var source = bindable as DefaultEntryCell;
			if (source == null)
				return;

			source.UpdateError();
		}

		private void UpdateError()
		{
			if (!IsInitialized)
				return;

			// Text is red when Error holds any text and LabelColor otherwise. UpdateUi repeats
			// this rule so that a full refresh keeps the error color.
			_entry.TextColor = string.IsNullOrEmpty(Error) ? LabelColor : Color.Red;
		}
		#endregion
		public int DivideBy
		{
			get { return (int)GetValue(DivideByProperty); }
			set { SetValue(DivideByProperty, value); }
		}
		public string Unit
		{
			get { return (string)GetValue(UnitProperty); }
			set { SetValue(UnitProperty, value); }
		}
		public string UnitMeasure
		{
			get { return (string)GetValue(UnitMeasureProperty); }
			set { SetValue(UnitMeasureProperty, value); }
		}
		public bool IsEditable
		{
			get { return (bool)GetValue(IsEditableProperty); }
			set { SetValue(IsEditableProperty, value); }
		}

		#region Events
		public event EventHandler Completed;
		internal void OnCompleted()
		{
			if (Completed != null)
				Completed(this, EventArgs.Empty);
		}
		public event EventHandler Tap;
		internal void OnTap()
		{
			if (Tap != null)
				Tap(this, EventArgs.Empty);
		}
		#endregion
		/// <summary>
		/// This is the shared object-typed callback for every property except Error; any change
		/// refreshes the whole cell.
		/// </summary>
		private static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var source = bindable as DefaultEntryCell;
			if (source == null)
				return;

			source.UpdateUi();
		}

		#region Construction
        public DefaultEntryCell() : base(DefaultViewCellStyle.Title)
		{
        
		}

        /// <summary>
        /// The unit label and a transparent measure label sit in one AbsoluteLayout and fill the
        /// same rectangle. The hidden UnitMeasure text therefore sizes the auto-width column 3, and
        /// the visible Unit text is drawn over it. Columns 1 and 2 split star space 0.5 to 0.35,
        /// which is 10 to 7. Completing the entry writes its text through UpdateValue before
        /// raising Completed, so handlers see the updated Text.
        /// </summary>
        protected override void InitializeComponent()
        {
            base.InitializeComponent();

            _entry = new ExtendedEntry
            {
                TextColor = Device.OnPlatform(Color.White, Color.White, Color.White),
            };

            _unitLabel = new Label
            {
                Font = Font.SystemFontOfSize(NamedSize.Medium),
                VerticalOptions = LayoutOptions.End,
                TextColor = LabelColor
            };

            _unitMeasureLabel = new Label
            {
                Font = Font.SystemFontOfSize(NamedSize.Medium),
                VerticalOptions = LayoutOptions.End,
                TextColor = Color.Transparent
            };

            _layout.ColumnDefinitions[1].Width = new GridLength(.5, GridUnitType.Star);

            _layout.ColumnDefinitions[2].Width = new GridLength(.35, GridUnitType.Star);

            _layout.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Auto);

            _unitLayout = new AbsoluteLayout() {VerticalOptions = LayoutOptions.Center};
            _unitLayout.Children.Add(_unitMeasureLabel, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            _unitLayout.Children.Add(_unitLabel, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            if (BaseApp.ShowLayout)
                _unitLayout.BackgroundColor = Color.Olive;

            _layout.Children.Add(_entry, 2, 0);
            _layout.Children.Add(_unitLayout, 3, 0);


            // This should manage empty string textbox
            _entry.TextInputted += (sender, args) =>
            {
                if (string.IsNullOrEmpty(args.NewTextValue))
                    Error = string.Empty;
            };

            _entry.Completed += (sender, e) =>
            {
                UpdateValue(_entry.Text);
                OnCompleted();
            };
        }

		#endregion
		/// <summary>
		/// Input goes through the Text setter, so empty input also clears Error. Subclasses can
		/// override this to transform the input before storing it.
		/// </summary>
		public virtual void UpdateValue(string input)
		{
			Text = input;  
		}
        /// <summary>
        /// Setting this also calls UpdateUi, so the inner entry's enabled state follows the cell.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return base.IsEnabled;
            }
            set
            {
                base.IsEnabled = value;
                UpdateUi();
            }
        }

        /// <summary>
        /// Entry and labels are null before InitializeComponent, hence the initialization guard.
        /// Every call copies all properties again, including Text, onto the entry.
        /// </summary>
        protected override void UpdateUi()
		{
			base.UpdateUi();

			if (!IsInitialized)
				return;

			_entry.Keyboard = Keyboard;
			_entry.Text = Text;
			_entry.Placeholder = Placeholder;
			_entry.IsEnabled = IsEnabled;
			_entry.IsEditable = IsEditable;
			_entry.TextColor = string.IsNullOrEmpty(Error) ? LabelColor : Color.Red;
			_unitLabel.Text = Unit;
			_unitLabel.TextColor = LabelColor;
			_unitMeasureLabel.Text = UnitMeasure;
		}

        /// <summary>
        /// This is an empty virtual hook that subclasses can override.
        /// </summary>
        public virtual void UpdateText()
        {

        }
	}
}
