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

-- Patrol (TSMS_API.MaintainData, TSMS_API.ControlMod)
-- stage: 1 construction, 2 operation. startdate: the day of the event; enddate: the day it was dealt with.
CREATE TABLE EventLog (id INTEGER PRIMARY KEY, stage INT NOT NULL, tid INT NOT NULL, tsid INT NOT NULL, eventtype NVARCHAR(50), startdate DATETIME NOT NULL, enddate DATETIME, event NVARCHAR(100), description NVARCHAR(2000), handling NVARCHAR(2000));
-- Frequent inspections; dates are kept as the "yyyy/M/d" text the pages write and filter on.
CREATE TABLE FrequentInspect (id INTEGER PRIMARY KEY, tid INT NOT NULL, inspectdate NVARCHAR(20) NOT NULL, weather NVARCHAR(20), violation NVARCHAR(50), description NVARCHAR(2000), imageid NVARCHAR(50), lastinspectdate NVARCHAR(20), inspector NVARCHAR(50), inspectorcompany NVARCHAR(100), fixercompany NVARCHAR(100), fixcontent NVARCHAR(2000), lastfixdate NVARCHAR(20), isnormal NVARCHAR(20), file NVARCHAR(200));
-- A weather station watched for a tunnel, with the tunnel's alert thresholds: earthquake intensity
-- (level) and 24-hour rainfall (mm); NULL means no alert of that kind.
CREATE TABLE WeatherStation (id INTEGER PRIMARY KEY, code NVARCHAR(20) NOT NULL, name NVARCHAR(50), tid INT NOT NULL, intensity INT, rainfall INT);
-- tunnelIdList and emailList: comma-joined lists of the alerted tunnels and their messages.
CREATE TABLE ClimateInfo (id INTEGER PRIMARY KEY, time DATETIME NOT NULL, type NVARCHAR(10) NOT NULL, summary NVARCHAR(2000) NOT NULL, filename NVARCHAR(500) NOT NULL, enableInspection BIT NOT NULL, tunnelIdList NVARCHAR(1000) NOT NULL DEFAULT '', emailList NVARCHAR(4000) NOT NULL DEFAULT '');
-- reportTime: comma-joined lead times in weeks before date at which a reminder is mailed.
CREATE TABLE ImportantInfo (id INTEGER PRIMARY KEY, name NVARCHAR(200) NOT NULL, date DATETIME NOT NULL, finished BIT NOT NULL DEFAULT 0, summary NVARCHAR(2000) NOT NULL DEFAULT '', reportTime NVARCHAR(100) NOT NULL DEFAULT '');
