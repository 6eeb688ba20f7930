USE ERP
GO
-- Lines of live goods receipts / delivery notes with what is still to be billed: a reference's own lines
-- (EntryRefId empty or itself) less the lines entered against it by other references (the bills).
CREATE VIEW PendingGrn AS
SELECT m.ItRefMastId, d.ItRefBaseId, g.GoodsMastId, g.VcTypeId, g.AcmastId, g.AcSubId, g.LocId, g.SecId, g.Dt AS dt,
	m.TrackNo, m.PartyBillNo, m.stockbookid AS StockBookId, m.ItBatchMastId AS ItSubId, d.ItmastId AS ItMastId, d.Slno AS slno,
	ISNULL(d.Qty, 0) - ISNULL(f.Qty, 0) AS BalQty, ISNULL(d.MQty, 0) - ISNULL(f.MQty, 0) AS BalMQty,
	ISNULL(d.Tqty, 0) - ISNULL(f.TQty, 0) AS BalTQty, d.Rate AS AvgRate,
	i.ItName AS Itname, i.CitCode, i.BasicUnitId, i.ItVatGrpId, u.UnitName, s.Account, s.Name, s.Account AS TradeCode,
	v.Pfix AS VcPfix, v.Name AS VcTypeGrpName
FROM ItRefDet d
	INNER JOIN ItRefMast m ON d.ItRefMastId = m.ItRefMastId
	INNER JOIN GoodsMast g ON m.GoodsMastId = g.GoodsMastId
	LEFT OUTER JOIN (SELECT EntryRefId, SUM(Qty) AS Qty, SUM(MQty) AS MQty, SUM(Tqty) AS TQty FROM ItRefDet
		WHERE R = 0 AND EntryRefId <> ItRefMastId GROUP BY EntryRefId) f ON f.EntryRefId = m.ItRefMastId
	LEFT OUTER JOIN ItMast i ON d.ItmastId = i.ItMastID
	LEFT OUTER JOIN Unit u ON i.BasicUnitId = u.UnitId
	LEFT OUTER JOIN AcSub s ON g.AcSubId = s.AcMastId
	LEFT OUTER JOIN VoucherBillTypeGrp v ON g.VcTypeId = v.VoucherBillTypeId
WHERE d.R = 0 AND m.R = 0 AND g.R = 0 AND g.T = 0 AND ISNULL(d.EntryRefId, d.ItRefMastId) = d.ItRefMastId
	AND (ISNULL(d.Qty, 0) > ISNULL(f.Qty, 0) OR ISNULL(d.MQty, 0) > ISNULL(f.MQty, 0) OR ISNULL(d.Tqty, 0) > ISNULL(f.TQty, 0))
GO
-- Lines of live purchase orders with what is still to be received or cleared, the same way over PORefMast/PORefDet.
CREATE VIEW PendingPO AS
SELECT m.PoRefMastId AS PORefMastId, d.PoRefBaseId AS poRefBaseId, p.POMastId, p.VcTypeId, p.AcmastId, p.AcSubId, p.LocId,
	p.SecId, p.Dt AS dt, m.TrackNo, m.PartyBillNo, CAST(NULL AS varchar(50)) AS StockBookId, pd.ItSubId, pd.ItmastId AS itmastid,
	pd.slno AS Slno, ISNULL(pd.Qty, 0) - ISNULL(f.Qty, 0) AS BalQty, ISNULL(pd.mqty, 0) - ISNULL(f.MQty, 0) AS BalMQty,
	ISNULL(pd.tqty, 0) - ISNULL(f.TQty, 0) AS BalTQty, pd.rate AS AvgRate,
	i.ItName AS Itname, i.CitCode, i.BasicUnitId, i.ItVatGrpId, u.UnitName, s.Account AS TradeCode, v.Pfix AS VcPfix
FROM PORefDet d
	INNER JOIN PORefMast m ON d.PoRefMastId = m.PoRefMastId
	INNER JOIN PODet pd ON d.PODetId = pd.PODetId
	INNER JOIN POMast p ON pd.POMastId = p.POMastId
	LEFT OUTER JOIN (SELECT r.EntryRefId, SUM(c.Qty) AS Qty, SUM(c.mqty) AS MQty, SUM(c.tqty) AS TQty FROM PORefDet r
		INNER JOIN PODet c ON r.PODetId = c.PODetId
		WHERE r.R = 0 AND c.R = 0 AND r.EntryRefId <> r.PoRefMastId GROUP BY r.EntryRefId) f ON f.EntryRefId = m.PoRefMastId
	LEFT OUTER JOIN ItMast i ON pd.ItmastId = i.ItMastID
	LEFT OUTER JOIN Unit u ON i.BasicUnitId = u.UnitId
	LEFT OUTER JOIN AcSub s ON p.AcSubId = s.AcMastId
	LEFT OUTER JOIN VoucherBillTypeGrp v ON p.VcTypeId = v.VoucherBillTypeId
WHERE d.R = 0 AND m.R = 0 AND pd.R = 0 AND p.R = 0 AND p.T = 0 AND ISNULL(d.EntryRefId, d.PoRefMastId) = d.PoRefMastId
	AND (ISNULL(pd.Qty, 0) > ISNULL(f.Qty, 0) OR ISNULL(pd.mqty, 0) > ISNULL(f.MQty, 0) OR ISNULL(pd.tqty, 0) > ISNULL(f.TQty, 0))
GO
-- Goods still owed on the tracked bill lines (goods quantity less what was fulfilled), per reference and batch.
CREATE VIEW goodsTrackCurSum AS
SELECT ItRefMastId, ItRefBaseId, ItSubId AS ItsubId, SUM(ISNULL(GoodsQty, 0) - ISNULL(FulfillQty, 0)) AS BalQty,
	SUM(ISNULL(MGoodsQty, 0) - ISNULL(MFulfillQty, 0)) AS BalMQty, SUM(ISNULL(tgoodsqty, 0) - ISNULL(tfulfillqty, 0)) AS BalTQty
FROM GoodsTrack WHERE R = 0 AND T = 0
GROUP BY ItRefMastId, ItRefBaseId, ItSubId
GO
-- Stock received and not yet realised by a bill, per reference, item, location, date, voucher type and party.
CREATE VIEW goodsTrackSum AS
SELECT ItRefMastId AS itRefMastId, Itmastid AS ItmastId, LocID AS LocId, Dt AS DT, VcTypeId AS Vctypeid, AcsubId AS Acsubid,
	SUM(ISNULL(GoodsQty, 0) - ISNULL(FulfillQty, 0)) AS StockQty, SUM(ISNULL(MGoodsQty, 0) - ISNULL(MFulfillQty, 0)) AS StockMqty,
	SUM(ISNULL(tgoodsqty, 0) - ISNULL(tfulfillqty, 0)) AS StockTqty
FROM GoodsTrack WHERE R = 0 AND T = 0
GROUP BY ItRefMastId, Itmastid, LocID, Dt, VcTypeId, AcsubId
GO
