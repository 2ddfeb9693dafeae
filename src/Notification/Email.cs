/*
 * Sends plain-text mail over SMTP to each notification's email address, taking the server, port,
 * SSL flag, sender and password from NotificationSettings; the testing variant sends a fixed
 * confirmation subject and body.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace TSMS_API.Web.Notification
{
    public class Email
    {
        public static void SendTestingEmails(List<Notification> notifications, NotificationSettings settings)
        {
            String subject = "TSMS_API_WEB 測試信";
            String body = "您看到此信，代表通知模組發送信件成功。";

            SendEmails(notifications, settings, subject, body);
        }

        public static void SendEmails(List<Notification> notifications, NotificationSettings settings, String subject, String body)
        {
            // Messages go out one at a time, each on its own SMTP client, so an exception from one
            // send stops the loop and later recipients get nothing.
            foreach (Notification notification in notifications)
            {
                SendEmail(settings.ServerAddress, settings.ServerPort, settings.EnableSSL, settings.MailFrom, settings.SenderName, notification.Email, settings.MailPwd, subject, body);    
            }
        }


        public static void SendEmail(string smtpAddress, int portNumber, bool enableSSL, string emailFrom, string senderName, string emailTo, string password, string subject, string body)
        {
            using (MailMessage mail = new MailMessage())
            {
                mail.From = new MailAddress(emailFrom, senderName);
                mail.To.Add(emailTo);
                mail.Subject = subject;
                mail.Body = body;
                mail.IsBodyHtml = false;
                using (SmtpClient smtp = new SmtpClient(smtpAddress, portNumber))
                {
                    // The sender address also serves as the SMTP user name for authentication.
                    smtp.Credentials = new NetworkCredential(emailFrom, password);
                    smtp.EnableSsl = enableSSL;
                    smtp.Send(mail);
                }
            }
        }
    }
}
