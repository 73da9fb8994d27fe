/*
 * Platform contract to open an email with attachments, and CanSendEmail tells whether sending is
 * possible.
 */
namespace _123FormsControls.Services
{
    public interface IEmailService
    {
        bool CanSendEmail { get; }

        void OpenEmail(string to, string subject, string body, params string[] attachments);
    }
}
