/*
 * Holds one notification subscription: its module and submodule, the contact email and phone, and
 * a tunnel id or another key as its target.
 */
namespace TSMS_API.Web.Notification
{
    public class Notification
    {
        public int Id { get; set; }
        public int ModuleId { get; set; }
        public int SubModuleId { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public int TunnelId { get; set; }
        public int OtherKey { get; set; }


        public Notification(int id, int moduleId, int subModuleId, string email, string phone, int tunnelId, int otherKey)
        {
            Id = id;
            ModuleId = moduleId;
            SubModuleId = subModuleId;
            Email = email;
            Phone = phone;
            TunnelId = tunnelId;
            OtherKey = otherKey;
        }

        /// <summary>
        /// Id and OtherKey stay 0 with this constructor.
        /// </summary>
        public Notification(int moduleId, int subModuleId, string email, string phone, int tunnelId)
        {
            ModuleId = moduleId;
            SubModuleId = subModuleId;
            Email = email;
            Phone = phone;
            TunnelId = tunnelId;
        }
            
        /// <summary>
        /// Phone stays null and TunnelId 0, which AddNotification stores as DBNull and 0.
        /// </summary>
        public Notification(int moduleId, int subModuleId, string email, int otherKey)
        {
            ModuleId = moduleId;
            SubModuleId = subModuleId;
            Email = email;
            OtherKey = otherKey;
        }
    }
}
