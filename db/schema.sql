-- SQLite schema of every table the queries read or write. Plainest form: one CREATE TABLE each.
-- Types are declared as SQL Server's, so stubs/SqlClient.cs returns values typed as its client would.

-- Notifications (src/Notification)
CREATE TABLE Notification (id INTEGER PRIMARY KEY, moduleId INT NOT NULL, subModuleId INT NOT NULL, email NVARCHAR(200), phone NVARCHAR(50), tunnelId INT NOT NULL DEFAULT 0, otherKey INT NOT NULL DEFAULT 0);
CREATE TABLE NotificationSettings ([key] NVARCHAR(50) PRIMARY KEY, [value] NVARCHAR(200));

-- Tunnel hierarchy (TSMS_API.API)
CREATE TABLE EngineeringOffice (id INTEGER PRIMARY KEY, name NVARCHAR(100) NOT NULL);
CREATE TABLE Section (id INTEGER PRIMARY KEY, officeid INT NOT NULL, name NVARCHAR(100) NOT NULL);
-- stationdiff: the offset added to a design station to give the operational station.
-- folder: the tunnel's folder under the file root (API.Settings.FileRoot).
CREATE TABLE Tunnel (id INTEGER PRIMARY KEY, sectionid INT NOT NULL, name NVARCHAR(100) NOT NULL, stationdiff REAL NOT NULL DEFAULT 0, folder NVARCHAR(200));
-- gallery: 1 for a gallery (pilot or escape tunnel), 0 for a lining structure.
CREATE TABLE TunStructure (id INTEGER PRIMARY KEY, tid INT NOT NULL, name NVARCHAR(100) NOT NULL, gallery BIT NOT NULL DEFAULT 0);
CREATE TABLE Sector (id INTEGER PRIMARY KEY, tsid INT NOT NULL, name NVARCHAR(100) NOT NULL, startstation REAL NOT NULL, endstation REAL NOT NULL);
CREATE TABLE OtherStructure (id INTEGER PRIMARY KEY, tid INT NOT NULL, name NVARCHAR(100) NOT NULL);
CREATE TABLE Shaft (id INTEGER PRIMARY KEY, tid INT NOT NULL, name NVARCHAR(100) NOT NULL);
-- kind: 1 lining, 2 gallery, 3 other structure, 4 shaft, 5 NDT, 6 water facility.
-- tsid: the structure, other structure or shaft the project inspects; structtype: the
-- "structtype" schema id of that structure (1 tunnel, 2 other installation, 3 shaft);
-- projtype: the project type GetProjType reports.
CREATE TABLE Project (id INTEGER PRIMARY KEY, tid INT NOT NULL, tsid INT NOT NULL, kind INT NOT NULL, structtype INT NOT NULL DEFAULT 1, projtype INT NOT NULL DEFAULT 1, name NVARCHAR(100) NOT NULL);
-- Named lists: ttype, structtype, NDT, report_type, drawingtype, drawingstructtype,
-- drawingfiguretype, photo_type, StaticMapType, Monitor, ...
-- Folders of stored files under API.Settings.FileRoot: infotype is a QueryService.TunnelInfoType
-- (id 0, below the tunnel's folder) or a SystemBaseInfoType (with the system record's id).
CREATE TABLE InfoFolder (infotype INT NOT NULL, id INT NOT NULL DEFAULT 0, folder NVARCHAR(200) NOT NULL);
CREATE TABLE HintFigure (id INTEGER PRIMARY KEY, filename NVARCHAR(200) NOT NULL);
CREATE TABLE SchemaList (listname NVARCHAR(50) NOT NULL, seriesid INT NOT NULL, name NVARCHAR(100) NOT NULL);

-- Lining damage records (Inspect). judge: 'A' most severe, then 'B', then 'C'. size: crack width in mm.
CREATE TABLE TunInjure (id INTEGER PRIMARY KEY, tid INT NOT NULL, tsid INT NOT NULL, projid INT NOT NULL, sectorid INT NOT NULL, station REAL NOT NULL, injuretype NVARCHAR(50), size REAL NOT NULL DEFAULT 0, judge NVARCHAR(5) NOT NULL, imagefile NVARCHAR(200));

-- Monitoring (TSMS_API.Monitor)
-- monitortype: the "Monitor" SchemaList id: 1 control point, 2 3D convergence, 3 crack, 4 water pressure,
-- 5 single water, 6 stacked water, 7 rainfall, 8 micro displacement, 9 leveling, 10 ceiling deformation,
-- 11 geodetic. geostr: geology class, 'ALL' when unclassified. installdate: 1900-01-01 when unknown.
CREATE TABLE MonitorInstall (id INTEGER PRIMARY KEY, tid INT NOT NULL, monitortype INT NOT NULL, name NVARCHAR(100) NOT NULL, station REAL NOT NULL DEFAULT 0, wgsx FLOAT NOT NULL DEFAULT 0, wgsy FLOAT NOT NULL DEFAULT 0, geostr NVARCHAR(50) NOT NULL DEFAULT 'ALL', geology NVARCHAR(200) NOT NULL DEFAULT '', structname NVARCHAR(100) NOT NULL DEFAULT '', installdate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00', photo BLOB, report NVARCHAR(200), description NVARCHAR(500));
-- station: the point's station, or its position along the instrument (micro displacement).
CREATE TABLE MonitorPoint (id INTEGER PRIMARY KEY, installid INT NOT NULL, name NVARCHAR(50) NOT NULL, station REAL NOT NULL DEFAULT 0, photo BLOB, description NVARCHAR(500));
-- Reference images of a tunnel's monitor type, files under API.Settings.FileRoot.
CREATE TABLE MonitorRefImage (tid INT NOT NULL, monitortype INT NOT NULL, refimg1 NVARCHAR(200), refimg2 NVARCHAR(200));
-- Every reading; v1..v3 by monitortype: 1 N, E, height (m); 2 horizontal, vertical displacement (mm);
-- 3 crack width (mm); 4 pressure (kPa); 5 water flow (L/min); 6 flow (L/min), accumulated flow (m3);
-- 7 rainfall (mm); 8 displacement, deformation (mm); 9 height (m), accumulated settlement (mm);
-- 10 vertical, horizontal deformation (mm); 11 east, north, up displacement (mm).
CREATE TABLE MonitorReading (id INTEGER PRIMARY KEY, installid INT NOT NULL, pointid INT NOT NULL, monitortype INT NOT NULL, readdate DATETIME NOT NULL, v1 REAL NOT NULL DEFAULT 0, v2 REAL NOT NULL DEFAULT 0, v3 REAL NOT NULL DEFAULT 0);
-- Warning levels of an installation's readings (on v1; leveling on v2), compared by absolute value.
CREATE TABLE MonitorWarning (installid INT NOT NULL, monitortype INT NOT NULL, name NVARCHAR(50) NOT NULL, value REAL NOT NULL);
-- Instrument repairs (chart annotations): pointid 0 for the whole installation; fixdate 1900-01-01 while unrepaired.
CREATE TABLE MonitorRepair (id INTEGER PRIMARY KEY, installid INT NOT NULL, pointid INT NOT NULL DEFAULT 0, faildate DATETIME NOT NULL, fixdate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00', description NVARCHAR(500));
