/*
 * Android share service, registered with the Forms DependencyService, that sends one file to
 * another app through the system chooser. It picks a MIME type from the file extension and turns
 * the path into a content URI through FileProvider with the given authority. It adds the message
 * as text and the title as subject and chooser title, then starts the chooser from the current
 * activity. The returned task is already complete when Show returns.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using _123FormsControls.Services;
using System.IO;
using Android.App;
using Android.Content;
using Android;
using Android.Net;
using Android.OS;

[assembly: Dependency(typeof(_galsaFen.Services.ShareFileService))]

namespace _galsaFen.Services
{
    public class ShareFileService : IShareFileService
    {

        #region Constructor


        public ShareFileService()
        {
        }

        #endregion

        #region IShareService Methods

        public Task Show(string title, string message, string filePath, string authority)
        {
            var activity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;

            // Takes the text after the last dot and lower-cases it, so "Report.PDF" gives "pdf"; a
            // path with no dot gives the whole path, which falls to the default type.
            var extn = filePath.Substring(filePath.LastIndexOf(".") + 1).ToLower();
            string mimeType = string.Empty;

            switch (extn)
            {
                case "pdf":
                    mimeType = "application/pdf";
                    break;
                case "png":
                    mimeType = "image/png";
                    break;
                default:
                    mimeType = "application/octetstream";
                    break;
            }

            var intent = new Intent(Intent.ActionSend);
            intent.SetType(mimeType);

            // GetUriForFile throws when the authority does not match a FileProvider the app
            // declares.
            Android.Net.Uri fileUri = Android.Support.V4.Content.FileProvider.GetUriForFile(activity, authority, new Java.IO.File(filePath));
            intent.PutExtra(Intent.ExtraStream, fileUri);
            // Null message and title become empty strings, so the extras are always set.
            intent.PutExtra(Intent.ExtraText, message ?? string.Empty);
            intent.PutExtra(Intent.ExtraSubject, title ?? string.Empty);

            var chooser = Intent.CreateChooser(intent, title ?? string.Empty);
            chooser.SetFlags(ActivityFlags.ClearTop);
            chooser.SetFlags(ActivityFlags.NewTask);

            activity.StartActivity(chooser);

            return Task.FromResult(true);
        }

        #endregion
    }
}
