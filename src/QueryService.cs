/*
 * Static facade that hands tunnel, structure, project, sector, section and engineering-office
 * lookups to API.Service, mostly returning its id-and-name pairs unchanged. The static constructor
 * loads log4net settings once, before any member of the type runs. A few methods reshape what the
 * service returns. The station range is unpacked from a two-entry list, the project lookup first
 * resolves the owning tunnel, and the station lookup keeps only the first entry. No state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TSMS_API.Web {
    public class QueryService {

        /// <summary>
        /// Both nested exceptions use their own type name as the message text.
        /// </summary>
        public class InvalidSectorData : System.Exception {
            public InvalidSectorData() : base("InvalidSectorData") { }
        }


        public class DataNotExistException : System.Exception {
            public DataNotExistException() : base("DataNotExistException") { }
        }

        static QueryService()
        {
            // The relative path is resolved against the process's current working directory, not
            // the assembly's folder.
            log4net.Config.XmlConfigurator.Configure(new FileInfo("./log4net.config"));
        }

        public static List<KeyValuePair<int, string>> FindTunnelsByEnginerringOffice(int engineeringOfficeId)
        {
            return API.Service.FindTunnelsByEnginerringOffice(engineeringOfficeId);
        }

        public static List<KeyValuePair<int, string>> FindTunnelsBySection(int sectionId)
        {
            return API.Service.FindTunnelsBySection(sectionId);
        }

        public static API.Service.TunnelHierarcy GetTunnelHierarcy(int tunnelId)
        {
            return API.Service.GetTunnelHierarcy(tunnelId);
        }

        public static List<KeyValuePair<int, string>> FindStructures(int tunnelId)
        {
            return API.Service.FindStructuresName(tunnelId);
        }

        public static List<KeyValuePair<int, string>> FindGalleryStructures(int tunnelId)
        {
            return API.Service.FindGalleryStructName(tunnelId);
        }

        public static KeyValuePair<float, float> FindMaxMinStationInfo(int structureId)
        {
            // Entry 0 becomes the pair's Key and entry 1 its Value, so the list must hold at least
            // two entries. A null result gives (0, 0). For example, [(a, 120.5), (b, 80.0)] yields
            // Key 120.5 and Value 80.0.
            var info = API.Service.FindMaxMinStationInfo(structureId);
            return info != null ? new KeyValuePair<float, float>(info[0].Value, info[1].Value) : new KeyValuePair<float, float>();
        }

        public static List<KeyValuePair<int, string>> FindProjects(int structureId)
        {
            // The service also needs the tunnel id, so it is looked up from the structure first,
            // which takes two service calls.
            int tunnelId = API.Service.GetTunidByTunStructure(structureId);
            return API.Service.FindProjectsByStructure(tunnelId, structureId);
        }

        public static List<KeyValuePair<int, string>> FindProjectsByGallery(int tunnelId,int structureId)
        {
            
            // Unlike FindProjects, the caller supplies the tunnel id directly, so no lookup is
            // made.
            return API.Service.FindProjectsByGallery(tunnelId, structureId);
        }

        public static List<KeyValuePair<int, string>> FindSectors(int structureId)
        {
            return API.Service.FindSectorName(structureId);
        }

        public static List<KeyValuePair<int, string>> FindSectionsByEnginerringOffice(int engineeringOfficeId)
        {
            return API.Service.FindSectionName(engineeringOfficeId);
        }

        public static List<KeyValuePair<int, string>> FindALLEngineeringOffice()
        {
            return API.Service.FindALLEngineeringOffice();
        }

        public static float FindStationBySectorid(int structure, int sectorId)
        {
            // Only the first entry's value is returned. An empty list throws
            // ArgumentOutOfRangeException, and a null result throws NullReferenceException.
            return API.Service.FindStationBySectorid(structure, sectorId)[0].Value;
        }

        public static string GetSectorNameByStation(int tunnelId, float station)
        {
            return API.Service.GetSectorNameByStation(tunnelId, station);
        }

        public static List<KeyValuePair<int, string>> FindALLSection()
        {
            // This is the overload without an office id, unlike FindSectionsByEnginerringOffice,
            // which passes one.
            return API.Service.FindSectionName();
        }

        public static List<KeyValuePair<int, string>> FindALLTunnel()
        {
            // Calls the overload without an office id; the set of tunnels returned is decided by
            // API.Service.
            return API.Service.FindTunnelsByEnginerringOffice();
        }
    }
}
