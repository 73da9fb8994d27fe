/*
 * Exposes email drafting to the shared code. It always reports that email can be sent, and it
 * delegates to EmailHelper with a fixed FileProvider authority for attachments.
 */
using Xamarin.Forms;
using _123FormsControls.Services;

[assembly: Dependency(typeof(_galsaFen.EmailService))]

namespace _galsaFen
{
    public class EmailService : IEmailService
    {
        public EmailService()
        {
        }

        public bool CanSendEmail
        {
            get
            {
                return true;
            }
        }

        public void OpenEmail(string to, string subject, string body, params string[] attachments)
        {
            EmailHelper.ShowDraft(to, subject, body, attachments, "com.calladex.xmelnotia.fileprovider");
        }
    }
}
