/*
 * Segmented choice: a list of SegmentViewModel items plus SelectedIndex, SelectedSegment and a
 * command slot. The shown code does not keep these in step with each other.
 */
using System;
using System.Collections.Generic;
using _123Helpers;
using Xamarin.Forms;

namespace _123FormsControls.ViewModels
{
	public class SegmentEntryViewModel : BaseEntryViewModel
	{		
		/// <summary>
		/// Replaceable list that starts empty.
		/// </summary>
		public List<SegmentViewModel> Segments { get; set; } = new List<SegmentViewModel>();

		public Command<SegmentViewModel> SelectedSegmentCommand { get; set; }

		/// <summary>
		/// Renumbers every segment after adding one, so each Index equals its list position;
		/// changing Segments directly skips this.
		/// </summary>
		public void AddSegment(SegmentViewModel segment)
		{	
			Segments.Add(segment);
			for (int i = 0; i < Segments.Count; i++)
			{
				Segments[i].Index = i;
			}
		}

		int _selectedIndex;
		public int SelectedIndex
		{
			get { return _selectedIndex; }

			set { RaiseAndSetIfChanged(() => SelectedIndex, ref _selectedIndex, value); }
		}

		SegmentViewModel _selectedSegment;
		public SegmentViewModel SelectedSegment
		{
			get { return _selectedSegment; }

			set { RaiseAndSetIfChanged(() => SelectedSegment, ref _selectedSegment, value); }
		}
	}
	
	public class SegmentViewModel : BaseObject
	{
		/// <summary>
		/// Plain property with no change notification.
		/// </summary>
		public int Index { get; set; }

		string _text;
		public string Text
		{
			get { return _text; }

			set { RaiseAndSetIfChanged(() => Text, ref _text, value); }
		}		
	
		string _icon;
		public string Icon
		{
			get { return _icon; }

			set { RaiseAndSetIfChanged(() => Icon, ref _icon, value); }
		}

		Color _color;
		public Color Color
		{
			get { return _color; }

			set { RaiseAndSetIfChanged(() => Color, ref _color, value); }
		}

		/// <summary>
		/// Defaults to false, unlike BaseEntryViewModel's IsEnabled.
		/// </summary>
		bool _isEnabled;
		public bool IsEnabled
		{
			get { return _isEnabled; }

			set { RaiseAndSetIfChanged(() => IsEnabled, ref _isEnabled, value); }
		}
	}
}
