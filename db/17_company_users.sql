USE ERP
GO
-- Sections a location may view: those it has rights on (LocRight), and every section for a head office.
-- Area and state are the section's zone and region.
CREATE VIEW LocView AS
SELECT LocRight.LocSecID AS LocSecId, LocRight.SecId, Sec.ZonalId AS AreaId, zonal.name AS AreaName,
	Sec.RegionId AS StateId, region.name AS StateName, LocRight.R, LocRight.T
FROM LocRight INNER JOIN LocSec Sec ON Sec.LocSecId = LocRight.SecId
	LEFT OUTER JOIN zonal ON zonal.zonalId = Sec.ZonalId LEFT OUTER JOIN region ON region.regionId = Sec.RegionId
UNION
SELECT Ho.LocSecId, Sec.LocSecId, Sec.ZonalId, zonal.name, Sec.RegionId, region.name, 0, 0
FROM LocSec Ho INNER JOIN LocSec Sec ON Sec.R = 0 AND Sec.T = 0
	LEFT OUTER JOIN zonal ON zonal.zonalId = Sec.ZonalId LEFT OUTER JOIN region ON region.regionId = Sec.RegionId
WHERE Ho.AcActId = '#HOAC' AND Ho.IsLoc = 1 AND Ho.R = 0 AND Ho.T = 0
GO
-- A user's rights on each menu item: the item's own rights where it is for every user (AppUserID NULL) or for this user;
-- an administrator ('#admin', or role '#ADMINROLE' as UserDB.hasAdminRole) has every right on every item.
CREATE VIEW UserMenuPermission AS
SELECT U.AppUserId, MenuItem.MenuItemID, MenuItem.MenuName, MenuItem.ParentID, MenuItem.MenuHeadId, MenuItem.FormID,
	MenuItem.RightsFor, MenuItem.PrintOrder,
	CASE WHEN Adm.AppUserID IS NULL THEN ISNULL(MenuItem.MISelect, 0) ELSE 1 END AS MISelect,
	CASE WHEN Adm.AppUserID IS NULL THEN ISNULL(MenuItem.MIInsert, 0) ELSE 1 END AS MIInsert,
	CASE WHEN Adm.AppUserID IS NULL THEN ISNULL(MenuItem.MIModify, 0) ELSE 1 END AS MIModify,
	CASE WHEN Adm.AppUserID IS NULL THEN ISNULL(MenuItem.MIDelete, 0) ELSE 1 END AS MIDelete,
	CASE WHEN Adm.AppUserID IS NULL THEN ISNULL(MenuItem.MIPrint, 0) ELSE 1 END AS MIPrint,
	CASE WHEN Adm.AppUserID IS NULL THEN ISNULL(MenuItem.MIViewAdv, 0) ELSE 1 END AS MIViewAdv
FROM (SELECT AppUserId FROM AppUser WHERE R = 0 AND T = 0 UNION SELECT '#admin') U CROSS JOIN MenuItem
	LEFT OUTER JOIN (SELECT AppUserID FROM UserRole WHERE RolemastID = '#ADMINROLE' AND R = 0 AND T = 0
		UNION SELECT '#admin') Adm ON Adm.AppUserID = U.AppUserId
WHERE MenuItem.R = 0 AND MenuItem.T = 0
	AND (MenuItem.AppUserID IS NULL OR MenuItem.AppUserID = U.AppUserId OR Adm.AppUserID IS NOT NULL)
GO
CREATE PROCEDURE GetPermissionByAppUserID @appUserID varchar(50) = NULL, @rightsfor varchar(50) = NULL, @menuItemId varchar(50) = NULL AS
SELECT MenuItemID, MenuName, ParentID, MenuHeadId, FormID, RightsFor, MISelect, MIInsert, MIModify, MIDelete, MIPrint, MIViewAdv
FROM UserMenuPermission
WHERE AppUserId = @appUserID AND (@rightsfor IS NULL OR RightsFor = @rightsfor) AND (@menuItemId IS NULL OR MenuItemID = @menuItemId)
ORDER BY PrintOrder, MenuName
GO
CREATE PROCEDURE GetAcPermissionByAppUserID @appUserID varchar(50) = NULL, @menuItemId varchar(50) = NULL, @acMastID varchar(50) = NULL AS
SELECT P.MenuItemID, P.MenuName, AcMast.AcMastId, AcMast.Name, P.MISelect, P.MIInsert, P.MIModify, P.MIDelete, P.MIPrint, P.MIViewAdv
FROM UserMenuPermission P INNER JOIN AcMast ON AcMast.AcMastId = @acMastID AND AcMast.R = 0 AND AcMast.T = 0
WHERE P.AppUserId = @appUserID AND P.MenuItemID = @menuItemId
GO
CREATE PROCEDURE GetAllPermissionByAppUserID @appUserID varchar(50) = NULL, @menuItemId varchar(50) = NULL, @allMastID varchar(50) = NULL AS
SELECT P.MenuItemID, P.MenuName, Allmast.AllMastId, Allmast.Name, P.MISelect, P.MIInsert, P.MIModify, P.MIDelete, P.MIPrint, P.MIViewAdv
FROM UserMenuPermission P INNER JOIN Allmast ON Allmast.AllMastId = @allMastID AND Allmast.R = 0 AND Allmast.T = 0
WHERE P.AppUserId = @appUserID AND P.MenuItemID = @menuItemId
GO
-- The items under a menu item with their own rights, for every user or for @appUserID when given.
CREATE PROCEDURE GetSubPermission @appUserID varchar(50) = NULL, @menuItemId varchar(50) = NULL AS
SELECT MenuItemID, MenuName, ParentID, ISNULL(MISelect, 0) AS MISelect, ISNULL(MIInsert, 0) AS MIInsert, ISNULL(MIModify, 0) AS MIModify,
	ISNULL(MIDelete, 0) AS MIDelete, ISNULL(MIPrint, 0) AS MIPrint, ISNULL(MIViewAdv, 0) AS MIViewAdv
FROM MenuItem
WHERE ParentID = @menuItemId AND R = 0 AND T = 0 AND (@appUserID IS NULL OR AppUserID IS NULL OR AppUserID = @appUserID)
ORDER BY PrintOrder, MenuName
GO
-- The company of this database, the administrator role, and the configuration menu item that UserConfigDB.post logs under.
INSERT INTO Company (CompanyId, CompanyName, ActivePhid, R, T) VALUES ('#C1', 'Company', '#L1', 0, 0)
GO
INSERT INTO Rolemast (RolemastID, RoleName, R, T) VALUES ('#ADMINROLE', 'Administrator', 0, 0)
GO
INSERT INTO MenuItem (MenuItemID, MenuName, R, T) VALUES ('#B39', 'Configuration', 0, 0)
GO
-- A second (head-office) database whose sync state CompanyDB.getLastSendTNo reads through its own connection string.
CREATE DATABASE ERP_HO
GO
USE ERP_HO
GO
CREATE TABLE Company (
	CompanyId varchar(50) NOT NULL PRIMARY KEY,
	CompanyName varchar(100),
	LastSendTNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
INSERT INTO Company (CompanyId, CompanyName, LastSendTNo, R, T) VALUES ('#C1', 'Head office', 'HO000120', 0, 0)
GO
INSERT INTO Company (CompanyId, CompanyName, LastSendTNo, R, T) VALUES ('#C2', 'Head office (old)', 'HO000950', 1, 0)
GO
USE ERP
GO
