/*
 * Outcome of a confirmation; ModalDialogResult sets Ok for the confirming button.
 */
namespace _123Helpers
{
	public interface IConfirmationResult
	{
		bool Ok { get; }
	}
}
