/*
 * Provides list-option cells. The generic cell holds a selected option, an option list and a
 * selection event. The enum variant builds its option texts from every enum value through a
 * translation function. Selection is reported by raising OptionSelectedEvent with the new value.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
    public class EnumListOptionViewCell<T> : SingleListOptionViewCell<T> where T : struct
    {
        public EnumListOptionViewCell(Func<T, string> translateOption)
        {
            TranslateOption = translateOption;
            // Runs only in the constructor; with a null translator, Options stays empty.
            UpdateOptions();
        }

        private void UpdateOptions()
        {
            Options = new List<string>();
            if (TranslateOption != null)
            {
                foreach (var option in Enum.GetValues(typeof(T)))
                {
                    Options.Add(TranslateOption((T) option));
                }
            }
        }

        /// <summary>
        /// Hides the base List&lt;T&gt; Options with translated strings; code holding a base-class
        /// reference still sees the base list.
        /// </summary>
        public new List<string> Options { get; set; }

        /// <summary>
        /// Raises the selected event for the enum value whose translation matches the given string.
        /// </summary>
        /// <param name="newValue"></param>
        public void InvokeSelectedEvent(string newValue)
        {
            // Decide the corresponding value from the string:
            foreach (var option in Enum.GetValues(typeof(T)))
            {
                // Values are tried in Enum.GetValues order, which is sorted by underlying value,
                // and the first whose translation equals the string wins. If two values translate
                // to the same text, the lower one is chosen. A string with no match raises
                // nothing.
                if (TranslateOption((T) option) == newValue)
                {
                    InvokeSelectedEvent(new SingleListOptionEventArgs<T>()
                    {
                        NewValue = (T)option
                    });
                    break;
                }
            }
        }
    }



    public class SingleListOptionViewCell<T> : DefaultViewCell
    {
        private T _selectedOption;

        public Func<T, string> TranslateOption;

        public SingleListOptionViewCell()
            : base(DefaultViewCellStyle.SubTitle)
        {
            Options = new List<T>();
            // Taps go to the virtual OnTapped, which does nothing unless overridden.
            this.Tapped += OnTapped;
        }

        public virtual void OnTapped(object sender, EventArgs eventArgs)
        {
            
        }

        public T SelectedOption
        {
            get { return _selectedOption; }
            set { _selectedOption = value; }
        }

        public event EventHandler<SingleListOptionEventArgs<T>> OptionSelectedEvent;

        public List<T> Options { get; set; }

        public string DialogTitle { get; set; }

        public void InvokeSelectedEvent(SingleListOptionEventArgs<T> args)
        {
            if (OptionSelectedEvent != null)
            {
                OptionSelectedEvent(this, args);
            }
        }
    }


    public class SingleListOptionEventArgs<T> : EventArgs {
        public T OldValue { get; set; }
        public T NewValue { get; set; }
    }

}
