namespace _123FormsControls.ViewModels
{
	/// <summary>
	/// Row that shows a spinner while IsBusy is set.
	/// </summary>
	public class ActivityEntryViewModel : BaseEntryViewModel
	{
		bool _isBusy;
		public bool IsBusy
		{
			get { return _isBusy; }
			set { RaiseAndSetIfChanged(() => IsBusy, ref _isBusy, value); }
		}
	}
}
