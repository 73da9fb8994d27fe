/*
 * Builds a list cell from a row grid that holds a platform-specific icon view and a stack of title
 * and subtitle labels, and keeps those views in step with the cell's properties. The constructor
 * stores the style and runs InitializeCell. InitializeCell calls the overridable
 * InitializeComponent to create the views, marks the cell initialized and makes the first UpdateUi
 * pass. Property-changed callbacks, the IsEnabled and IsRealEnabled setters and SetupCell all go
 * through UpdateUi. A tap, or Selected becoming true, goes to the overridable OnTapped.
 */
using System;

using Xamarin.Forms;

using _123Helpers;
using System.Linq;

namespace _123FormsControls.Views
{
	/// <summary>
	/// Cell with an icon, a title and an optional subtitle. Every bindable property funnels into
	/// UpdateUi, which does nothing until InitializeCell has built the views.
	/// </summary>
	public class DefaultViewCell : ViewCell
	{
		/// <summary>
		/// Shared by every instance, and overwritten by each InitializeComponent call before the
		/// labels read it. Device.OnPlatform takes the iOS, Android and Windows Phone values in
		/// that order, so Android gets #F0F0F0 and the other platforms get white.
		/// </summary>
		public static Color LabelColor { get; set; }

		public static readonly BindableProperty IconProperty = BindableProperty.Create("Icon", typeof(string), typeof(DefaultViewCell), string.Empty,
			propertyChanged: OnPropertyChanged);
		
		public static readonly BindableProperty IconSizeProperty = BindableProperty.Create("IconSize", typeof(double), typeof(DefaultViewCell), 24d, 
			propertyChanged: OnPropertyChanged);
		
		public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(DefaultViewCell), string.Empty, 
			propertyChanged: OnPropertyChanged);
		
		public static readonly BindableProperty TitleColorProperty = BindableProperty.Create("TitleColor", typeof(Color), typeof(DefaultViewCell), Color.Default, 
			propertyChanged: OnPropertyChanged);
		
		public static readonly BindableProperty SubTitleProperty = BindableProperty.Create("SubTitle", typeof(string), typeof(DefaultViewCell), string.Empty, 
			propertyChanged: OnPropertyChanged);
		
		/// <summary>
		/// Selected has its own callback: it calls OnTapped only when the new value is true, and it
		/// never calls UpdateUi.
		/// </summary>
		public static readonly BindableProperty SelectedProperty = BindableProperty.Create("Selected", typeof(bool), typeof(DefaultViewCell), false,
			propertyChanged: OnSelectedPropertyChanged);
		
		public static readonly BindableProperty AccessoryProperty = BindableProperty.Create("Accessory", typeof(DefaultViewCellAccessoryOptions), typeof(DefaultViewCell), DefaultViewCellAccessoryOptions.Off, 
			propertyChanged: OnPropertyChanged);

		private Label _titleLabel;
		private Label _subTitleLabel;
		private Switch _checkMark;


        /// <summary>
        /// InitializeComponent is virtual and runs from this constructor, so an override executes
        /// before a subclass's own constructor body.
        /// </summary>
        public DefaultViewCell(DefaultViewCellStyle style) : base()
		{
			Height = 50;

			Style = style;
			
			InitializeCell();
		}

		protected Grid _layout;

		private StackLayout _labelsLayout;
		private AbsoluteLayout _iconLayout;
		SystemLog _log = new SystemLog (typeof(DefaultViewCell));

		/// <summary>
		/// Android shows the icon as font glyph text in a FontLabel, and other platforms load it as
		/// an Image source. Only one of IconLabel and IconImage is created here, and UpdateUi picks
		/// the same branch by Device.OS. The (0,0,1,1) rectangle with AbsoluteLayoutFlags.All
		/// stretches the icon over the whole icon layout. The subtitle label is created here but is
		/// not put in the stack.
		/// </summary>
		protected virtual void InitializeComponent()
		{
			LabelColor = Device.OnPlatform (Color.White, Color.FromHex ("#F0F0F0"), Color.White);

			if (Device.OS == TargetPlatform.Android) {
				IconLabel = new FontLabel {
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					FontFamily = BaseApp.IconFont,
					FontSize = BaseApp.IconSize,
					TextColor = SharedStyles.IconColor
				};
			} else {
				IconImage = new Image {
					Aspect = Aspect.AspectFit,
					HorizontalOptions = LayoutOptions.Center
				};
			}

			_iconLayout = new AbsoluteLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = Device.OnPlatform(0,0,0)
			};

			if (Device.OS == TargetPlatform.Android) {
				_iconLayout.Children.Add (IconLabel, new Rectangle (0, 0, 1, 1), AbsoluteLayoutFlags.All);
			} else {
				_iconLayout.Children.Add (IconImage, new Rectangle (0, 0, 1, 1), AbsoluteLayoutFlags.All);
			}

			_titleLabel = new Label {
				Font = Font.SystemFontOfSize (NamedSize.Medium),
				TextColor = LabelColor
			};

			if (BaseApp.ShowLayout)
				_titleLabel.BackgroundColor = Color.Lime;

			_subTitleLabel = new Label {
				Font = Font.SystemFontOfSize (NamedSize.Small),
				TextColor = LabelColor
			};

			if (BaseApp.ShowLayout)
				_subTitleLabel.BackgroundColor = Color.Green;

