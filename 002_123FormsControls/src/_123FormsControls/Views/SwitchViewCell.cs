/*
 * A title row with a switch whose state is kept in the bindable, two-way Toggled property.
 * Flipping the switch writes Toggled and then raises ToggledEvent. Setting Toggled or IsEnabled
 * from code calls UpdateUi, which copies both values onto the switch once the cell is initialized.
 */
using System;
using _123Helpers;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    public class SwitchViewCell : DefaultViewCell
    {
        private SystemLog _log = new SystemLog(typeof(SwitchViewCell));
        private Switch _switch;

        public SwitchViewCell()
            : base(DefaultViewCellStyle.Title)
        {
        }

        /// <summary>
        /// Places the switch in column 3 of the base layout and binds the title to Title. On a
        /// flip, Toggled is set before ToggledEvent is raised, so handlers already see the new
        /// value.
        /// </summary>
        protected override void InitializeComponent()
        {
            base.InitializeComponent();
            
            this.SetBinding(DefaultViewCell.TitleProperty, new Binding("Title"));
            _switch = new Switch();
            _layout.Children.Add(_switch, 3, 0);

            _switch.Toggled += (sender, args) =>
            {
                Toggled = _switch.IsToggled;
                InvokeToggledEvent(args);
            };

        }

        public new bool IsEnabled
        {
            get
            {
                return base.IsEnabled;
            }
            set
            {
                // A failure in the base setter is logged and not rethrown, so IsRealEnabled and
                // the switch are still updated.
                try
                {
                    base.IsEnabled = value;
                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                }
                IsRealEnabled = value;
                UpdateUi();
            }
        }

        /// <summary>
        /// Changes to Toggled refresh the switch; a TwoWay default keeps a binding when a flip of
        /// the switch sets Toggled, and writes the flip back to the source.
        /// </summary>
        public static readonly BindableProperty ToggledProperty =
            BindableProperty.Create<SwitchViewCell, bool>(p => p.Toggled, false, BindingMode.TwoWay, null, OnSwitchPropertyChanged);

        public event EventHandler<ToggledEventArgs> ToggledEvent;

        private static void OnSwitchPropertyChanged(BindableObject bindable, bool oldValue, bool newValue)
        {
            var control = bindable as SwitchViewCell;
            if (control == null)
                return;

            control.UpdateUi();
        }

        public bool Toggled
        {
            get { return (bool)GetValue(ToggledProperty); }
            set { SetValue(ToggledProperty, value); }
        }

        protected override void UpdateUi()
        {
            base.UpdateUi();

            // Skips the copy until the base reports the cell as initialized.
            if (!IsInitialized)
                return;

            _switch.IsToggled = Toggled;
            _switch.IsEnabled = IsEnabled;
        }

        public void InvokeToggledEvent(ToggledEventArgs args)
        {
            if (ToggledEvent != null)
            {
                ToggledEvent(this, args);
            }
        }
    }
}
