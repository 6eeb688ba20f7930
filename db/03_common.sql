USE ERP
GO
CREATE TABLE Account (
	AcMastId varchar(50) NOT NULL PRIMARY KEY,
	Account varchar(50),
	Accountk nvarchar(200),
	AcParentId varchar(50),
	linksub int,
	Pfix varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE AcSub (
	AcMastId varchar(50) NOT NULL PRIMARY KEY,
	AcActID varchar(50),
	Account varchar(50),
	AcOpenDt datetime,
	AcParentId varchar(50),
	AcParentName varchar(100),
	AcPfix varchar(50),
	AcSuperID varchar(50),
	Add1 varchar(100),
	Add2 varchar(100),
	Add3 varchar(100),
	DoorNo varchar(50),
	EccNo varchar(50),
	edt datetime,
	MemberNo varchar(50),
	MemHdPfix varchar(50),
	Name varchar(100),
	PinCode varchar(10),
	Pname varchar(100),
	Post varchar(100),
	Prelation varchar(100),
	TNo varchar(50),
	vcno int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE VIEW VoucherBillType AS
SELECT AllMastId AS VoucherBillTypeId, Name, Pname AS Pfix, R, T FROM Allmast WHERE type = 2
GO
CREATE VIEW VoucherBillTypeGrp AS
SELECT AllMastId AS VoucherBillTypeId, AllGrpCode AS Allgrpcode, Name, Pname AS Pfix, R, T FROM Allmast WHERE type = 1
GO
-- Items with their unit's name and the stock count ('M' metres, 'T' tons) of their pipe product
CREATE VIEW ItAll AS
SELECT ItMast.ItMastID, ItMast.CitCode, ItMast.ItName, ItMast.ItParentId, ItMast.ItVatGrpId, ItMast.Type,
	ItMast.UnitId, Unit.UnitName, ItMast.pipemtr, ItMast.pipekg, CAST(ItMast.pipekg / 1000 AS decimal(18,3)) AS pipeton,
	PipeProduct.StockCount, ItMast.R, ItMast.T
FROM ItMast LEFT JOIN Unit ON ItMast.UnitId = Unit.UnitId
	LEFT JOIN PipeProduct ON ItMast.pipeProductId = PipeProduct.PipeProductId
GO
