/*
 * Base for entry-row view models. It holds the Title, SubTitle, Icon, IsEnabled and Selected
 * values that cells bind to, each set through RaiseAndSetIfChanged. OnTapped is an empty hook that
 * subclasses such as SingleListOptionEntryViewModel override.
 */
using _123Helpers;
using Xamarin.Forms;

namespace _123FormsControls.ViewModels
{
    public class BaseEntryViewModel : BaseViewModel
    {
        public BaseEntryViewModel()
        {
        }

        /// <summary>
        /// Logger tagged with BaseEntryViewModel's type, even when the instance is a subclass.
        /// </summary>
        protected SystemLog mLog = new SystemLog (typeof(BaseEntryViewModel));

        #region Properties
        string _title;
		public string Title
		{
			get
			{ 
				return _title;
			}
			set
			{ 
				RaiseAndSetIfChanged (()=>Title, ref _title, value);  
			}
		}

		string _subTitle;
		public string SubTitle
		{
			get
			{ 
				return _subTitle;
			}
			set
			{ 
				RaiseAndSetIfChanged (()=>SubTitle, ref _subTitle, value);  
			}
		}

		string _icon;
		public string Icon
		{
			get
			{ 
				return _icon;
			}
			set
			{ 
				RaiseAndSetIfChanged (()=>Icon, ref _icon, value);  
			}
		}

		/// <summary>
		/// Rows start enabled.
		/// </summary>
		bool _isEnabled = true;
		public bool IsEnabled
		{
			get
			{ 
				return _isEnabled;
			}
			set
			{ 
				RaiseAndSetIfChanged (()=>IsEnabled, ref _isEnabled, value);  
			}
		}

		bool _selected;
		public bool Selected
		{
			get
			{ 
				return _selected;
			}
			set
			{ 
				RaiseAndSetIfChanged (()=>Selected, ref _selected, value);  
			}
		}

        #endregion

		public virtual async void OnTapped()
		{			
		}
    }
}
