/*
 * Android renderer for SingleListOptionEntryViewCell that opens a single-choice dialog on tap. It
 * swaps handlers on recycled views the same way the other option cell renderers do. The dialog
 * title, the options and the current choice come from the cell's SingleListOptionEntryViewModel
 * binding context, and the chosen text goes to that view model's InvokeSelectedEvent.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Support.V7.App;
using Android.Views;
using _123FormsControls.ViewModels;
using _123FormsControls.Views;
using _123Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AAlertDialog = Android.Support.V7.App.AlertDialog;

[assembly: ExportRenderer(typeof(SingleListOptionEntryViewCell), typeof(_galsaFen.Renderers.SingleListOptionEntryViewCellRenderer))]

namespace _galsaFen.Renderers
{
	public class SingleListOptionEntryViewCellRenderer : ViewCellRenderer
	{
		private readonly SystemLog _log = new SystemLog(typeof(SingleListOptionEntryViewCellRenderer));
		// The click handler each native cell view holds: a recycled view drops the one of the cell
		// it showed before.
		static readonly ConditionalWeakTable<Android.Views.View, EventHandler> _clicks = new ConditionalWeakTable<Android.Views.View, EventHandler>();

		protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
		{
            Android.Views.View cell = base.GetCellCore(item, convertView, parent, context);
			if (_clicks.TryGetValue(cell, out EventHandler previous))
				cell.Click -= previous;
			SingleListOptionEntryViewCell formsCell = item as SingleListOptionEntryViewCell;
			// The view model is captured by the handler, so a later change of binding context
			// takes effect only when the view is fetched again.
			SingleListOptionEntryViewModel vm = item.BindingContext as SingleListOptionEntryViewModel;

			// Both the cell type and a matching view model are needed, or no handler is attached.
			if (formsCell == null || vm == null)
				return cell;

			EventHandler click = (sender, args) =>
				{
					var act = context as Android.App.Activity;
					AAlertDialog alert = null;
					if (act != null)
					{
						AAlertDialog.Builder builder = new AAlertDialog.Builder(context);
						builder.SetTitle(vm.DialogTitle);
						builder.SetCancelable(true);
						// IndexOf checks the current choice. For example, Options {"Low","High"}
						// with SelectedOption "High" checks index 1, and a missing option gives
						// -1, which checks nothing.
						builder.SetSingleChoiceItems(vm.Options.ToArray(), vm.Options.IndexOf(vm.SelectedOption), (o, eventArgs) =>
							{
								string selectedOption = vm.Options[eventArgs.Which];
								vm.InvokeSelectedEvent(selectedOption);
								alert.Dismiss();
							});

						builder.SetNegativeButton("Cancel", (s, a) =>
							{
								alert.Dismiss();
							});

						alert = builder.Create();
						alert.CancelEvent += (o, eventArgs) =>
							{
								alert.Dismiss();
							};
						alert.Show();
					}
				};
			_clicks.AddOrUpdate(cell, click);
			cell.Click += click;

			return cell;
		}
	}
}
