/*
 * Comparison mode and three-state flag enums using Visual Basic values.
 */
using System.Runtime.CompilerServices;

namespace TSMS_API.Web
{
    namespace _VB
    {
        public enum CompareMethod { Binary, Text };

        public enum TriState { False = 0, True = -1, UseDefault = -2 };
    }
}
