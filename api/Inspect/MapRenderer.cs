using TSMS_API.Web;

namespace TSMS_API.Inspect
{
    /// <summary>
    /// STAND-IN for the map renderer (wall and road maps, liner health map and its side bar): the
    /// real drawing engine is not available, so each map is a blank 1x1 PNG written through
    /// Util.OutputImage, named by the map and the arguments it was asked for, and its path returned.
    /// </summary>
    internal static class MapRenderer
    {
        private static readonly byte[] BlankPng = System.Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        public static string Draw(string name, params int[] arguments) => Util.OutputImage(BlankPng, name, arguments);

        /// <summary>The wall and road maps of an inspection view.</summary>
        public static TunMapRecord Maps(string kind, int tunnelId, int structureId, int projectId, int comparisonProjectId, int startSectorId,
            int endSectorId, bool injureLable, int scale, bool repairPlotMode, bool comparePlotMode)
        {
            int[] arguments = { tunnelId, structureId, projectId, comparisonProjectId, startSectorId, endSectorId,
                injureLable ? 1 : 0, scale, repairPlotMode ? 1 : 0, comparePlotMode ? 1 : 0 };
            return new TunMapRecord { TunWallMap = Draw(kind + "WallMap", arguments), TunRoadMap = Draw(kind + "RoadMap", arguments) };
        }
    }
}
