/*
 * A view model with no members beyond its base. Its constructor takes a TunePlus but keeps nothing
 * from it.
 */
using _123FormsControls;
using _123FormsControls.ViewModels;
using _123Helpers;
using _melnoTia.Model;
using _melnoTia.ViewModels;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xamarin.Forms;

namespace _melnoTia
{
	public class RealTimeTuningViewModel : BaseViewModel
	{
		public RealTimeTuningViewModel(TunePlus tune)
		{
		}
		
	}
}
