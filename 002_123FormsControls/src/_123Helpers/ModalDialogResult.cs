namespace _123Helpers
{
	/// <summary>
	/// How a modal dialog was closed: Ok is true for the confirming button, and the inputs hold
	/// what was typed into the dialog's fields.
	/// </summary>
	public class ModalDialogResult : IConfirmationResult
	{
		public bool Ok { get; set; }

		public string Input1 { get; set; }

		public string Input2 { get; set; }
	}
}
