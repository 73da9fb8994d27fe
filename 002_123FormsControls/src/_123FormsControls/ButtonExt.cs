/*
 * Button that adds two effects, resolved by name, for non-capitalized text and padding, applies
 * the shared Button style, and defaults Visibility to Visible.
 */
using _123FormsControls.ViewModels;
using Xamarin.Forms;

namespace _123FormsControls
{
	public class ButtonExt : Button
	{
	    public ElementVisibility Visibility { get; set; } = ElementVisibility.Visible;
	    public ButtonExt()
		{
			Effects.Add(Effect.Resolve("torvolio.ButtonNotAllCapsEffect"));
			Effects.Add(Effect.Resolve("torvolio.ButtonPaddingEffect"));
			Style = SharedStyles.GetStyle(SharedStylesEnum.Button);
		}
	}
}
