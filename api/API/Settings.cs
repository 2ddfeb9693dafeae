namespace TSMS_API.API
{
    /// <summary>
    /// The settings the caller sets at start; each has a plain default.
    /// </summary>
    public class Settings
    {
        public static Settings Instance { get; } = new Settings();

        public string ConnectionString { get; set; } = "Data Source=tsms.db";

        /// <summary>Folder for generated images and thumbnails.</summary>
        public string OutputDir { get; set; } = "output";

        /// <summary>Root of the stored files (documents, drawings, photos); folders below it come from the rows.</summary>
        public string FileRoot { get; set; } = "files";

        /// <summary>Address of the weather open-data service that Patrol's CheckClimateInfo downloads the feeds from.</summary>
        public string OpenDataUrl { get; set; } = "http://opendata.cwb.gov.tw/opendataapi";
    }
}
