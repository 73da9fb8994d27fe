/*
 * Button that shows its text with an image on the left, spaced 2 on phones and 5 elsewhere, with a
 * small minimum width and the shared Button style.
 */
#region

using Xamarin.Forms;

#endregion

namespace _123FormsControls
{
	public class ImageButton : ButtonExt
	{
	    public ImageButton(string text, string image)
		{
		    Text = text;
		    Image = image;
		    MinimumWidthRequest = 10; //all images will be displayed properly
			ContentLayout = new ButtonContentLayout(ButtonContentLayout.ImagePosition.Left, Device.Idiom == TargetIdiom.Phone ? 2 : 5);

			Style = SharedStyles.GetStyle(SharedStylesEnum.Button);
		}
	}
}
