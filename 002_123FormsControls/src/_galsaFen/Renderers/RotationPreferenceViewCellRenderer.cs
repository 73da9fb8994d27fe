/*
 * Android renderer for RotationPreferenceViewCell that opens a single-choice dialog of the cell's
 * Options when the native cell view is tapped. GetCellCore gets the view from the base renderer
 * and detaches the click handler that view held for an earlier cell. It then attaches a new
 * handler and records it in a weak table keyed by the view. Choosing an option passes its text to
 * InvokeSelectedEvent and closes the dialog, while Cancel or back only closes it.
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
using Android.App;

[assembly: ExportRenderer(typeof(RotationPreferenceViewCell), typeof(_galsaFen.Renderers.RotationPreferenceViewCellRenderer))]

namespace _galsaFen.Renderers
{
    public class RotationPreferenceViewCellRenderer : ViewCellRenderer
    {
            private readonly SystemLog _log = new SystemLog(typeof(RotationPreferenceViewCell));
            // The click handler each native cell view holds: a recycled view drops the one of the cell
            // it showed before.
            static readonly ConditionalWeakTable<Android.Views.View, EventHandler> _clicks = new ConditionalWeakTable<Android.Views.View, EventHandler>();
            protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
            {
                Android.Views.View cell = base.GetCellCore(item, convertView, parent, context);
                // Recycled views come back still holding their old handler; without this, one tap
                // could open dialogs for two cells.
                if (_clicks.TryGetValue(cell, out EventHandler previous))
                    cell.Click -= previous;
                RotationPreferenceViewCell formsCell = item as RotationPreferenceViewCell;

                // Other cell types get the base view back with no handler, after any old handler
                // has been removed.
                if (formsCell == null)
                    return cell;

                EventHandler click = (sender, args) =>
                {
                    // The dialog is built only with an Activity context, and otherwise the tap
                    // does nothing.
                    var act = context as Activity;
                    // Declared before the builder so that the callbacks, which run after Create,
                    // can dismiss it.
                    AAlertDialog alert = null;
                    if (act != null)
                    {
                        AAlertDialog.Builder builder = new AAlertDialog.Builder(context);
                        builder.SetTitle(formsCell.DialogTitle);
                        builder.SetCancelable(true);
                        // -1 checks no option. For example, with Options {"A","B"}, tapping B
                        // gives Which = 1 and passes "B".
                        builder.SetSingleChoiceItems(formsCell.Options.ToArray(), -1, (o, eventArgs) =>
                           {
                               string selectedOption = formsCell.Options[eventArgs.Which];
                               formsCell.InvokeSelectedEvent(selectedOption);
                               alert.Dismiss();
                           });

                        builder.SetNegativeButton("Cancel", (s, e) =>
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
                // AddOrUpdate replaces this view's earlier entry, so the table always holds the
                // handler to remove on the next reuse.
                _clicks.AddOrUpdate(cell, click);
                cell.Click += click;

                return cell;
            }
    }
}
