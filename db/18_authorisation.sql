USE ERP
GO
-- answers given to the authorisation queues: one row per log entry (LogMastId) or bill (FactTableId) answered
CREATE TABLE AuthenDet (
	LogDetId varchar(50) NOT NULL PRIMARY KEY,
	LogMastId varchar(50),
	FactTableId varchar(50),
	ConfigMastId varchar(50),
	Response varchar(100),
	Remark varchar(500),
	Name varchar(100),
	ErrorMessage varchar(500),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
-- master changes awaiting authorisation: the log rows of saved masters with their menu, not yet answered in AuthenDet
CREATE VIEW AuthenMast AS
SELECT LogMast.LogMastId, LogMast.FactTableId, LogMast.EDT AS edt, LogMast.UN AS un, LogMast.MID AS mid, MenuItem.MenuName,
	LogMast.LogDesc, MenuItem.ParentID AS parentID, MenuItem.FormID AS FormId, MenuItem.AuthenticationModule, LogMast.TNo, LogMast.R, LogMast.T
FROM LogMast LEFT JOIN MenuItem ON MenuItem.MenuItemID = LogMast.MID AND MenuItem.R = 0 AND MenuItem.T = 0
WHERE NOT EXISTS (SELECT AuthenDet.LogDetId FROM AuthenDet WHERE AuthenDet.LogMastId = LogMast.LogMastId AND AuthenDet.R = 0 AND AuthenDet.T = 0)
GO
-- live vouchers and bills with the user of their last log row; UCID is the answer that authorised the bill (NULL: pending)
CREATE VIEW AuthenBillMast AS
SELECT b.BillmastId, b.BillNo, b.Dt, b.EDT AS edt, b.LocId, b.mid, b.TotCr, b.VcTypeSubId, b.TNo,
	(SELECT TOP 1 l.UN FROM LogMast l WHERE l.FactTableId = b.BillmastId ORDER BY l.EDT DESC) AS un,
	(SELECT TOP 1 d.LogDetId FROM AuthenDet d WHERE d.FactTableId = b.BillmastId AND d.R = 0 AND d.T = 0) AS UCID
FROM Billmast b
WHERE b.R = 0 AND b.T = 0
GO
