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

-- Bookbase (TSMS_API.MaintainData): tunnel basic data
-- One row of project info per tunnel; years and overburden may be NULL.
CREATE TABLE TunnelProjectInfo (tid INT PRIMARY KEY, startcity NVARCHAR(50), endcity NVARCHAR(50), startstation NVARCHAR(20), endstation NVARCHAR(20), tgrade NVARCHAR(50), tdesigner NVARCHAR(100), tsupervisor NVARCHAR(100), tcontractor NVARCHAR(100), tcompletionyear INT, toperatingyear INT, toverburden REAL);
-- ttype: a "ttype" list id. Sizes in m; 0 or NULL = not given.
CREATE TABLE TunStructureInfo (id INTEGER PRIMARY KEY, tid INT NOT NULL, ttype INT NOT NULL, name NVARCHAR(100) NOT NULL, startstation REAL, endstation REAL, length REAL, width REAL, height REAL, remarks NVARCHAR(200));
-- tid: the tunnel the report belongs to, 0 for the section itself; reporttype: a "report_type" list id.
CREATE TABLE ReportDoc (id INTEGER PRIMARY KEY, sectionid INT NOT NULL, tid INT NOT NULL DEFAULT 0, reporttype INT NOT NULL, title NVARCHAR(200) NOT NULL, filename NVARCHAR(200) NOT NULL, remarks NVARCHAR(200));
-- drawingtype, structtype, figuretype: ids of the "drawingtype", "drawingstructtype", "drawingfiguretype" lists.
CREATE TABLE BuiltDrawing (id INTEGER PRIMARY KEY, tid INT NOT NULL, drawingno NVARCHAR(50) NOT NULL, title NVARCHAR(200) NOT NULL, drawingtype INT NOT NULL, structtype INT NOT NULL, figuretype INT NOT NULL, filename NVARCHAR(200) NOT NULL, startstation REAL, endstation REAL);
-- Type ids of one length per section ("100" top level, "120" below it, "123" below that);
-- a method id is its type id followed by its own digits ("12304" under "123").
CREATE TABLE MaintainType (sectionid INT NOT NULL, type_id NVARCHAR(10) NOT NULL, type_name NVARCHAR(100) NOT NULL);
CREATE TABLE MaintainMethod (sectionid INT NOT NULL, method_id NVARCHAR(10) NOT NULL, method NVARCHAR(200) NOT NULL, unit NVARCHAR(20), unit_price REAL, figureName NVARCHAR(200), remarks NVARCHAR(200));
CREATE TABLE PriceAnalysis (id INTEGER PRIMARY KEY, sectionid INT NOT NULL, method_id NVARCHAR(10) NOT NULL, item NVARCHAR(200) NOT NULL, unit NVARCHAR(20), quantity REAL NOT NULL, unit_price REAL NOT NULL, remarks NVARCHAR(200));
-- phototype: a "photo_type" list id.
CREATE TABLE TunPhoto (id INTEGER PRIMARY KEY, tid INT NOT NULL, phototype INT NOT NULL, filename NVARCHAR(200) NOT NULL, description NVARCHAR(200), photodate DATETIME);

-- Geology (TSMS_API.Geology)
-- Rock mass rating (RMR, Bieniawski 1989) of a structure's face at a station: the six ratings sum to
-- the RMR. supporttype: the support type built there; reportfile: the report pdf's name without
-- ".pdf", in the tunnel's report documents folder.
CREATE TABLE RockMassRating (id INTEGER PRIMARY KEY, tsid INT NOT NULL, station REAL NOT NULL, strength INT NOT NULL, rqd INT NOT NULL, jointspacing INT NOT NULL, jointcondition INT NOT NULL, groundwater INT NOT NULL, orientadjust INT NOT NULL DEFAULT 0, supporttype INT NOT NULL, surveydate DATETIME, reportfile NVARCHAR(200));
-- A tunnel's reference geology map and its legend, as files under the file root.
CREATE TABLE GeologyMap (tid INT NOT NULL, mapfile NVARCHAR(200) NOT NULL, legendfile NVARCHAR(200) NOT NULL);
-- Geology intervals of a tunnel's structure: current (operational) and excavation stations.
CREATE TABLE GeologyInterval (id INTEGER PRIMARY KEY, tid INT NOT NULL, tsid INT NOT NULL, nowstart REAL NOT NULL, nowend REAL NOT NULL, excstart REAL NOT NULL, excend REAL NOT NULL, geotype NVARCHAR(50), geoname NVARCHAR(100), content NVARCHAR(500), notes NVARCHAR(500));

