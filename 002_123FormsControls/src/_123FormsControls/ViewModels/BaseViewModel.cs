/*
 * Adds a bindable IsStarted flag, which Start sets and Stop clears, and a helper that hides the
 * keyboard.
 */
using _123FormsControls.Services;
using _123Helpers;
using Xamarin.Forms;

namespace _123FormsControls.ViewModels
{
	public class BaseViewModel : BaseObject
	{
		bool _isStarted;
		public bool IsStarted
		{
			get
			{ 
				return _isStarted;
			}
			set
			{ 
				RaiseAndSetIfChanged (()=>IsStarted, ref _isStarted, value);  
			}
		}

		public virtual void Start()
		{
			IsStarted = true;
		}

		public virtual void Stop()
		{
			IsStarted = false;
		}

		/// <summary>
		/// Needs a platform IKeyboardService registered with DependencyService.
		/// </summary>
		public void HideKeyboard()
		{
			DependencyService.Get<IKeyboardService>().HideKeyboard();
		}
	}
}
