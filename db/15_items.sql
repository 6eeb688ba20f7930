USE ERP
GO
-- Configured (composite) items: read by ItmastDB like ItMast
CREATE TABLE ConsItem (
	ConsItemID varchar(50) NOT NULL PRIMARY KEY,
	CitCode varchar(50),
	ItName varchar(100),
	ItParentId varchar(50),
	Type int,
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
-- Item groups: the ItMast rows of Type 1
CREATE VIEW ItemGrp AS
SELECT ItMastID, CitCode, ItName, ItParentId, R, T FROM ItMast WHERE Type = 1
GO
-- Current stock of each item, lot and place: live stock movements summed
CREATE VIEW Trig_CurItem AS
SELECT ItmastId, ItRefMastId, LocID AS LocId, SecId, RackId,
	SUM(ISNULL(PurchQty, 0) - ISNULL(SalesQty, 0)) AS BalQty,
	SUM(ISNULL(phyPurchQty, 0) - ISNULL(PhySalesQty, 0)) AS PhyBalQty
FROM ItRefDet WHERE R = 0 AND T = 0
GROUP BY ItmastId, ItRefMastId, LocID, SecId, RackId
GO
-- Stock movements of each day: book (billed) and physical quantities
CREATE VIEW Trig_DayItem AS
SELECT Dt, ItmastId, ItRefMastId, LocID AS LocId, SecId,
	SUM(ISNULL(PurchQty, 0)) AS PurchQty, SUM(ISNULL(SalesQty, 0)) AS SalesQty,
	SUM(ISNULL(phyPurchQty, 0)) AS PhyPurchQty, SUM(ISNULL(PhySalesQty, 0)) AS PhySalesQty
FROM ItRefDet WHERE R = 0 AND T = 0
GROUP BY Dt, ItmastId, ItRefMastId, LocID, SecId
GO
-- 1 when no voucher account is linked to the element for the account (by itself, its activity or its super group)
CREATE FUNCTION dbo.getIsElementexclude (@AcMastId varchar(50), @ElementId varchar(50))
RETURNS int
AS
BEGIN
	RETURN (SELECT CASE WHEN EXISTS (SELECT 1 FROM ElementAc LEFT JOIN AcSub ON AcSub.AcMastId = @AcMastId AND AcSub.R = 0
		WHERE ElementAc.ElementID = @ElementId AND ElementAc.R = 0 AND ElementAc.T = 0
		AND (ElementAc.AcMastID = @AcMastId OR ElementAc.AcActId = AcSub.AcActID OR ElementAc.AcSuperID = AcSub.AcSuperID))
		THEN 0 ELSE 1 END)
END
GO
-- The element that charges without an own account fall back to
INSERT INTO Element (ElementID, ElementName, ElementOrd, R, T) VALUES ('#OTHER-CH', 'Other Charges', 0, 0, 0)
GO