-- Rehabilitation (TSMS_API.Rehabilitation)
-- Repair projects of a section; folder: the project's photo folder under API.Settings.FileRoot.
CREATE TABLE RepairProject (id INTEGER PRIMARY KEY, sectionid INT NOT NULL, name NVARCHAR(100) NOT NULL, folder NVARCHAR(200));
-- structtype: the "structtype" schema id (1 tunnel, 2 other installation, 3 shaft); structid: the TunStructure, OtherStructure or Shaft.
-- beforeimage, afterimage: photo file names (before and after the work) in the project's folder.
CREATE TABLE RepairRecord (id INTEGER PRIMARY KEY, repairid INT NOT NULL, tid INT NOT NULL, structtype INT NOT NULL, structid INT NOT NULL, station REAL, injuretype NVARCHAR(50), method NVARCHAR(100), quantity REAL, workdate DATETIME, remarks NVARCHAR(200), beforeimage NVARCHAR(200), afterimage NVARCHAR(200));
CREATE TABLE RepairOtherRecord (id INTEGER PRIMARY KEY, repairid INT NOT NULL, tid INT NOT NULL, item NVARCHAR(100), content NVARCHAR(200), quantity REAL, unit NVARCHAR(20), workdate DATETIME, remarks NVARCHAR(200));
-- Damage causes, and the damage patterns of each: perspective view and expanded map as image bytes.
CREATE TABLE DamageForce (id INTEGER PRIMARY KEY, name NVARCHAR(100) NOT NULL);
CREATE TABLE DamagePattern (id INTEGER PRIMARY KEY, forceid INT NOT NULL, causes NVARCHAR(200), loadingdir NVARCHAR(100), feature NVARCHAR(200), perspectiveview BLOB, expandmap BLOB, source NVARCHAR(200), provider NVARCHAR(100));

-- Shaft (TSMS_API.Shaft)
-- Inspection records of a shaft project; imagefile: photo file name in the tunnel's photo folder.
CREATE TABLE ShaftRecord (id INTEGER PRIMARY KEY, projid INT NOT NULL, shaftid INT NOT NULL, depth REAL, direction NVARCHAR(20), part NVARCHAR(50), injuretype NVARCHAR(50), size REAL, judge NVARCHAR(5), inspdate DATETIME, inspector NVARCHAR(50), suggestion NVARCHAR(200), remarks NVARCHAR(200), imagefile NVARCHAR(200));
-- A tunnel's shaft reference image: file name in the tunnel's folder.
CREATE TABLE ShaftRefImage (tid INT NOT NULL, filename NVARCHAR(200) NOT NULL);
CREATE TABLE ShaftInfo (shaftid INT NOT NULL, depth REAL NOT NULL, diameter REAL NOT NULL, form NVARCHAR(50) NOT NULL, builtyear INT NOT NULL, purpose NVARCHAR(100) NOT NULL);
-- Videos of a project's structure (structtype as in RepairRecord).
CREATE TABLE Media (id INTEGER PRIMARY KEY, projid INT NOT NULL, structtype INT NOT NULL, structid INT NOT NULL, videoname NVARCHAR(200), remarks NVARCHAR(200));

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
-- SQL Server turns the text 'True'/'False' written to a BIT column into 1/0; SQLite keeps the text, so this does it.
CREATE TRIGGER ImportantInfoFinishedText AFTER UPDATE OF finished ON ImportantInfo WHEN typeof(NEW.finished) = 'text'
BEGIN UPDATE ImportantInfo SET finished = lower(NEW.finished) = 'true' WHERE id = NEW.id; END;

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
CREATE TABLE MonitorReading (id INTEGER PRIMARY KEY, installid INT NOT NULL, pointid INT NOT NULL, monitortype INT NOT NULL, readdate DATETIME NOT NULL, v1 FLOAT NOT NULL DEFAULT 0, v2 FLOAT NOT NULL DEFAULT 0, v3 FLOAT NOT NULL DEFAULT 0);
-- Warning levels of an installation's readings (on v1; leveling on v2), compared by absolute value.
CREATE TABLE MonitorWarning (installid INT NOT NULL, monitortype INT NOT NULL, name NVARCHAR(50) NOT NULL, value FLOAT NOT NULL);
-- Instrument repairs (chart annotations): pointid 0 for the whole installation; fixdate 1900-01-01 while unrepaired.
CREATE TABLE MonitorRepair (id INTEGER PRIMARY KEY, installid INT NOT NULL, pointid INT NOT NULL DEFAULT 0, faildate DATETIME NOT NULL, fixdate DATETIME NOT NULL DEFAULT '1900-01-01 00:00:00', description NVARCHAR(500));
