/*
 * Android dialog fragment that shows a titled single-choice list with a Cancel button. NewInstance
 * keeps the bundle as Arguments and copies its "Options" string list into Options. OnCreateDialog
 * rebuilds Options from Arguments when it is null. A selection reaches OptionSelectedEvent only
 * through InvokeSelectedEvent, and neither the list handler nor the Cancel handler in
 * OnCreateDialog calls it.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;

namespace _galsaFen.Renderers
{
    public class AlertDialogFragment<T> : DialogFragment
    {
        public string Title { get; set; }
        public List<string> Options { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public static AlertDialogFragment<T> NewInstance(Bundle bundle)
        {
            AlertDialogFragment<T> dialog = new AlertDialogFragment<T>();
            dialog.Arguments = bundle;
            dialog.Options = new List<string>();

            // A bundle without the key gives null here, which leaves Options as an empty list.
            var options = bundle.GetStringArrayList("Options");
            if (options != null)
                foreach (string option in options)
                    dialog.Options.Add(option);

            return dialog;
        }

        /// <summary>
        /// Title comes from the property and is not read from the bundle. A fragment that Android
        /// recreates (e.g. on rotation) has no Options, so they are read again from its arguments.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            if (Options == null)
                Options = new List<string>(Arguments.GetStringArrayList("Options") ?? new List<string>());

            // Passing -1 means that no option starts checked.
            return new Android.Support.V7.App.AlertDialog.Builder(Activity)
                .SetTitle(Title).SetSingleChoiceItems(Options.ToArray(), -1, (sender, args) =>
                {
                }).SetNegativeButton("Cancel", (sender, args) => { }).Create();
        }

        public event EventHandler<int> OptionSelectedEvent;
        public void InvokeSelectedEvent(int args)
        {
            // Null-conditional, so raising the event with no subscribers does nothing.
            OptionSelectedEvent?.Invoke(this, args);
        }
    }
}
