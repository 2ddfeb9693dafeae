/*
 * Reads and updates the NotificationSettings key-value table that supplies the mail server
 * settings. Reading walks every row and assigns each known key to the matching property, and
 * updating rewrites the value of one existing row.
 */
using System;
using System.Data.SqlClient;

namespace TSMS_API.Web.Notification
{
    public class NotificationSettingsDAO
    {
        public NotificationSettings GetNotificationSettings()
        {
            NotificationSettings settings = new NotificationSettings();

            using SqlConnection conn = TSMS_API.Web.Database.GetConnection();
            conn.Open();

            SqlCommand cmd = new SqlCommand("SELECT * FROM [NotificationSettings]", conn);
            using var dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                string key = Convert.ToString(dr["Key"]);
                string value = Convert.ToString(dr["Value"]);

                // Unknown keys are ignored, a missing key leaves its property at null, 0 or false,
                // and a repeated key keeps the value of its last row. serverPort must parse as an
                // integer and enableSSL as True or False in any case, or Convert throws
                // FormatException.
                switch (key)
                {
                    case "mailFrom":
                        settings.MailFrom = value;
                        break;
                    case "mailPwd":
                        settings.MailPwd = value;
                        break;
                    case "serverAddress":
                        settings.ServerAddress = value;
                        break;
                    case "serverPort":
                        settings.ServerPort = Convert.ToInt32(value);
                        break;
                    case "enableSSL":
                        settings.EnableSSL = Convert.ToBoolean(value);
                        break;
                    case "senderName":
                        settings.SenderName = value;
                        break;
                }
            }

            dr.Close();
            conn.Close();

            return settings;
        }

        /// <summary>
        /// Changes only a key that already exists and inserts nothing, so an absent key returns
        /// false.
        /// </summary>
        public bool UpdateEmailSettings(string key, string value)
        {
            using SqlConnection conn = TSMS_API.Web.Database.GetConnection();
            conn.Open();

            SqlCommand cmd = new SqlCommand("UPDATE [NotificationSettings] SET [value]=@value WHERE [key]=@key", conn);
            cmd.Parameters.AddWithValue("key", key);
            cmd.Parameters.AddWithValue("value", value);

            bool success = true;
            

            //執行更新
            if (cmd.ExecuteNonQuery() <= 0)
            {
                success = false;
            }
            conn.Close();

            return success;
        }
    }
}
