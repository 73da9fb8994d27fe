/*
 * FFImageLoading CachedImage subclass that adds no members of its own.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace _123FormsControls.Views
{
	public class TapImage : CachedImage
	{	
		public TapImage()
		{
		}			
	}
}
