using System.Collections.Generic;
using TSMS_API.API;

namespace TSMS_API.Shaft
{
    public static class Service
    {
        /// <summary>The shafts of a tunnel, by id.</summary>
        public static List<KeyValuePair<int, string>> FindShafts(int tunnelId) =>
            Db.Pairs("SELECT id, name FROM Shaft WHERE tid = @tid ORDER BY id", ("tid", tunnelId));
    }
}
