using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace _123FormsControls.ViewModels
{
	/// <summary>
	/// Option row for an enum: the options are the texts of the enum's values in declaration
	/// order, and a picked text goes back as its value to SelectedOptionCommand.
	/// </summary>
	public class EnumListOptionEntryViewModel<T> : SingleListOptionEntryViewModel where T : struct
	{
		T _selectedOption;

		public EnumListOptionEntryViewModel()
		{
			Options = new List<string>();
			foreach (T option in Enum.GetValues(typeof(T)))
			{
				Options.Add(TranslateToOption(option));
			}
		}

		public Command<T> SelectedOptionCommand { get; set; }

		/// <summary>
		/// Hides the text SelectedOption, which shows this value's text.
		/// </summary>
		public new T SelectedOption
		{
			get { return _selectedOption; }
			set
			{
				_selectedOption = value;
				base.SelectedOption = TranslateToOption(value);
			}
		}

		/// <summary>
		/// The value's text; the enum name unless overridden.
		/// </summary>
		public virtual string TranslateToOption(T option)
		{
			return option.ToString();
		}

		public virtual T TranslateFromOption(string option)
		{
			return (T)Enum.Parse(typeof(T), option);
		}

		/// <summary>
		/// Only hands the value to the command; the command's owner sets SelectedOption.
		/// </summary>
		public override void InvokeSelectedEvent(string newValue)
		{
			SelectedOptionCommand?.Execute(TranslateFromOption(newValue));
		}
	}
}
