/*
 * Reads, inserts and deletes rows of the Notification table with parameterised SQL. Lookups filter
 * by module and submodule plus either tunnelId or otherKey, pass every column to the full
 * Notification constructor, and return a list that is empty when nothing matches. Inserts return
 * the id generated by the database, and deletes report whether any row was removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace TSMS_API.Web.Notification
{
    /// <summary>
    /// Each method opens its own connection and closes it before returning. If an exception is
    /// thrown first, the connection and reader are still closed.
    /// </summary>
    public class NotificationDAO
    {
        public List<Notification> GetNotificationsWithTunnelId(int moduleId, int subModuleId, int tunnelId)
        {
            List<Notification> list = new List<Notification>();

            using SqlConnection conn = TSMS_API.Web.Database.GetConnection();
            conn.Open();

            // A row must match all three filters; the order of the AddWithValue calls does not
            // matter because parameters bind by name.
            SqlCommand cmd = new SqlCommand("SELECT * FROM [Notification] WHERE [tunnelId]=@tunnelId AND [moduleId]=@moduleId AND [subModuleId]=@subModuleId", conn);
            cmd.Parameters.AddWithValue("moduleId", moduleId);
            cmd.Parameters.AddWithValue("subModuleId", subModuleId);
            cmd.Parameters.AddWithValue("tunnelId", tunnelId);
            using var dr = cmd.ExecuteReader();

            while (dr.Read())
            {
                // Convert.ToString turns a NULL email or phone into an empty string, while
                // Convert.ToInt32 throws InvalidCastException on a NULL integer column such as
                // otherKey.
                list.Add(new Notification(Convert.ToInt32(dr["id"]),
                        Convert.ToInt32(dr["moduleId"]), Convert.ToInt32(dr["subModuleId"]), Convert.ToString(dr["email"]), 
                        Convert.ToString(dr["phone"]),Convert.ToInt32(dr["tunnelId"]), Convert.ToInt32(dr["otherKey"])));
            }
            dr.Close();
            conn.Close();

            return list;
        }

        public List<Notification> GetNotificationsWithOtherKey(int moduleId, int subModuleId, int otherKey)
        {
            List<Notification> list = new List<Notification>();

            using SqlConnection conn = TSMS_API.Web.Database.GetConnection();
            conn.Open();

            // Same as GetNotificationsWithTunnelId, except that otherKey replaces tunnelId in the
            // filter.
            SqlCommand cmd = new SqlCommand("SELECT * FROM [Notification] WHERE [moduleId]=@moduleId AND [subModuleId]=@subModuleId AND [otherKey]=@otherKey", conn);
            cmd.Parameters.AddWithValue("moduleId", moduleId);
            cmd.Parameters.AddWithValue("subModuleId", subModuleId);
            cmd.Parameters.AddWithValue("otherKey", otherKey);
            using var dr = cmd.ExecuteReader();

            while (dr.Read())
            {
                list.Add(new Notification(Convert.ToInt32(dr["id"]),
                        Convert.ToInt32(dr["moduleId"]), Convert.ToInt32(dr["subModuleId"]), Convert.ToString(dr["email"]),
                        Convert.ToString(dr["phone"]), Convert.ToInt32(dr["tunnelId"]), Convert.ToInt32(dr["otherKey"])));
            }
            dr.Close();
            conn.Close();

            return list;
        }

        /// <summary>
        /// Returns the email column of the row with this id, or an empty string when no such row
        /// exists.
        /// </summary>
        public string GetNotificationNameWithId(int id)
        {
            string name = "";

            using SqlConnection conn = TSMS_API.Web.Database.GetConnection();
            conn.Open();

            SqlCommand cmd = new SqlCommand("SELECT * FROM [Notification] WHERE [id]=@id", conn);
            cmd.Parameters.AddWithValue("id", id);
            using var dr = cmd.ExecuteReader();

            if (dr.Read())
            {
                name = Convert.ToString(dr["email"]);
            }
            dr.Close();
            conn.Close();

            return name;
        }
        
        public int AddNotification(Notification notification)
        {
            using SqlConnection conn = TSMS_API.Web.Database.GetConnection();
            conn.Open();

            // OUTPUT INSERTED.ID makes ExecuteScalar return the new row's id; the (int) cast
            // requires that column to be an int.
            SqlCommand cmd = new SqlCommand("insert into [Notification] (moduleId, subModuleId, email, phone, tunnelId, otherKey) OUTPUT INSERTED.ID VALUES (@moduleId, @subModuleId, @email, @phone, @tunnelId, @otherKey)", conn);
            cmd.Parameters.AddWithValue("email", notification.Email);
            // A null Phone is sent as DBNull so the column gets NULL, while TunnelId or OtherKey
            // left unset by a constructor is stored as 0.
            cmd.Parameters.AddWithValue("phone", notification.Phone ?? (object)DBNull.Value);
            cmd.Parameters.AddWithValue("moduleId", notification.ModuleId);
            cmd.Parameters.AddWithValue("subModuleId", notification.SubModuleId);
            cmd.Parameters.AddWithValue("tunnelId", notification.TunnelId);
            cmd.Parameters.AddWithValue("otherKey", notification.OtherKey);

            int newId = (int) cmd.ExecuteScalar();

            conn.Close();
            return newId;
        }

        public bool DelNotification(int id)
        {
            using SqlConnection conn = TSMS_API.Web.Database.GetConnection();
            conn.Open();

            SqlCommand cmd = new SqlCommand("delete from [Notification] where id=@id", conn);
            cmd.Parameters.AddWithValue("id", id);

            //執行刪除
            bool success = true;
            // ExecuteNonQuery returns the affected row count, so an id that matches no row yields
            // false.
            if (cmd.ExecuteNonQuery() <= 0)
            {
                success = false;
            }

            conn.Close();
            return success;
        }	
    }
}
