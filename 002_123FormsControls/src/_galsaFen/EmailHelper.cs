/*
 * Builds an ActionSendMultiple intent carrying recipient, subject, plain-text body and file
 * attachments, then starts it from the Forms context so a mail app opens a draft. Attachments
 * become content URIs through the given FileProvider authorities, or file URIs when no authority
 * is given. Files that do not exist, or that no provider covers, are skipped with a logged
 * warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Text;
using Java.IO;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Util;
using Xamarin.Forms;

namespace _galsaFen
{
    public static class EmailHelper
    {
        public static void ShowDraft(string to, string subject, string body, IEnumerable<string> attachments, string fileProvider)
        {
            var emailIntent = new Intent(Intent.ActionSendMultiple);
            emailIntent.AddFlags(Android.Content.ActivityFlags.GrantReadUriPermission);

            // Fixed to false, so the text/plain type and plain body are always used and the HTML
            // branch is never taken.
            var isHtml = false;

            //The type MUST be set first, or the PutEXtra items will be lost
            emailIntent.SetType(isHtml ? "text/html" : "text/plain");
            // ExtraEmail expects an array of addresses, so the single recipient is wrapped in a
            // one-element array.
            emailIntent.PutExtra(Intent.ExtraEmail, new[] { to });
            emailIntent.PutExtra(Intent.ExtraSubject, subject ?? string.Empty);
            if (isHtml)
            {
                emailIntent.PutExtra(Intent.ExtraText, Html.FromHtml(body));
            }
            else
            {
                emailIntent.PutExtra(Intent.ExtraText, body ?? string.Empty);
            }

            if (attachments != null)
            {
                // The single provider argument arrives in AddAttachments as a one-element params
                // array.
                AddAttachments(emailIntent, attachments, fileProvider);
            }

            Xamarin.Forms.Forms.Context.StartActivity(emailIntent);
        }

        private static void AddAttachments(Intent intent, IEnumerable<string> attachments, params string[] fileProviders)
        {
            IList<IParcelable> uris = new List<IParcelable>();

            foreach (var file in attachments)
            {
                Java.IO.File fileToAttach = new Java.IO.File(file);
                if (!fileToAttach.Exists())
                {
                    Log.Warn("Intent.AddAttachments", "Unable to attach file '{0}', because it doesn't exist.", file);
                    continue;
                }

                Android.Net.Uri fileUri = null;
                // Providers are tried in order. GetUriForFile throws IllegalArgumentException when
                // the file lies outside the paths that provider shares, so the loop moves on to
                // the next one.
                if (fileProviders != null && fileProviders.Any())
                {
                    foreach (var fileProvider in fileProviders)
                    {
                        try
                        {
                            fileUri = FileProvider.GetUriForFile(Forms.Context.ApplicationContext, fileProvider, fileToAttach);
                        }
                        catch (Java.Lang.IllegalArgumentException)
                        {
                            continue; // Continue to next fileProvider
                        }

                        if (fileUri != null)
                        {
                            break; // Abort on first found fileProvider.
                        }
                    }

                }
                else
                {
                    fileUri = Android.Net.Uri.FromFile(fileToAttach);
                }

                if (fileUri != null)
                {
                    uris.Add(fileUri);
                }
                else
                {
                    Log.Warn("Intent.AddAttachments", "Unable to attach file '{0}', because there is no FileProvider that can deal with the file.", file);
                }
            }

            // The list is attached even when it is empty, for example when every file was missing.
            intent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
        }
    }
}
