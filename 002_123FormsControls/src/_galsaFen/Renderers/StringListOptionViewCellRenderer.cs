/*
 * Android renderer for StringListOptionViewCell that shows a single-choice dialog of the cell's
 * Options on tap. It swaps handlers on recycled views the same way the other option renderers do.
 * The chosen text is wrapped as NewValue in a SingleListOptionEventArgs<string> before it goes to
 * InvokeSelectedEvent.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Support.V7.App;
using Android.Views;
using _123FormsControls.Views;
using _123Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AAlertDialog = Android.Support.V7.App.AlertDialog;

[assembly: ExportRenderer(typeof(StringListOptionViewCell), typeof(_galsaFen.Renderers.StringListOptionViewCellRenderer))]

namespace _galsaFen.Renderers
{
	public class StringListOptionViewCellRenderer : ViewCellRenderer
	{
		private readonly SystemLog _log = new SystemLog(typeof(StringListOptionViewCellRenderer));
		// The click handler each native cell view holds: a recycled view drops the one of the cell
		// it showed before.
		static readonly ConditionalWeakTable<Android.Views.View, EventHandler> _clicks = new ConditionalWeakTable<Android.Views.View, EventHandler>();

		protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
		{
            Android.Views.View cell = base.GetCellCore(item, convertView, parent, context);
			if (_clicks.TryGetValue(cell, out EventHandler previous))
				cell.Click -= previous;
			StringListOptionViewCell formsCell = item as StringListOptionViewCell;

			if (formsCell == null)
				return cell;

			EventHandler click = (sender, args) =>
				{
					var act = context as Android.App.Activity;
					AAlertDialog alert = null;
					if (act != null)
					{
						AAlertDialog.Builder builder = new AAlertDialog.Builder(context);
						builder.SetTitle(formsCell.DialogTitle);
						builder.SetCancelable(true);
						// -1 leaves every option unchecked, whatever value was chosen before.
						builder.SetSingleChoiceItems(formsCell.Options.ToArray(), -1, (o, eventArgs) =>
						{
							string selectedOption = formsCell.Options[eventArgs.Which];
							formsCell.InvokeSelectedEvent(new SingleListOptionEventArgs<string>() { NewValue = selectedOption });
							alert.Dismiss();
						});

						builder.SetNegativeButton("Cancel", (s, a) =>
						{
							alert.Dismiss();
						});

						alert = builder.Create();
						// Because the dialog is cancelable, back or a tap outside raises
						// CancelEvent, and the dialog is dismissed then.
						alert.CancelEvent += (o, eventArgs) =>
						{
							alert.Dismiss();
						};
						alert.Show();
					}
				};
			// Replaces this view's earlier entry, so the next reuse removes exactly this handler.
			_clicks.AddOrUpdate(cell, click);
			cell.Click += click;

			return cell;
		}
	}
}
