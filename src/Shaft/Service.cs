/*
 * Builds the data for one shaft web page: FindShafts and FindProjects forward list lookups to the
 * API services, and QueryWebView1 fills a WebView1 from four queries in turn (shaft records,
 * reference image, structure info, media records). Shaft records must exist or it throws before
 * the rest run, and the media rows reuse the photo path that came with those records.
 */
using System.Collections.Generic;
using System.Dynamic;
using TSMS_API.API;
using TSMS_API.Shaft;
using TSMS_API.Web._VB;

namespace TSMS_API.Web.Shaft
{ 
	using log4net;
	
	public class Service
	{
		public static List<KeyValuePair<int, string>> FindShafts(int tunnelId)
		{
			return TSMS_API.Shaft.Service.FindShafts(tunnelId);
		}
		
		public static List<KeyValuePair<int, string>> FindProjects(int tunnelId, int shaftId)
		{
			return TSMS_API.API.Service.FindProjectsByShaft(tunnelId, shaftId);
		}
		private static readonly ILog logger = LogManager.GetLogger(typeof(Service));
		public static WebView1 QueryWebView1(int tunnelId, int shaftId, int projectId, bool debug = true)
		{
			var ret = new WebView1();
			var data = TSMS_API.Shaft.QueryService.QueryShaftRecords(projectId, shaftId, 0);
			if (debug)
			{
				logger.Debug(string.Format("\n{0}: {1}(projectId={2}, shaftId={3}, 0)",
					"WebView1.RefImage, WebView1.ShaftRecords",
					"TSMS_API.Shaft.QueryService.QueryShaftRecords",
					projectId,
					shaftId));
			}
			// Throws DataNotExistException when the record query returns null or a master table
			// with no rows, so no image, structure or media query is made.
			if (!(!Information.IsNothing(data) && (data.Master.Rows.Count > 0)))
			{
				throw new QueryService.DataNotExistException();
			}
			ret.RefImage = TSMS_API.Shaft.QueryService.QueryShaftReferenceImage(tunnelId);
			int curIndex;
			var query = TSMS_API.Shaft.QueryService.QueryShaftStructureInfo(tunnelId, shaftId);
			if (debug)
			{
				logger.Debug(string.Format("\n{0}: {1}(tunnelId={2}, shaftId={3}, 0)",
					"WebView1.Labels, WebView1.Values",
					"TSMS_API.Shaft.QueryService.QueryShaftStructureInfo",
					tunnelId,
					shaftId));
			}
			// With no structure info, Labels and Values stay null rather than empty.
			if (!Information.IsNothing(query) && (query.Master.Rows.Count > 0))
			{
				ret.Labels = new List<string>();
				ret.Values = new List<string>();
				foreach (var row in query.Master.Rows)
				{
					{
						// Header 0 is skipped, and each later header is paired with the "_Data"
						// attribute one past its position, because the skip has already moved
						// curIndex to 1 before the first += 1. For example, the second header
						// reads "_Data2".
						curIndex = 0;
						foreach (var header in query.Master.Headers)
						{
							if (curIndex == 0)
							{
								curIndex++;
								continue;
							}
							ret.Labels.Add(header);
							ret.Values.Add(Util.GetAttr(row, "_Data" + (curIndex += 1)).ToString());
						}
					}
					break; // 只取第一筆
				}
			}
			ret.ShaftRecords = Util.ToGenericTableView(data.Master, delegate(int i, object row, ExpandoObject newRow)
			{
				dynamic newRow2 = newRow;
				// At column index 10, the row's "_image" name becomes Data11, and File joins that
				// name to the record set's PhotoPath with a backslash; a null or empty name gives
				// an empty File.
				if (i == 10)
				{
					string photoname = (string)Util.GetAttr(row, "_image");
					newRow2.Data11 = photoname;
					
					if (!string.IsNullOrEmpty(photoname))
					{
						newRow2.File = data.PhotoPath + "\\" + photoname;
					}
					else
					{
						newRow2.File = "";
					}
					return 0; // break
				}
				else
				{
					return i + 1; // continue
				}
			});
			int structtype = (int)ConstService.StructTypes.Shaft;
			var multimedia = TSMS_API.Shaft.QueryService.QueryMediaRecords(projectId, shaftId, structtype, 0);
			if (debug)
			{
				logger.Debug(string.Format("\n{0}: {1}(projectId={2}, shaftId={3}, structtype={4}, 0)",
					"WebView1.MediaRecords",
					"TSMS_API.Shaft.QueryService.QueryMediaRecords",
					projectId,
					shaftId,
					structtype));
			}
			if (!Information.IsNothing(multimedia) && (multimedia.Master.Rows.Count > 0))
			{
				ret.MediaRecords = Util.ToGenericTableView(multimedia.Master, delegate(int i, object row, ExpandoObject newRow)
				{
					dynamic newRow2 = newRow;
					// Index 0 takes "_Videoname" into Data1 and builds File from the shaft
					// records' PhotoPath, and index 1 takes "_Remarks" into Data2. The delegate
					// returns 0 for every index.
					switch (i)
					{
						case 0:
						{
							string videoName = (string)Util.GetAttr(row, "_Videoname");
							newRow2.Data1 = videoName;
							if (!string.IsNullOrEmpty(videoName))
							{
								newRow2.File = data.PhotoPath + "\\" + videoName;
							}
							else
							{
								newRow2.File = "";
							}
							break;
						}
						case 1:
						{
							newRow2.Data2 = Util.GetAttr(row, "_Remarks");
							break;
						}
					}
					return 0;
				});
			}
			return ret;
		}
		
		public class WebView1
		{
			public TSMS_API.API.TableView<ExpandoObject> ShaftRecords {
				get;
				set;
			}
			public string RefImage {
				get;
				set;
			}
			public TSMS_API.API.TableView<ExpandoObject> MediaRecords {
				get;
				set;
			}
			/// <summary>
			/// Labels[k] and Values[k] come from the same header column of the first structure row
			/// only.
			/// </summary>
			public List<string> Labels;
			public List<string> Values;
		}
	}
}
