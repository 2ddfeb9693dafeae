using TSMS_API.API;

namespace TSMS_API.ImageInspect
{
    /// <summary>The image strip of a structure in a project: imgarea "1" is a left image, "2" a right one.</summary>
    public class ImageInfoRecord
    {
        public TableView<Inner2> Master { get; set; } = new TableView<Inner2>();
        public string DistFile { get; set; }

        public class Inner2
        {
            public string imgarea;
            public string imgfile;
        }
    }

    public static class QueryService
    {
        /// <summary>
        /// The strip's images between the stations, by station and then left before right, and the
        /// project's distance file; null where there is no image. The last parameter is 0 from
        /// every caller and not read.
        /// </summary>
        public static ImageInfoRecord QueryImageInfoRange(int tsId, int projectId, float startStation, float endStation, int unused)
        {
            var record = new ImageInfoRecord();
            record.Master.Rows = Db.Rows<ImageInfoRecord.Inner2>("SELECT imgarea, imgfile FROM InspectImage WHERE tsid = @tsid AND projid = @pid " +
                "AND station BETWEEN @s AND @e ORDER BY station, imgarea, id", ("tsid", tsId), ("pid", projectId), ("s", startStation), ("e", endStation));
            if (record.Master.Rows.Count == 0) return null;
            record.DistFile = (string)Db.Scalar("SELECT distfile FROM InspectImageDist WHERE tsid = @tsid AND projid = @pid", ("tsid", tsId), ("pid", projectId));
            return record;
        }
    }
}
