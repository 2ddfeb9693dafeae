using System;

namespace TSMS_API.MaintainData
{
    public static partial class QueryService
    {
        /// <summary>Thrown by the pages when a query found no data.</summary>
        public class DataNotExistException : Exception
        {
        }
    }
}
