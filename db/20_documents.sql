USE ERP
GO
CREATE VIEW PendingOrdListView AS
SELECT OrdtrackMast.OrdtrackMastId, OrdtrackMast.OrderMastId, OrderMast.VcTypeId, OrdtrackMast.acmastid AS AcmastId, OrdtrackMast.AcSubId,
	OrdtrackMast.ItmastId, OrdtrackMast.UnitId AS UnitIdtoCovert, OrdtrackMast.ItBatchMastId, OrdtrackMast.TrackNo, OrdtrackMast.PartyBillNo,
	COALESCE(OrdtrackMast.Qty, 0) - COALESCE((SELECT SUM(OrdtrackDet.Qty) FROM OrdtrackDet
		WHERE OrdtrackDet.ordTrackMastId = OrdtrackMast.OrdtrackMastId AND OrdtrackDet.R = 0), 0) AS BalQty
FROM OrdtrackMast INNER JOIN OrderMast ON OrdtrackMast.OrderMastId = OrderMast.OrderMastId
WHERE OrdtrackMast.R = 0 AND OrderMast.R = 0
GO
CREATE VIEW Item AS
SELECT ItMastID, ItName, CitCode, R, T FROM ItMast WHERE Type = 2
GO
CREATE VIEW ItBatchMast AS
SELECT ItSubId AS ItBatchMastId, BatchNo, ItMastID, R, T FROM ItSub
GO
CREATE VIEW DepoSitView AS
SELECT AcOp.AcmastId AS AcmastID, AcOp.OpAmt AS DpAmt, AcOp.OpInt AS IntToPr
FROM AcOp INNER JOIN AcSub ON AcSub.AcMastId = AcOp.AcmastId
WHERE AcOp.R = 0 AND AcSub.AcSuperID = '#ACMASDEPOSITLIABILITIES'
GO
INSERT INTO PLCodeMast (PLCodeMastId, PLEntityId, IntCode, PLCodeName, Type) VALUES ('#REFTYPE1', '#REFTYPE', 1, 'New Ref', 2)
INSERT INTO PLCodeMast (PLCodeMastId, PLEntityId, IntCode, PLCodeName, Type) VALUES ('#REFTYPE2', '#REFTYPE', 2, 'Advance', 2)
INSERT INTO PLCodeMast (PLCodeMastId, PLEntityId, IntCode, PLCodeName, Type) VALUES ('#REFTYPE3', '#REFTYPE', 3, 'On Account', 2)
INSERT INTO PLCodeMast (PLCodeMastId, PLEntityId, IntCode, PLCodeName, Type) VALUES ('#REFTYPE4', '#REFTYPE', 4, 'Against Ref', 2)
GO
