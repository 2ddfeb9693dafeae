/*
 * Builds selection lists and a damage-pattern detail view from Rehabilitation.QueryService data.
 * FindDamageForces returns the damage-force list with an "ALL" entry at key 0 placed first.
 * QueryWebView1 reads the pattern rows for one damage id and copies their text columns into
 * DamagePattern objects. It passes each row's perspective and expand-map photo data to
 * Util.OutputImage, keyed by tunnel id, damage id and row index, and stores the result. It throws
 * DataNotExistException when the query result is unchecked or has no rows.
 */
using System;
using System.Collections.Generic;
using Rehabilitation = TSMS_API.Rehabilitation;
using TSMS_API.Web._VB;

namespace TSMS_API.Web.Pattern
{
    using log4net;

    public class Service
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(Service));

        public class WebView1
        {
            public List<DamagePattern> DamagePatterns { get; set; }
            
            public class DamagePattern
            {
                public string ExpandMap { get; set; }
                public string Causes { get; set; }
                public string LoadingDir { get; set; }
                public string Feature { get; set; }
                public string Source { get; set; }
                public string Provider { get; set; }
                public string PerspectiveView { get; set; }
            }
        }

        /// <summary>
        /// 搜寻劣化损伤要因清单
        /// </summary>
        public static List<KeyValuePair<int, string>> FindDamageForces()
        {
            var items = Rehabilitation.QueryService.FindDamageForce();
            // Insert puts the "ALL" entry at index 0 of the list object the query returned, so it
            // comes before every damage force.
            items.Insert(0, new KeyValuePair<int,string>(0, "ALL"));
            return items;
        }

        /// <summary>
        /// 查寻产生损伤的构造物种类的详细资料
        /// </summary>
        public static WebView1 QueryWebView1(int tunnelId, int damageId, bool debug = true)
        {
            var view = new WebView1();

            var result = Rehabilitation.QueryService.QueryDamagePatternInfo(damageId);
            if (debug)
                logger.Debug(String.Format("\n{0}: {1}(damageId={2})",
                                           "WebView1.DamagePattern", "TSMS_API.Rehabilitation.QueryService.QueryDamagePatternInfo",
                                           damageId));

            // The || short-circuits, so Master.Rows is read only when result.Checked is true; an
            // unchecked result and an empty one both throw instead of returning an empty view.
            if (!result.Checked || result.Master.Rows.Count == 0) throw new QueryService.DataNotExistException();
            view.DamagePatterns = new List<WebView1.DamagePattern>();
            // i is the zero-based row index passed to OutputImage, so the first row's images get 0
            // and the second row's get 1; it has to be incremented after each row.
            int i = 0;
            foreach (var row in result.Master.Rows)
            {
                var item = new WebView1.DamagePattern();

                item.Causes = row.Data2;
                item.LoadingDir = row.Data3;
                item.Feature = row.Data4;

                // When the row has no perspective photo data, OutputImage is not called and
                // PerspectiveView stays null; ExpandMap below follows the same rule.
                if (!Information.IsNothing(row.PreViewPhotoData5))
                {
                    item.PerspectiveView = Util.OutputImage(row.PreViewPhotoData5, "Pattern_PerspectiveView", tunnelId, damageId, i);
                }
                else
                {
                    item.PerspectiveView = null;
                }

                if (!Information.IsNothing(row.ExpandMapData6))
                {
                    item.ExpandMap = Util.OutputImage(row.ExpandMapData6, "Pattern_ExpandMap", tunnelId, damageId, i);
                }
                else
                {
                    item.ExpandMap = null;
                }

                item.Source = row.Data7;
                item.Provider = row.Data8;

                view.DamagePatterns.Add(item);
                i++;
            }
            return view;
        }
    }
}
