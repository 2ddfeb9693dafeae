// A short try of the library: builds a database from db/schema.sql, puts in one office, one
// section, one tunnel with two structures, a few sectors and projects, and prints what some of
// the lookups return.
using System;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;
using TSMS_API.Web;

// Both the current thread and threads started later use zh-TW, so the culture-dependent formatting
// of the printed values is the same on any machine.
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("zh-TW");
string db = Path.Combine(Path.GetTempPath(), "tsms-example.db");
// File.Delete does nothing when the file is absent. Removing an old copy keeps the fixed ids of
// the INSERTs below from colliding with rows left by a previous run.
File.Delete(db);
TSMS_API.API.Settings.Instance.ConnectionString = "Data Source=" + db;
TSMS_API.API.Settings.Instance.OutputDir = Path.Combine(Path.GetTempPath(), "tsms-example-output");

// The loop walks up from the program's folder until it reaches one that holds db/schema.sql. If no
// folder up to the drive root has it, GetDirectoryName returns null and Path.Combine throws.
string root = AppContext.BaseDirectory;
while (!File.Exists(Path.Combine(root, "db", "schema.sql"))) root = Path.GetDirectoryName(root);
// This connection is used only for seeding and is closed at the end of the using block, before any
// lookup below.
using (var conn = new SqliteConnection(TSMS_API.API.Settings.Instance.ConnectionString))
{
    conn.Open();
    var cmd = conn.CreateCommand();
    // The schema and the seed rows go in one command text; Microsoft.Data.Sqlite runs each
    // statement of the text in turn.
    cmd.CommandText = File.ReadAllText(Path.Combine(root, "db", "schema.sql")) + @"
        INSERT INTO EngineeringOffice VALUES (1, '北區養護工程分局');
        INSERT INTO Section VALUES (1, 1, '基隆工務段');
        INSERT INTO Tunnel VALUES (1, 1, '八堵隧道', 100, 'badu');
        INSERT INTO TunStructure VALUES (1, 1, '北上線', 0), (2, 1, '南下線', 0);
        INSERT INTO Sector VALUES (1, 1, 'N01', 12000, 12050), (2, 1, 'N02', 12050, 12100), (3, 2, 'S01', 12010, 12060);
        INSERT INTO Project VALUES (1, 1, 1, 1, 1, 1, '112年定期檢測'), (2, 1, 2, 1, 1, 1, '112年南下線檢測');";
    cmd.ExecuteNonQuery();
}

foreach (var office in QueryService.FindALLEngineeringOffice())
    Console.WriteLine($"工程處 {office.Key}: {office.Value}");
foreach (var tunnel in QueryService.FindALLTunnel())
{
    var h = QueryService.GetTunnelHierarcy(tunnel.Key);
    Console.WriteLine($"隧道 {tunnel.Key}: {h.OfficeName} / {h.SectionName} / {h.TunnelName}");
    foreach (var structure in QueryService.FindStructures(tunnel.Key))
    {
        var range = QueryService.FindMaxMinStationInfo(structure.Key);
        Console.WriteLine($"  結構 {structure.Value}: 里程 {range.Key} ~ {range.Value}");
        foreach (var sector in QueryService.FindSectors(structure.Key))
            Console.WriteLine($"    區段 {sector.Value} 起點 {QueryService.FindStationBySectorid(structure.Key, sector.Key)}");
        foreach (var project in QueryService.FindProjects(structure.Key))
            Console.WriteLine($"    檢測計畫 {project.Key}: {project.Value}");
    }
}
Console.WriteLine("里程 12075 所在區段: " + QueryService.GetSectorNameByStation(1, 12075));
