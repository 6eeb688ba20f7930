USE ERP
GO
-- Stock references: ItRefDet holds the movements of each lot (ItRefMast), in (Purch) and out (Sales) in three measures.
CREATE VIEW ItRefSum AS
SELECT d.ItRefMastId, d.ItRefBaseId, d.ItmastId, d.LocID AS LocId, d.WorkId, d.RackId, k.Name AS RackName, m.Dt AS dt,
	SUM(ISNULL(d.PurchQty, 0) - ISNULL(d.SalesQty, 0)) AS Balqty, SUM(ISNULL(d.MPurchQty, 0) - ISNULL(d.MSalesQty, 0)) AS BalMqty,
	SUM(ISNULL(d.TpurchQty, 0) - ISNULL(d.TsalesQty, 0)) AS BalTqty
FROM ItRefDet d INNER JOIN ItRefMast m ON d.ItRefMastId = m.ItRefMastId LEFT OUTER JOIN Rack k ON d.RackId = k.RackId
WHERE d.R = 0 AND d.T = 0
GROUP BY d.ItRefMastId, d.ItRefBaseId, d.ItmastId, d.LocID, d.WorkId, d.RackId, k.Name, m.Dt
GO
CREATE VIEW ItRefAgainstCurSum AS
SELECT d.ItRefMastId, d.ItRefBaseId, d.ItmastId, d.LocID AS LocId, m.stockbookid, d.RackId, k.Name AS RackName,
	SUM(ISNULL(d.PurchQty, 0) - ISNULL(d.SalesQty, 0)) AS Balqty, SUM(ISNULL(d.MPurchQty, 0) - ISNULL(d.MSalesQty, 0)) AS BalMqty,
	SUM(ISNULL(d.TpurchQty, 0) - ISNULL(d.TsalesQty, 0)) AS BalTqty
FROM ItRefDet d INNER JOIN ItRefMast m ON d.ItRefMastId = m.ItRefMastId LEFT OUTER JOIN Rack k ON d.RackId = k.RackId
WHERE d.R = 0 AND d.T = 0
GROUP BY d.ItRefMastId, d.ItRefBaseId, d.ItmastId, d.LocID, m.stockbookid, d.RackId, k.Name
GO
-- Job work: the movements with a WorkId, per party and day, so that a balance can be taken as on a date.
CREATE VIEW ItRefJobSum AS
SELECT d.ItRefMastId, d.ItRefBaseId, d.ItmastId, d.LocID AS LocId, d.WorkId, d.AcMastId, d.Acsubid AS AcsubId, d.Dt,
	m.TrackNo AS trackNo, m.PartyBillNo, m.stockbookid AS StockBookId, m.MandiMastId, d.RackId, k.Name AS RackName,
	SUM(ISNULL(d.PurchQty, 0) - ISNULL(d.SalesQty, 0)) AS Balqty, SUM(ISNULL(d.MPurchQty, 0) - ISNULL(d.MSalesQty, 0)) AS BalMqty,
	SUM(ISNULL(d.TpurchQty, 0) - ISNULL(d.TsalesQty, 0)) AS BalTqty
FROM ItRefDet d INNER JOIN ItRefMast m ON d.ItRefMastId = m.ItRefMastId LEFT OUTER JOIN Rack k ON d.RackId = k.RackId
WHERE d.R = 0 AND d.T = 0 AND d.WorkId IS NOT NULL
GROUP BY d.ItRefMastId, d.ItRefBaseId, d.ItmastId, d.LocID, d.WorkId, d.AcMastId, d.Acsubid, d.Dt,
	m.TrackNo, m.PartyBillNo, m.stockbookid, m.MandiMastId, d.RackId, k.Name
GO
CREATE VIEW ItRefMastAll AS
SELECT m.ItRefMastId, m.ItRefBaseId, m.TrackNo AS trackNo, m.AcmastId, m.Acsubid, a.Name, m.stockbookid, b.Name AS stockbookName,
	m.PartyBillNo, m.Dt AS DT, m.VcTypeId
FROM ItRefMast m LEFT OUTER JOIN AcMast a ON m.Acsubid = a.AcMastId LEFT OUTER JOIN StockBook b ON m.stockbookid = b.StockBookId
WHERE m.R = 0
GO
-- Lots received through a mandi (market-yard) receipt and their balance.
CREATE VIEW MandiTrackCurSum AS
SELECT d.ItRefMastId AS itRefMastId, SUM(ISNULL(d.PurchQty, 0) - ISNULL(d.SalesQty, 0)) AS BalQty, SUM(ISNULL(d.MPurchQty, 0) - ISNULL(d.MSalesQty, 0)) AS BalMQty,
	SUM(ISNULL(d.TpurchQty, 0) - ISNULL(d.TsalesQty, 0)) AS BalTqty
FROM ItRefDet d INNER JOIN ItRefMast m ON d.ItRefMastId = m.ItRefMastId
WHERE d.R = 0 AND d.T = 0 AND m.MandiMastId IS NOT NULL
GROUP BY d.ItRefMastId
GO
-- Purchases and sales of referenced stock per item, location and day.
CREATE VIEW BillSum AS
SELECT ItmastId, LocID, Dt AS DT, SUM(PurchQty) AS PurchQty, SUM(SalesQty) AS SalesQty, SUM(MPurchQty) AS MPurchQty,
	SUM(MSalesQty) AS MSalesQty, SUM(TpurchQty) AS TpurchQty, SUM(TsalesQty) AS TsalesQty
