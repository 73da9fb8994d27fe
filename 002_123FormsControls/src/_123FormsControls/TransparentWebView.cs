/*
 * A WebView subclass that adds no members of its own.
 */
namespace _123FormsControls
{
	public class TransparentWebView : Xamarin.Forms.WebView
	{
		public TransparentWebView()
		{
		}
	}
}
