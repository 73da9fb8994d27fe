/*
 * Adds editable text to entry rows. Subclasses override UpdateValue to parse input, set Text and
 * Error, and then call InvokeEntryUpdate, which raises ValueEditedEvent with the raw input wrapped
 * in EntryUpdateEventArgs.
 */
using System;
using _123Helpers;
using Xamarin.Forms;

namespace _123FormsControls.ViewModels
{
	public class EntryViewModel : BaseEntryViewModel
	{		
		public EntryViewModel() 
		{ 

		}					
			
		/// <summary>
		/// Virtual so numeric subclasses can build it from their range.
		/// </summary>
		public virtual string PlaceHolder
		{
			get;
			set;
		}

		public bool UpdateImmediately
		{
			get;
			set;
		}

		string _error;
		public string Error
		{
			get
			{ 
				return _error;
			}
			set
			{ 
				RaiseAndSetIfChanged (()=>Error, ref _error, value);  
			}
		}			

		string _text;
		public string Text
		{
			get
			{ 
				return _text;
			}
			set
			{ 
				RaiseAndSetIfChanged (()=>Text, ref _text, value);  
			}
		}

		public virtual void UpdateValue(string input)
		{
		}

		/// <summary>
		/// Clears any earlier message when the field gains focus.
		/// </summary>
		public virtual void Focussed()
		{
			Error = string.Empty;
		}

		public delegate void ValueEdited(EntryViewModel entry);
		public event EventHandler ValueEditedEvent;
		public void InvokeEntryUpdate(string input)
		{			
			EntryUpdateEventArgs args = new EntryUpdateEventArgs(input);

			// With no subscribers, nothing is raised.
			if (ValueEditedEvent != null)
			{
				ValueEditedEvent(this, args);
			}		
		}
	}

	public class EntryUpdateEventArgs : EventArgs
	{
		public EntryUpdateEventArgs(string input)
		{
			Input = input;
		}

		public string Input { get; private set; }

		public string Error { get; set; }
	}
}
