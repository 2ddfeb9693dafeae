/*
 * Checks the notification data layer, the settings store and mail sending against the test
 * database, plus two standalone helpers. Subscribers are stored through NotificationDAO and read
 * back by tunnel, by other key or by id. Mails go to an SmtpSink listening locally, whose port is
 * written into the settings that the senders read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Stubs;
using TSMS_API.Web._Misc;
using TSMS_API.Web._VB;
using TSMS_API.Web.Notification;
using Xunit;

namespace TSMS_API.Tests
{
    public class NotificationTests : DbTest
    {
        private readonly NotificationDAO dao = new NotificationDAO();

        [Fact]
        public void AddedSubscribersAreFoundByTunnelOtherKeyAndIdAndDeleted()
        {
            // The five-argument form stores a phone and a tunnel id; the four-argument form on the
            // next line stores an other key instead.
            int a = dao.AddNotification(new Notification(1, 3, "a@example.com", "0911", 7));
            int b = dao.AddNotification(new Notification(1, 4, "b@example.com", 42));
            // Same module and submodule but tunnel 8, so the tunnel-7 lookup must skip it.
            dao.AddNotification(new Notification(1, 3, "c@example.com", null, 8));

            var byTunnel = dao.GetNotificationsWithTunnelId(1, 3, 7);
            Assert.Equal(new[] { "a@example.com" }, byTunnel.ConvertAll(n => n.Email));
            Assert.Equal(a, byTunnel[0].Id);
            Assert.Equal("0911", byTunnel[0].Phone);
            var byKey = dao.GetNotificationsWithOtherKey(1, 4, 42);
            Assert.Equal(b, Assert.Single(byKey).Id);
            // A subscriber added without a phone reads back with an empty string.
            Assert.Equal("", byKey[0].Phone);
            Assert.Equal("b@example.com", dao.GetNotificationNameWithId(b));
            // An unknown id gives an empty name, not null or an exception.
            Assert.Equal("", dao.GetNotificationNameWithId(999));

            Assert.True(dao.DelNotification(a));
            // Deleting again returns false because the row is gone.
            Assert.False(dao.DelNotification(a));
            Assert.Empty(dao.GetNotificationsWithTunnelId(1, 3, 7));
        }

        [Fact]
        public void SettingsAreReadAndOnlyExistingKeysUpdate()
        {
            Sql("INSERT INTO NotificationSettings VALUES ('mailFrom','tsms@example.com'),('serverPort','25'),('enableSSL','False'),('senderName','TSMS')");
            var settingsDao = new NotificationSettingsDAO();
            // The update succeeds only for a key that already exists; it does not add new ones.
            Assert.True(settingsDao.UpdateEmailSettings("serverPort", "2525"));
            Assert.False(settingsDao.UpdateEmailSettings("noSuchKey", "1"));

            var settings = settingsDao.GetNotificationSettings();
            Assert.Equal("tsms@example.com", settings.MailFrom);
            // Port text is parsed to an int, 'False' to a bool, and a key never inserted comes
            // back null.
            Assert.Equal(2525, settings.ServerPort);
            Assert.False(settings.EnableSSL);
            Assert.Null(settings.ServerAddress);
        }

        [Fact]
        public void MailsGoToEachSubscriberThroughTheConfiguredServer()
        {
            using var sink = new SmtpSink(Path.Combine(Dir, "mail"));
            // These settings point the sender at the sink's local port without SSL.
            Sql($"INSERT INTO NotificationSettings VALUES ('mailFrom','tsms@example.com'),('mailPwd','pw'),('serverAddress','127.0.0.1'),('serverPort','{sink.Port}'),('enableSSL','false'),('senderName','TSMS')");
            dao.AddNotification(new Notification(1, 3, "a@example.com", null, 7));
            dao.AddNotification(new Notification(1, 3, "b@example.com", null, 7));
            var settings = new NotificationSettingsDAO().GetNotificationSettings();
            var subscribers = dao.GetNotificationsWithTunnelId(1, 3, 7);

            Email.SendEmails(subscribers, settings, "隧道警報", "地震警報內容");
            // The test mail goes to the first subscriber only.
            Email.SendTestingEmails(subscribers.GetRange(0, 1), settings);

            var mails = sink.Messages();
            // Two alert mails, one per subscriber in lookup order, then the single test mail.
            Assert.Equal(3, mails.Count);
            Assert.Equal(("tsms@example.com", "a@example.com", "隧道警報", "地震警報內容"), (mails[0].From, mails[0].To, mails[0].Subject, mails[0].Body));
            Assert.Equal("b@example.com", mails[1].To);
            Assert.Equal(("a@example.com", "TSMS_API_WEB 測試信", "您看到此信，代表通知模組發送信件成功。"), (mails[2].To, mails[2].Subject, mails[2].Body));
        }
    }

    public class HelperTests
    {
        [Fact]
        public void StationStringsSplitThousandsAndRoundTheRest()
        {
            // 12345.678 splits into 12 thousands and 345.678, and the remainder is rounded to two
            // decimals.
            Assert.Equal("12 + 345.68", TSMS_Mod.GetStaStr(12345.678f));
            // Negative stations floor the thousands part: −50 = −1 × 1000 + 950.
            Assert.Equal("-1 + 950", TSMS_Mod.GetStaStr(-50f));
        }

        [Fact]
        public void IsDateAcceptsDatesAndDateStringsOnly()
        {
            Assert.True(Information.IsDate("2024/03/05"));
            Assert.True(Information.IsDate(new DateTime(2024, 3, 5)));
            Assert.False(Information.IsDate("not a date"));
            // A number is rejected even when its digits could read as a date.
            Assert.False(Information.IsDate(20240305));
        }
    }
}
