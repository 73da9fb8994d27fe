// Stand-in for Mindscape.Raygun4Net (the crash-report client): a report is built as Raygun builds
// it, offered to SendingMessage, and written to the log (System.Diagnostics.Trace) and to
// raygun.log in Stubs.Phone.DataFolder. Nothing is sent over a network.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Mindscape.Raygun4Net.Messages;
using Stubs;

namespace Mindscape.Raygun4Net
{
    public class RaygunClient
    {
        private static readonly object Gate = new object();

        private RaygunClient()
        {
        }

        public static RaygunClient Current { get; } = new RaygunClient();

        public string User { get; set; }

        public RaygunIdentifierMessage UserInfo { get; set; }

        public string ApplicationVersion { get; set; }

        public event EventHandler<RaygunSendingMessageEventArgs> SendingMessage;

        public void Send(Exception exception, IList<string> tags, IDictionary userCustomData)
        {
            // The message handed to SendingMessage carries only tags and custom data; unlike
            // Raygun's message, it holds no error, version or user details for a handler to read
            // or change.
            var message = new RaygunMessage(new RaygunMessageDetails { Tags = tags, UserCustomData = userCustomData });
            var args = new RaygunSendingMessageEventArgs(message);
            SendingMessage?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }
            var report = new StringBuilder();
            report.AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " Raygun report");
            report.AppendLine("  user: " + (UserInfo?.Identifier ?? User));
            report.AppendLine("  version: " + ApplicationVersion);
            report.AppendLine("  tags: " + string.Join(", ", message.Details.Tags ?? new List<string>()));
            if (message.Details.UserCustomData != null)
            {
                foreach (DictionaryEntry entry in message.Details.UserCustomData)
                {
                    report.AppendLine("  " + entry.Key + ": " + entry.Value);
                }
            }
            report.AppendLine("  " + exception);
            Trace.WriteLine(report.ToString());
            lock (Gate)
            {
                File.AppendAllText(Path.Combine(Phone.DataFolder, "raygun.log"), report.ToString());
            }
        }
    }

    public class RaygunSendingMessageEventArgs : CancelEventArgs
    {
        internal RaygunSendingMessageEventArgs(RaygunMessage message)
        {
            Message = message;
        }

        public RaygunMessage Message { get; }
    }
}

namespace Mindscape.Raygun4Net.Messages
{
    public class RaygunMessage
    {
        internal RaygunMessage(RaygunMessageDetails details)
        {
            Details = details;
        }

        public RaygunMessageDetails Details { get; }
    }

    public class RaygunMessageDetails
    {
        internal RaygunMessageDetails()
        {
        }

        public IDictionary UserCustomData { get; set; }

        public IList<string> Tags { get; set; }
    }

    public class RaygunIdentifierMessage
    {
        public RaygunIdentifierMessage(string user)
        {
            Identifier = user;
        }

        internal string Identifier { get; }
    }
}
