// Stand-in for the mail server: an SMTP sink on 127.0.0.1 (netDumbster) that stores every
// received message, with its sender, recipient, subject and body, as a text file in a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using MimeKit;
using netDumbster.smtp;

namespace Stubs
{
    public class StoredMail
    {
        public string From, To, Subject, Body;
    }

    public sealed class SmtpSink : IDisposable
    {
        private readonly SimpleSmtpServer server;
        private int count;

        public string Folder { get; }
        public int Port => server.Configuration.Port;

        public SmtpSink(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
            server = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
            server.MessageReceived += (sender, e) => Store(e.Message);
        }

        private void Store(SmtpMessage message)
        {
            var mime = MimeMessage.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(message.Data)));
            foreach (var to in message.ToAddresses)
            {
                string file = Path.Combine(Folder, $"{System.Threading.Interlocked.Increment(ref count):D4}.eml.txt");
                // Only the subject and the plain-text body are kept, in one file per recipient. A
                // real mail server delivers the whole MIME message, with any HTML part and
                // attachments, to each mailbox.
                File.WriteAllText(file, $"From: {message.FromAddress.Address}\nTo: {to.Address}\nSubject: {mime.Subject}\n\n{mime.TextBody}");
            }
        }

        /// <summary>The stored messages, oldest first.</summary>
        public List<StoredMail> Messages()
        {
            var list = new List<StoredMail>();
            foreach (var file in Directory.GetFiles(Folder, "*.eml.txt").OrderBy(f => f))
            {
                string text = File.ReadAllText(file);
                int split = text.IndexOf("\n\n", StringComparison.Ordinal);
                var head = text.Substring(0, split).Split('\n').ToDictionary(l => l.Substring(0, l.IndexOf(':')), l => l.Substring(l.IndexOf(':') + 2));
                list.Add(new StoredMail { From = head["From"], To = head["To"], Subject = head["Subject"], Body = text.Substring(split + 2) });
            }
            return list;
        }

        public void Dispose() => server.Stop();
    }
}
