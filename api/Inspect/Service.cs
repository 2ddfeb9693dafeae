using System.Collections.Generic;
using TSMS_API.API;

namespace TSMS_API.Inspect
{
    public static class Service
    {
        /// <summary>The other structures (installations beside the tunnel) of a tunnel, by id.</summary>
        public static List<KeyValuePair<int, string>> FindOtherStructures(int tunnelId) =>
            Db.Pairs("SELECT id, name FROM OtherStructure WHERE tid = @tid ORDER BY id", ("tid", tunnelId));
    }
}
