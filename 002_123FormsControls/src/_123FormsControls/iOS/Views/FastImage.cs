/*
 * Image subclass adding a two-way bindable ImageUrl string that defaults to null; nothing in this
 * class reads it.
 */
using Xamarin.Forms;

namespace _123FormsControls.iOS.Views
{
	public class FastImage : Image
	{
		public static readonly BindableProperty ImageUrlProperty =
			BindableProperty.Create((FastImage w) => w.ImageUrl, default(string), BindingMode.TwoWay);

		public FastImage()
		{
		}

		public string ImageUrl
		{
			get { return (string) GetValue(ImageUrlProperty); }
			set { SetValue(ImageUrlProperty, value); }
		}
	}
}