FROM ItRefDet
WHERE R = 0 AND T = 0
GROUP BY ItmastId, LocID, Dt
GO
CREATE VIEW TranLoc AS
SELECT LocSecId AS TranLocId, Name AS TranLocName FROM LocSec WHERE R = 0
GO
-- Slabs: a period slab's lines run from FDt to TDt, an amount slab's from FLimit to TLimit (an open end is NULL).
CREATE VIEW PrdSlabTrDetALL AS
SELECT d.PrdSlabTrDetID, d.PrdSlabTrId AS PrdSlabTrID, d.Name, d.PrdSlSubType, p.PLCodeName AS PrdSlSubTypeName
FROM PrdSlabTrDet d LEFT OUTER JOIN PLCodeMast p ON d.PrdSlSubType = p.PLCodeMastId
WHERE d.R = 0
GO
CREATE PROCEDURE GetPrdSlabTrDet @prdslabtrid varchar(50) = NULL, @fdt datetime = NULL, @Tdt datetime = NULL AS
SELECT PrdSlabTrDetID, PrdSlabTrId, Name, PrdSlSubType, FDt, TDt, PrintOrder FROM PrdSlabTrDet
WHERE R = 0 AND PrdSlabTrId = @prdslabtrid AND (FDt IS NULL OR FDt <= @Tdt) AND (TDt IS NULL OR TDt >= @fdt)
ORDER BY PrintOrder
GO
CREATE PROCEDURE GetAmtSlabTrDet @prdslabtrid varchar(50) = NULL, @Amt decimal(18,3) = NULL AS
SELECT PrdSlabTrDetID, PrdSlabTrId, Name, PrdSlSubType, FLimit, TLimit, PrintOrder FROM PrdSlabTrDet
WHERE R = 0 AND PrdSlabTrId = @prdslabtrid AND (FLimit IS NULL OR FLimit <= @Amt) AND (TLimit IS NULL OR TLimit >= @Amt)
ORDER BY PrintOrder
GO
-- Prices: an item with each of its units (the basic unit and those of ItUnit), with its group and pipe attributes.
CREATE VIEW ItMastUnit AS
SELECT i.ItMastID, i.ItName, i.CitCode, i.ItParentId, g.ItName AS ItGrpName, u.UnitId, u.UnitName, i.type,
	i.pipeProductId, i.pipeDimId, i.pipesizeid AS pipeSizeId, i.pipegaugeid AS pipeGaugeId, i.MakeMastId,
	pp.Name AS ProductName, pd.Name AS DimName, ps.Name AS sizeName, pg.Name AS Gaugename, mk.Name AS makename
FROM ItMast i
	INNER JOIN (SELECT ItMastID, UnitId FROM ItMast UNION SELECT ItMastId, UnitId FROM ItUnit WHERE R = 0) iu ON i.ItMastID = iu.ItMastID
	INNER JOIN Unit u ON iu.UnitId = u.UnitId
	LEFT OUTER JOIN ItMast g ON i.ItParentId = g.ItMastID
	LEFT OUTER JOIN PipeProduct pp ON i.pipeProductId = pp.PipeProductId
	LEFT OUTER JOIN PipeDim pd ON i.pipeDimId = pd.PipeDimId
	LEFT OUTER JOIN PipeSize ps ON i.pipesizeid = ps.PipeSizeId
	LEFT OUTER JOIN Pipegauge pg ON i.pipegaugeid = pg.PipeGaugeId
	LEFT OUTER JOIN MakeMast mk ON i.MakeMastId = mk.MakeMastId
WHERE i.R = 0
GO
-- The rate of each item, unit and batch of a price list in force on @dt: its latest entry up to that day.
CREATE PROCEDURE GetRateList @pricelistid varchar(50) = NULL, @dt datetime = NULL AS
SELECT d.ItmastId, i.ItName, i.CitCode, d.ItSaleUnitId, u.UnitName, d.itsubId, s.BatchNo, d.dt, d.Rate, d.RatePer, d.RatePerItem,
	d.DiscountRate, d.DiscountAmt, m.RateMastId, m.PricelistId
FROM RateDet d INNER JOIN RateMast m ON d.RatemastId = m.RateMastId AND m.R = 0 AND m.T = 0
	LEFT OUTER JOIN ItMast i ON d.ItmastId = i.ItMastID LEFT OUTER JOIN Unit u ON d.ItSaleUnitId = u.UnitId
	LEFT OUTER JOIN ItSub s ON d.itsubId = s.ItSubId
WHERE d.R = 0 AND d.T = 0 AND m.PricelistId = @pricelistid AND d.dt <= ISNULL(@dt, d.dt)
	AND NOT EXISTS (SELECT 1 FROM RateDet d2 INNER JOIN RateMast m2 ON d2.RatemastId = m2.RateMastId AND m2.R = 0 AND m2.T = 0
		WHERE d2.R = 0 AND d2.T = 0 AND m2.PricelistId = m.PricelistId AND d2.ItmastId = d.ItmastId
		AND ISNULL(d2.ItSaleUnitId, '') = ISNULL(d.ItSaleUnitId, '') AND ISNULL(d2.itsubId, '') = ISNULL(d.itsubId, '')
		AND d2.dt <= ISNULL(@dt, d2.dt) AND (d2.dt > d.dt OR (d2.dt = d.dt AND m2.TNo > m.TNo)))
ORDER BY i.ItName, d.ItSaleUnitId, d.itsubId
GO
