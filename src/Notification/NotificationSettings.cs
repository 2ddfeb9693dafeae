/*
 * Carries the SMTP server, port, SSL flag, sender address, display name and password that Email
 * uses.
 */
using System;

namespace TSMS_API.Web.Notification
{
    public class NotificationSettings
    {
        public String MailFrom { get; set; }
        public String MailPwd { get; set; }
        public String ServerAddress { get; set; }
        public int ServerPort { get; set; }
        public bool EnableSSL { get; set; }
        public String SenderName { get; set; }
    }
}
