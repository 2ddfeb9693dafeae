using TSMS_API.Inspect;

namespace TSMS_API.TunStatistic
{
    public static class QueryService
    {
        /// <summary>The liner health map and its side bar (legend), drawn by the renderer stand-in (Inspect.MapRenderer).</summary>
        public static TunMapRecord QueryTunLinerHealthMap(int tunnelId, int structureId, int projectId, int startSectorId, int endSectorId,
            int scale, bool injureLable)
        {
            int[] arguments = { tunnelId, structureId, projectId, startSectorId, endSectorId, scale, injureLable ? 1 : 0 };
            return new TunMapRecord { TunWallMap = MapRenderer.Draw("LinerHealthMap", arguments), SideBar = MapRenderer.Draw("LinerHealthSideBar", arguments) };
        }
    }
}
