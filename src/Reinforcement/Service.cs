/*
 * Serves the repair-record screens with selection lists of projects, tunnels, structure types and
 * structures, and two table views of repair records. FindProjects, FindTunnels and both
 * QueryWebView methods first map the incoming tunnelId to a section id through
 * API.Service.FindSectionidByTunid and query by that section. FindTunnels, FindStructureTypes and
 * FindStructures put an "ALL" entry with key 0 first, while FindProjects does not. Both
 * QueryWebView methods throw DataNotExistException on a null or empty result. QueryWebView1 also
 * turns the before and after photo file names into paths under result.PhotoPath.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using TSMS_API.Web._VB;
using API = TSMS_API.API;
using Inspect = TSMS_API.Inspect;
using Rehabilitation = TSMS_API.Rehabilitation;
using Shaft = TSMS_API.Shaft;

namespace TSMS_API.Web.Reinforcement
{
    using log4net;

    public class Service
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(Service));

        public class WebView1
        {
            public API.TableView<ExpandoObject> RepairRecords { get; set; }
        }

        public class WebView2
        {
            public API.TableView<ExpandoObject> RepairOtherRecords { get; set; }
        }

        /// <summary>
        /// 搜寻工程名
        /// </summary>
        /// <param name="tunnelId">区间或断面数据编号</param>
        public static List<KeyValuePair<int, string>> FindProjects(int tunnelId)
        {
            int sectionId = API.Service.FindSectionidByTunid(tunnelId);
            var data = Rehabilitation.QueryService.QueryRepairProjectInfo(sectionId, 0);
            var items = new List<KeyValuePair<int, string>>();
            // A null result and a result with no rows both give an empty list. Keys are the
            // Repairid values and the text is Data1.
            if (!Information.IsNothing(data) && data.Master.Rows.Count > 0)
            {
                foreach (var row in data.Master.Rows)
                    items.Add(new KeyValuePair<int, string>(row.Repairid, row.Data1));
            }
            return items;
        }

        /// <summary>
        /// 搜寻所有区间
        /// </summary>
        /// <param name="tunnelId">区间或断面数据编号</param>
        public static List<KeyValuePair<int, string>> FindTunnels(int tunnelId)
        {
            int sectionId = API.Service.FindSectionidByTunid(tunnelId);
            var items = API.Service.FindTunnelsBySection(sectionId);
            // Insert puts the "ALL" entry at index 0 of the list returned by FindTunnelsBySection.
            items.Insert(0, new KeyValuePair<int, string>(0, "ALL"));
            return items;
        }

        /// <summary>
        /// 搜寻结构种类供选择用
        /// </summary>
        public static List<KeyValuePair<int, string>> FindStructureTypes(int tunnelId)
        {
            var items = new List<KeyValuePair<int, string>>();
            // The tunnelId is used only in this check. A tunnelId of 0 returns a completely empty
            // list with no "ALL" entry, and otherwise the schema is read without reference to the
            // tunnel.
            if (tunnelId == 0) return items;

            items.Add(new KeyValuePair<int, string>(0, "ALL"));
            DataTable dt = API.QueryService.GetSchemaData("structtype", 0);
            if (dt.Rows.Count > 0)
            {
                // Each key is the row's seriesid text converted to an integer, and each value is
                // its name. A table with no rows leaves only "ALL".
                foreach (DataRow dr in dt.Rows)
                    items.Add(new KeyValuePair<int, string>(Conversions.ToInteger(dr["seriesid"].ToString()), dr["name"].ToString()));
            }
            return items;
        }

        /// <summary>
        /// 搜寻结构名的资料
        /// </summary>
        /// <param name="tunnelId">区间或断面数据编号</param>
        /// <param name="structTypeId">结构名编号</param>
        public static List<KeyValuePair<int, string>> FindStructures(int tunnelId, int structTypeId)
        {
            // If either id is 0, the method returns an empty list without "ALL". By contrast, a
            // type that matches no case below still yields a list holding only "ALL".
            if (structTypeId == 0 || tunnelId == 0) return new List<KeyValuePair<int, string>>();
            List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>();

            // Only the tunnel, other-installation and shaft types fill items. Any other type
            // leaves it empty, so the list offers only "ALL".
            switch (structTypeId)
            {
                case (int)ConstService.StructTypes.Tunnel:
                    items = API.Service.FindStructuresName(tunnelId, 0);
                    break;
                case (int)ConstService.StructTypes.OtherInstallation:
                    items = Inspect.Service.FindOtherStructures(tunnelId);
                    break;
                case (int)ConstService.StructTypes.Shaft:
                    items = Shaft.Service.FindShafts(tunnelId);
                    break;
            }
            // "ALL" is inserted at index 0 of whichever list the matching helper returned, or of
            // the empty list.
            items.Insert(0, new KeyValuePair<int, string>(0, "ALL"));
            return items;
        }

        /// <summary>
        /// 查寻补修记录
        /// </summary>
        public static WebView1 QueryWebView1(int tunnelId, int projectId, int tunnelId2, int structTypeId = 0, int structId = 0, bool debug = true)
        {
            var view = new WebView1();

            // The outer tunnelId only selects the section. tunnelId2, structTypeId and structId
            // are passed to the query unchanged, with 0 as the default for both structure
            // arguments.
            int sectionId = API.Service.FindSectionidByTunid(tunnelId);
            var result = Rehabilitation.QueryService.QueryRepairRecords(sectionId, projectId, tunnelId2, structTypeId, structId);
            if (debug)
                logger.Debug(String.Format("\n{0}: {1}(sectionId={2}, projectId={3}, tunnelId2={4}, structTypeId={5}, structId={6})",
                                          "WebView1.RepairRecords", "TSMS_API.Rehabilitation.QueryService.QueryRepairRecords",
                                          sectionId, projectId, tunnelId2, structTypeId, structId));

            // Checking for null before reading Master.Rows avoids a null dereference. An empty
            // result throws instead of returning an empty view.
            if (Information.IsNothing(result) || result.Master.Rows.Count == 0) throw new QueryService.DataNotExistException();
            // The callback receives a column index, the source row and the new row. Indices 9 and
            // 10 fill the photo fields here and return 0. Every other index returns i + 1, so
            // index 3 returns 4.
            view.RepairRecords = Util.ToGenericTableView<Rehabilitation.RepairRecords.Inner2>(result.Master, (int i, object row, ExpandoObject newRow) =>
            {
                dynamic newRow2 = newRow;
                switch (i)
                {
                    case 9:	// 写真貼付欄(作業前)
                        // Data10 keeps the bare file name and BeforePhoto gets PhotoPath, a
                        // backslash and that name. For example, "a.jpg" becomes PhotoPath\a.jpg,
                        // while a null or empty name gives "".
                        string fileName = (string)Util.GetAttr<object>(row, "_imageNameData10");
                        newRow2.Data10 = fileName;
                        if (!String.IsNullOrEmpty(fileName))
                            newRow2.BeforePhoto = result.PhotoPath + "\\" + fileName;
                        else
                            newRow2.BeforePhoto = "";
                        return 0;
                    case 10: // 写真貼付欄(作業後)
                        // The after-work photo uses the same rule, but it reads _imageNameData11
                        // and writes to Data11 and AfterPhoto.
                        fileName = (string)Util.GetAttr<object>(row, "_imageNameData11");
                        newRow2.Data11 = fileName;
                        if (!String.IsNullOrEmpty(fileName))
                            newRow2.AfterPhoto = result.PhotoPath + "\\" + fileName;
                        else
                            newRow2.AfterPhoto = "";
                        return 0;
                    default:
                        return i + 1;
                }
            });
            return view;
        }

        /// <summary>
        /// 查寻其他补修记录
        /// </summary>
        public static WebView2 QueryWebView2(int tunnelId, int projectId, int tunnelId2, bool debug = true)
        {
            var view = new WebView2();

            int sectionId = API.Service.FindSectionidByTunid(tunnelId);
            var result = Rehabilitation.QueryService.QueryRepairOtherRecords(sectionId, projectId, tunnelId2);
            if (debug)
                logger.Debug(String.Format("\n{0}: {1}(sectionId={2}, projectId={3}, tunnelId2={4})",
                                          "WebView2.RepairOtherRecords", "TSMS_API.Rehabilitation.QueryService.QueryRepairOtherRecords",
                                          sectionId, projectId, tunnelId2));

            if (Information.IsNothing(result) || result.Master.Rows.Count == 0) throw new QueryService.DataNotExistException();
            // No callback is passed, so no column here gets the photo-path handling used in
            // QueryWebView1.
            view.RepairOtherRecords = Util.ToGenericTableView<Rehabilitation.RepairOtherRecords.Inner2>(result.Master);
            return view;
        }
    }
}
