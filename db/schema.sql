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

-- Inspection (TSMS_API.Inspect, TSMS_API.ImageInspect). Damage records are TunInjure above.
-- NDT records of an NDT project (kind 5); ndtid: the "NDT" list entry of the method; files in the tunnel's photo folder.
CREATE TABLE NDTInspect (id INTEGER PRIMARY KEY, projid INT NOT NULL, ndtid INT NOT NULL, station REAL NOT NULL, position NVARCHAR(50), inspectdate DATETIME, thickness REAL, strength REAL, voiddepth REAL, cover REAL, judge NVARCHAR(5), remark NVARCHAR(200), datafile NVARCHAR(200), photo1 NVARCHAR(200), photo2 NVARCHAR(200));
-- The map and legend image of an NDT project's method.
CREATE TABLE NDTMap (projid INT NOT NULL, ndtid INT NOT NULL, mapfile NVARCHAR(200), legendfile NVARCHAR(200));
-- An other structure's start and end stations and reference photos (files in the tunnel's photo folder).
CREATE TABLE OtherStructureInfo (osid INT NOT NULL, startstation REAL, endstation REAL, image1 NVARCHAR(200), image2 NVARCHAR(200));
-- Inspection records of an other structure in a project (kind 3).
CREATE TABLE OtherStructureInspect (id INTEGER PRIMARY KEY, projid INT NOT NULL, osid INT NOT NULL, inspectdate DATETIME, station REAL, position NVARCHAR(50), item NVARCHAR(50), injuretype NVARCHAR(50), size REAL, judge NVARCHAR(5), remark NVARCHAR(200), imagefile NVARCHAR(200));
-- Water facility inspection records of a project (kind 6).
CREATE TABLE WaterAuxInspect (id INTEGER PRIMARY KEY, projid INT NOT NULL, inspectdate DATETIME NOT NULL, station REAL, facility NVARCHAR(100), condition NVARCHAR(200), judge NVARCHAR(5), remark NVARCHAR(200));
-- Image strip of a structure in a project: imgarea '1' a left image (starts a pair), '2' a right one; imgfile its path.
CREATE TABLE InspectImage (id INTEGER PRIMARY KEY, projid INT NOT NULL, tsid INT NOT NULL, station REAL NOT NULL, imgarea NVARCHAR(5) NOT NULL, imgfile NVARCHAR(300) NOT NULL);
-- The distance file of a project's image strip.
CREATE TABLE InspectImageDist (projid INT NOT NULL, tsid INT NOT NULL, distfile NVARCHAR(300));
