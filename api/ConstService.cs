namespace TSMS_API
{
    public static class ConstService
    {
        /// <summary>The "structtype" list's ids.</summary>
        public enum StructTypes { Tunnel = 1, OtherInstallation = 2, Shaft = 3 }
    }
}
