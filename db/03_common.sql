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
CREATE VIEW ItAll AS
SELECT i.ItMastID, i.CitCode, i.ItName, i.ItParentId, i.ItVatGrpId, i.UnitId, u.UnitName, p.StockCount, i.pipemtr,
	CAST(NULL AS decimal(18,3)) AS pipekg, CAST(NULL AS decimal(18,3)) AS pipeton, i.R, i.T
FROM ItMast i LEFT OUTER JOIN Unit u ON i.UnitId = u.UnitId LEFT OUTER JOIN PipeProduct p ON i.pipeProductId = p.PipeProductId
GO