			_layout = new FastAbsoluteLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnSpacing = 5,
				Padding = 5,
				RowSpacing = Device.OnPlatform(0,0,0)
			};

			_layout.RowDefinitions.Add( new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)});
			_layout.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto)});
			_layout.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)});
			_layout.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto)});
			_layout.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto)});

			_labelsLayout = new StackLayout {
				VerticalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Vertical,
				Children = 
				{
					_titleLabel
				}
			};

			if (BaseApp.ShowLayout)
				_labelsLayout.BackgroundColor = Color.Purple;

			_layout.Children.Add (_iconLayout, 0, 0);
			_layout.Children.Add (_labelsLayout, 1, 0);

			Tapped += (sender, e) => {
				OnTapped();
			};

			View = _layout;
		}

		public virtual void OnTapped()
		{
		}

		/// <summary>
		/// Set to 1 when enabled and 0.3 when disabled; only the Image branch reads it.
		/// </summary>
		double _currentOpacity;
		protected virtual void UpdateUi()
		{
			if (!IsInitialized)
				return;
			
			_currentOpacity = IsEnabled ? 1 : 0.3;

			if (Device.OS == TargetPlatform.Android) {
				IconLabel.Text = Icon;
				IconLabel.FontSize = IconSize;
				IconLabel.TextColor = IsEnabled ? SharedStyles.IconColor : SharedStyles.DisabledIconColor;
			} else {
				IconImage.Source = Icon;
				// Opacity is written only when it differs by more than 0.1, so repeated passes in
				// the same state do not reassign it.
				if (Math.Abs (IconImage.Opacity - _currentOpacity) > 0.1) {
					IconImage.Opacity = _currentOpacity;
				}
			}

			if (_titleLabel.Text != Title)
				_titleLabel.Text = Title;

			// The subtitle label joins the stack the first time SubTitle is non-empty. If SubTitle
			// is later cleared, the label stays in the stack with empty text.
			if (_subTitleLabel.Text != SubTitle) {
				_subTitleLabel.Text = SubTitle;
				if (!string.IsNullOrEmpty (SubTitle)) {
					if (!_labelsLayout.Children.Contains (_subTitleLabel)) {
						_labelsLayout.Children.Add (_subTitleLabel);
					}
				}
			}
		}

		bool _realEnabled = true;

		/// <summary>
		/// Hides the base IsEnabled. An exception from the base setter is swallowed, so
		/// IsRealEnabled and the views are still updated. UpdateUi runs twice per set, once through
		/// IsRealEnabled and once here.
		/// </summary>
		public new bool IsEnabled {
			get { 
				return base.IsEnabled;
			}
			set {
				try {
					base.IsEnabled = value;
				} catch (Exception) {

				}
				IsRealEnabled = value;
				UpdateUi ();
			}
		}

		public bool IsRealEnabled {
			get { 
				return _realEnabled;
			}
			set {
				_realEnabled = value;
				UpdateUi ();
			}
		}

		public new DefaultViewCellStyle Style
		{
			get;
			private set;
		}

		public Image IconImage
		{
			get;
			private set;
		}

		public FontLabel IconLabel
		{
			get;
			private set;
		}

		public string Icon
		{
			get
			{
				return (string)GetValue(IconProperty);
			}
			set
			{
				SetValue(IconProperty, value);
			}
		}

		public double IconSize
		{
			get
			{
				return (double)GetValue(IconSizeProperty);
			}
			set
			{
				SetValue(IconSizeProperty, value);
			}
		}

		public string Title
		{
			get
			{
				return (string)GetValue(TitleProperty);
			}
			set
			{
				SetValue(TitleProperty, value);
			}
		}

		public Color TitleColor
		{
			get
			{
				return (Color)GetValue(TitleColorProperty);
			}
			set
			{
				SetValue(TitleColorProperty, value);
			}
		}

		public string SubTitle
		{
			get
			{
				return (string)GetValue(SubTitleProperty);
			}
			set
			{
				SetValue(SubTitleProperty, value);
			}
		}

		public bool Selected
		{
			get
			{
				return (bool)GetValue(SelectedProperty);
			}
			set
			{
				SetValue(SelectedProperty, value);
			}
		}

		static void OnSelectedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			bool selected = (bool)newValue;

			var cell = bindable as DefaultViewCell;
		
			if (selected && cell != null)
			{
				cell.OnTapped();
			}
		}

		static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var cell = bindable as DefaultViewCell;

			if (cell != null)
			{               
				cell.UpdateUi();
			}
		}

		public DefaultViewCellAccessoryOptions Accessory
		{
			get
			{
				return (DefaultViewCellAccessoryOptions)GetValue(AccessoryProperty);
			}
			set
			{
				SetValue(AccessoryProperty, value);
			}
		}

		/// <summary>
		/// Order matters: the views are built, then IsInitialized is set, so the first fill and
		/// later property changes update the UI.
		/// </summary>
		protected void InitializeCell()
		{
			InitializeComponent();

			IsInitialized = true;

			SetupCell(false);
		}

		/// <summary>
		/// isRecycled is not read; every call does a full UpdateUi.
		/// </summary>
		public void SetupCell(bool isRecycled)
		{
			UpdateUi();
		}

        public bool IsInitialized { get; private set; }
    }
}
