CREATE DATABASE ERP
GO
USE ERP
GO
CREATE TABLE AcAct (
	AcActId varchar(50) NOT NULL PRIMARY KEY,
	AcSuperId varchar(50),
	name varchar(100),
	Type int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE AcLinkHasSub (
	AcLinkHasSubId varchar(50) NOT NULL PRIMARY KEY,
	AcHeadId varchar(50),
	AcmastId varchar(50),
	AllowClosedAc int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE AcMast (
	AcMastId varchar(50) NOT NULL PRIMARY KEY,
	Account varchar(50),
	BillToBill int,
	CSTNO varchar(50),
	Name varchar(100),
	pfix varchar(20),
	pzero varchar(10),
	sfix varchar(20),
	Type int,
	vcno int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE AcOp (
	AcOpId varchar(50) NOT NULL PRIMARY KEY,
	AcmastId varchar(50),
	BookBeginDT datetime,
	DivDue decimal(18,3) NOT NULL DEFAULT 0,
	EDT datetime,
	LastTranDt datetime,
	OpActualInt decimal(18,3) NOT NULL DEFAULT 0,
	OpAmt decimal(18,3) NOT NULL DEFAULT 0,
	OpCr decimal(18,3) NOT NULL DEFAULT 0,
	OpDmd decimal(18,3),
	OpDr decimal(18,3) NOT NULL DEFAULT 0,
	OpInt decimal(18,3) NOT NULL DEFAULT 0,
	OpIntDiff decimal(18,3) NOT NULL DEFAULT 0,
	OpIntDt datetime,
	OpPaidInt decimal(18,3) NOT NULL DEFAULT 0,
	OpPInt decimal(18,3) NOT NULL DEFAULT 0,
	OpProduct decimal(18,3) NOT NULL DEFAULT 0,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE AcRefDet (
	AcRefDetId varchar(50) NOT NULL PRIMARY KEY,
	AcRefMastid varchar(50),
	RefType int,
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE AcRefMast (
	AcRefMastId varchar(50) NOT NULL PRIMARY KEY,
	AcMastId varchar(50),
	BillMastId varchar(50),
	RefNo varchar(50),
	voucherid varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE AcSubK (
	AcSubKId varchar(50) NOT NULL PRIMARY KEY,
	AcmastId varchar(50),
	Lang varchar(10),
	NameK nvarchar(200),
	PartyLang varchar(10)
)
GO
CREATE TABLE addresstemple (
	AddressTempleId varchar(50) NOT NULL PRIMARY KEY,
	PartyMastId varchar(50),
	PlaceMastId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE AllAct (
	AllActId varchar(50) NOT NULL PRIMARY KEY,
	Name varchar(100),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Allmast (
	AllMastId varchar(50) NOT NULL PRIMARY KEY,
	AllActId varchar(50),
	AllGrpCode varchar(50),
	AllParentId varchar(50),
	AllSuperId varchar(50),
	edt datetime,
	EntityId varchar(50),
	Name varchar(100),
	NoMastId varchar(50),
	Pname varchar(100),
	TNo varchar(50),
	type int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE AppUser (
	AppUserId varchar(50) NOT NULL PRIMARY KEY,
	AppUserName varchar(100),
	HomeLocId varchar(50),
	HOmeSecId varchar(50),
	IsAllLoc int,
	IsAllSec int,
	IsInActive int,
	IsSelectedEntry int,
	IsSelectedView int,
	LastLogDt datetime,
	mid varchar(50),
	PassWord varchar(100),
	PwdExpDays int,
	PwdExpDt datetime,
	RuleSetId varchar(50),
	SecurePwd int,
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE BillAdd (
	BillAddId varchar(50) NOT NULL PRIMARY KEY,
	Add1 varchar(100),
	Add2 varchar(100),
	Add3 varchar(100),
	BillMastId varchar(50),
	deliAdd1 varchar(100),
	deliAdd2 varchar(100),
	deliAdd3 varchar(100),
	deliName varchar(100),
	Name varchar(100),
	PartyBillNo varchar(50),
	PartyDt datetime,
	PinCode varchar(10),
	Post varchar(100),
	TinNo varchar(50),
	TotMQty decimal(18,3),
	totNetAmt decimal(18,3),
	TotQty decimal(18,3),
	TotTQty decimal(18,3),
	vehicleno varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE BillDet (
	BillDetId varchar(50) NOT NULL PRIMARY KEY,
	AcHeadId varchar(50),
	AcSubId varchar(50),
	Amount decimal(18,3),
	BillMastId varchar(50),
	CessAmt decimal(18,3),
	CessRate decimal(18,3),
	discount decimal(18,3),
	disrate decimal(18,3),
	Dt datetime,
	EdAmount decimal(18,3),
	EdRate decimal(18,3),
	ItmastId varchar(50),
	ItSubId varchar(50),
	MPurchQty decimal(18,3),
	MQty decimal(18,3),
	MSalesQty decimal(18,3),
	OtherAmt decimal(18,3),
	PurchQty decimal(18,3),
	Qty decimal(18,3),
	Rate decimal(18,3),
	remark varchar(500),
	SalesQty decimal(18,3),
	sd decimal(18,3),
	sdrate decimal(18,3),
	Slno int,
	StdRate decimal(18,3),
	Tax decimal(18,3),
	TaxRate decimal(18,3),
	td decimal(18,3),
	TPurchQty decimal(18,3),
	Tqty decimal(18,3),
	TSalesQty decimal(18,3),
	UnitId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE BillExtra (
	BillExtraId varchar(50) NOT NULL PRIMARY KEY,
	BillmastId varchar(50),
	DayBeginDt datetime,
	TotInt decimal(18,3),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE BillGoods (
	BillGoodsId varchar(50) NOT NULL PRIMARY KEY,
	BillmastId varchar(50),
	GoodsMastId varchar(50),
	R int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Billmast (
	BillmastId varchar(50) NOT NULL PRIMARY KEY,
	AcmastId varchar(50),
	AcSubId varchar(50),
	BillNo varchar(50),
	Dt datetime,
	FactTableId varchar(50),
	LocId varchar(50),
	mid varchar(50),
	NoEntryType int,
	NoMastId varchar(50),
	Pfix varchar(20),
	PrdTypeId varchar(50),
	RefNo varchar(50),
	SecId varchar(50),
	Sfix varchar(20),
	Tm datetime,
	TNo varchar(50),
	TotCr decimal(18,3),
	TotDr decimal(18,3),
	Vcno int,
	VcTypeId varchar(50),
	VcTypeSubId varchar(50),
	VoFormType int,
	VoTrTypeId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE BillOrder (
	BillOrderId varchar(50) NOT NULL PRIMARY KEY,
	BillmastId varchar(50),
	OrderMastId varchar(50)
)
GO
CREATE TABLE billtypeset (
	BillTypeSetId varchar(50) NOT NULL PRIMARY KEY,
	allmastid varchar(50),
	form515 int
)
GO
CREATE TABLE Company (
	CompanyId varchar(50) NOT NULL PRIMARY KEY,
	ActivePhid varchar(50),
	AddLockDt datetime,
	AuthorisedPC varchar(200),
	CompanyName varchar(100),
	EditLockDt datetime,
	EDT datetime,
	LastSendTNo varchar(50),
	MajorVer varchar(20),
	ScriptVer varchar(20),
	sendTno varchar(50),
	softwareid varchar(50),
	TNo varchar(50),
	VersionDt datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE ConfigCategory (
	ConfigCategoryId varchar(50) NOT NULL PRIMARY KEY,
	Name varchar(100),
	ParentId varchar(50),
	TNo varchar(50),
	Type int,
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE ConfigMast (
	ConfigMastId varchar(50) NOT NULL PRIMARY KEY,
	CDT datetime,
	ConfigNo int,
	ParentId varchar(50),
	SoftwareIdList varchar(500),
	TYPE int,
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE ConfigSub (
	ConfigSubId varchar(50) NOT NULL PRIMARY KEY,
	AnyValue varchar(500),
	ConfigMastId varchar(50),
	PRINTORDER int,
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE DataForHo (
	DataForHoId varchar(50) NOT NULL PRIMARY KEY,
	byteData varbinary(max),
	CDT datetime,
	FactCode varchar(50),
	FactEdt datetime,
	FactTable varchar(100),
	IsNewData int,
	IsSync int,
	PHId varchar(50),
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE DocTrType (
	DocTrTypeID varchar(50) NOT NULL PRIMARY KEY,
	DocEntityId varchar(50),
	Name varchar(100),
	NomastId varchar(50),
	Pfix varchar(50),
	Type int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE DODet (
	DODetId varchar(50) NOT NULL PRIMARY KEY,
	AcHeadId varchar(50),
	AcSubId varchar(50),
	amount decimal(18,3),
	discount decimal(18,3),
	disrate decimal(18,3),
	DOMastId varchar(50),
	ItmastId varchar(50),
	ItsubId varchar(50),
	qty decimal(18,3),
	rate decimal(18,3),
	slno int,
	Tax decimal(18,3),
	TaxRate decimal(18,3),
	UnitId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE DOMast (
	DOMastId varchar(50) NOT NULL PRIMARY KEY,
	BillNo varchar(50),
	Dt datetime,
	LocId varchar(50),
	mid varchar(50),
	NoEntryType int,
	NoMastId varchar(50),
	Pfix varchar(50),
	SecId varchar(50),
	Sfix varchar(50),
	TNo varchar(50),
	Vcno int,
	VcTypeId varchar(50),
	VcTypeSubId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Element (
	ElementID varchar(50) NOT NULL PRIMARY KEY,
	ElementName varchar(100),
	ElementOrd int,
	ElementType varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE ElementAc (
	elementAcId varchar(50) NOT NULL PRIMARY KEY,
	AcActId varchar(50),
	AcMastID varchar(50),
	AcSuperID varchar(50),
	ElementID varchar(50),
	VoAcmastID varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Entity (
	EntityID varchar(50) NOT NULL PRIMARY KEY,
	Name varchar(100),
	SoftwareIdList varchar(500)
)
GO
CREATE TABLE Favorite (
	FavoriteId varchar(50) NOT NULL PRIMARY KEY,
	AppUserId varchar(50),
	MenuItemId varchar(50),
	Printorder int,
	TNo varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE FinPeriod (
	FinPeriodId varchar(10) NOT NULL PRIMARY KEY,
	LocId varchar(50),
	YearEndDt datetime,
	YearStartDt datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE form515 (
	Form515Id varchar(50) NOT NULL PRIMARY KEY,
	Add1 varchar(100),
	Add2 varchar(100),
	Add3 varchar(100),
	DcDate datetime,
	DcNo varchar(50),
	DT datetime,
	Form515No varchar(50),
	GoodsDesc varchar(500),
	GOODSMASTID varchar(50),
	LocId varchar(50),
	Name varchar(100),
	Net decimal(18,3),
	NoMastId varchar(50),
	Pfix varchar(50),
	Pincode varchar(10),
	Post varchar(100),
	Remark varchar(500),
	Secid varchar(50),
	Sfix varchar(50),
	TNo varchar(50),
	totqty decimal(18,3),
	TotTqty decimal(18,3),
	Vcno int,
	VehicleNo varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE frnkeyref (
	frnkeyRefId varchar(50) NOT NULL PRIMARY KEY,
	ForeignKey varchar(128),
	locid varchar(50),
	Originalfield varchar(128),
	OriginalTbl varchar(128),
	TblName varchar(128),
	R int NOT NULL DEFAULT 0
)
GO
CREATE TABLE GodCategory (
	GodCategoryid varchar(50) NOT NULL PRIMARY KEY,
	name varchar(100),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE GoodsAdd (
	GoodsAddId varchar(50) NOT NULL PRIMARY KEY,
	Add1 varchar(100),
	add2 varchar(100),
	Add3 varchar(100),
	GoodsMastId varchar(50),
	Name varchar(100),
	PartyBillNo varchar(50),
	PartyDt datetime,
	PhoneCode varchar(50),
	PhoneNo varchar(50),
	PinCode varchar(10),
	post varchar(100),
	StockAge int,
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE GoodsDet (
	GoodsDetId varchar(50) NOT NULL PRIMARY KEY,
	Amount decimal(18,3),
	Discount decimal(18,3),
	disrate decimal(18,3),
	GoodsmastId varchar(50),
	ItmastId varchar(50),
	ItSubId varchar(50),
	MPurchQty decimal(18,3),
	MQty decimal(18,3),
	MSalesQty decimal(18,3),
	PurchQty decimal(18,3),
	Qty decimal(18,3),
	Rate decimal(18,3),
	SalesQty decimal(18,3),
	slno int,
	Tax decimal(18,3),
	TaxRate decimal(18,3),
	TPurchQty decimal(18,3),
	Tqty decimal(18,3),
	TSalesQty decimal(18,3),
	UnitId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE GoodsMast (
	GoodsMastId varchar(50) NOT NULL PRIMARY KEY,
	AcheadId varchar(50),
	AcmastId varchar(50),
	AcSubId varchar(50),
	BillmastId varchar(50),
	BillNo varchar(50),
	Dt datetime,
	LocId varchar(50),
	mid varchar(50),
	NoEntryType int,
	NoMastId varchar(50),
	Pfix varchar(50),
	RefNo varchar(50),
	Remark varchar(500),
	SecId varchar(50),
	Sfix varchar(50),
	TNo varchar(50),
	Totamt decimal(18,3),
	Vcno int,
	VcTypeId varchar(50),
	VcTypeSubId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE GoodsTerm (
	GoodsTermId varchar(50) NOT NULL PRIMARY KEY,
	acheadid varchar(50),
	AcmastId varchar(50),
	AcSubId varchar(50),
	GoodsMastId varchar(50),
	R int NOT NULL DEFAULT 0
)
GO
CREATE TABLE GoodsTrack (
	GoodsTrackId varchar(50) NOT NULL PRIMARY KEY,
	AcmastId varchar(50),
	AcsubId varchar(50),
	Amount decimal(18,3),
	BilldetId varchar(50),
	BillMastId varchar(50),
	Dt datetime,
	FulfillQty decimal(18,3),
	GoodsMastId varchar(50),
	GoodsQty decimal(18,3),
	Itmastid varchar(50),
	ItRefBaseId varchar(50),
	ItRefMastId varchar(50),
	ItSubId varchar(50),
	LocID varchar(50),
	MandiMastId varchar(50),
	MFulfillQty decimal(18,3),
	MGoodsQty decimal(18,3),
	MQty decimal(18,3),
	PhId varchar(50),
	Qty decimal(18,3),
	RackId varchar(50),
	Rate decimal(18,3),
	Remark varchar(500),
	SecId varchar(50),
	tfulfillqty decimal(18,3),
	tgoodsqty decimal(18,3),
	Tqty decimal(18,3),
	TunitId varchar(50),
	UnitId varchar(50),
	VcTypeId varchar(50),
	VcTypeSubId varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE GQDet (
	GQDetID varchar(50) NOT NULL PRIMARY KEY,
	GQMastID varchar(50),
	QCloseBracket varchar(10),
	QFields varchar(200),
	QJoin varchar(10),
	QOpenBracket varchar(10),
	QOperator varchar(20),
	Qvalue varchar(500),
	SlNo int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE GQField (
	GQFieldId varchar(50) NOT NULL PRIMARY KEY,
	ControlType varchar(10),
	DisplayName varchar(100),
	FieldName varchar(100),
	GQOperatorID varchar(50),
	GQTblMastID varchar(50),
	IsAutoFill int,
	IsIdField int,
	QueryString varchar(max),
	Type varchar(1),
	R int NOT NULL DEFAULT 0
)
GO
CREATE TABLE GQMast (
	GQMastID varchar(50) NOT NULL PRIMARY KEY,
	CrOrderString varchar(max),
	CrQueryString varchar(max),
	GQRptMastID varchar(50),
	QOrderString varchar(max),
	QQueryString varchar(max),
	Queryfilename varchar(100),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE GQOperator (
	GQOperatorId varchar(50) NOT NULL PRIMARY KEY,
	OperatorName varchar(100),
	OperatorSymbol varchar(10),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE GQOrderDet (
	GQOrderDetID varchar(50) NOT NULL PRIMARY KEY,
	GQFields varchar(200),
	GQMastID varchar(50),
	GQOrderBy varchar(10),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE GQRptTbl (
	GQRptTblID varchar(50) NOT NULL PRIMARY KEY,
	GQRptMastID varchar(50),
	GQTblMastID varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE GQTblMast (
	GQTblMastID varchar(50) NOT NULL PRIMARY KEY,
	Alias varchar(128),
	mid varchar(50),
	TableName varchar(128),
	TNo varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE ItMast (
	ItMastID varchar(50) NOT NULL PRIMARY KEY,
	BasicUnitId varchar(50),
	CitCode varchar(50),
	HasItSub int,
	HasMultiUnit int,
	IsBatch int,
	ItName varchar(100),
	ItParentId varchar(50),
	ItVatGrpId varchar(50),
	LOCID varchar(50),
	MakeMastId varchar(50),
	pAcmastid varchar(50),
	pipeDimId varchar(50),
	pipegaugeid varchar(50),
	pipekg decimal(18,3),
	pipemtr decimal(18,3),
	pipeProductId varchar(50),
	pipesizeid varchar(50),
	pRtnAcmastid varchar(50),
	rackid varchar(50),
	sAcmastid varchar(50),
	sRtnAcmastId varchar(50),
	StockUnitId varchar(50),
	TNo varchar(50),
	tpAcmastid varchar(50),
	tsAcmastid varchar(50),
	Type int,
	UnitId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE ItRefDet (
	itRefDetId varchar(50) NOT NULL PRIMARY KEY,
	AcMastId varchar(50),
	Acsubid varchar(50),
	Amount decimal(18,3),
	BillDetId varchar(50),
	BillMastId varchar(50),
	Dt datetime,
	EntryRefId varchar(50),
	EntryTQty decimal(18,3),
	flag int,
	GoodsDetId varchar(50),
	GoodsMastId varchar(50),
	ItmastId varchar(50),
	ItRefBaseId varchar(50),
	ItRefMastId varchar(50),
	LocID varchar(50),
	MandiDetId varchar(50),
	MandiMastId varchar(50),
	MPurchQty decimal(18,3),
	MQty decimal(18,3),
	MSalesQty decimal(18,3),
	phyPurchQty decimal(18,3),
	PhySalesQty decimal(18,3),
	PurchQty decimal(18,3),
	Qty decimal(18,3),
	RackId varchar(50),
	Rate decimal(18,3),
	RefType int,
	SalesQty decimal(18,3),
	SecId varchar(50),
	Slno int,
	TNo varchar(50),
	TpurchQty decimal(18,3),
	Tqty decimal(18,3),
	TsalesQty decimal(18,3),
	TunitId varchar(50),
	VcTypeId varchar(50),
	WorkId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE ItRefMast (
	ItRefMastId varchar(50) NOT NULL PRIMARY KEY,
	AcmastId varchar(50),
	Acsubid varchar(50),
	AgeDt datetime,
	BillMastId varchar(50),
	Dt datetime,
	ExpDt datetime,
	GoodsMastId varchar(50),
	ItBatchMastId varchar(50),
	ItmastId varchar(50),
	ItRefBaseId varchar(50),
	LocId varchar(50),
	MandiMastId varchar(50),
	PartyBillNo varchar(50),
	RefType int,
	SaleRate decimal(18,3),
	stockbookid varchar(50),
	TNo varchar(50),
	TrackNo varchar(50),
	UnitId varchar(50),
	VcTypeId varchar(50),
	VcTypeSubId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE ItSub (
	ItSubId varchar(50) NOT NULL PRIMARY KEY,
	BatchNo varchar(50),
	ExpDt datetime,
	ItMastID varchar(50),
	ManufactDt datetime,
	TNo varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE ItUnit (
	ItUnitId varchar(50) NOT NULL PRIMARY KEY,
	ItMastId varchar(50),
	UnitId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE ItvatGrp (
	ItVatGrpId varchar(50) NOT NULL PRIMARY KEY,
	Name varchar(100),
	TaxRate decimal(18,3),
	VatItClassId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE LangDict (
	LangDictId varchar(50) NOT NULL PRIMARY KEY,
	EngWord varchar(500),
	Lang varchar(10),
	LangWord nvarchar(500),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE LocAcBegin (
	LocAcBeginId varchar(50) NOT NULL PRIMARY KEY,
	AcMastID varchar(50),
	Dt datetime,
	LocSecID varchar(50)
)
GO
CREATE TABLE locKind (
	locKindId varchar(50) NOT NULL PRIMARY KEY,
	MId varchar(50),
	Name varchar(100),
	TNo varchar(50),
	type int,
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE LocRight (
	LocRightId varchar(50) NOT NULL PRIMARY KEY,
	LocSecID varchar(50),
	SecId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE LocSec (
	LocSecId varchar(50) NOT NULL PRIMARY KEY,
	AcActId varchar(50),
	BookBeginDT datetime,
	BrPfix varchar(10),
	DayBeginDt datetime,
	DayEndDt datetime,
	isCorpOff int,
	isHo int,
	IsLoc int,
	IsSec int,
	LocKindid varchar(50),
	MailName varchar(100),
	Name varchar(100),
	TNo varchar(50),
	VillageId varchar(50),
	YearEndDt datetime,
	YearStartDt datetime,
	ZonalId varchar(50),
	RegionId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE locsecK (
	LocSecKId varchar(50) NOT NULL PRIMARY KEY,
	add1K nvarchar(200),
	Add2K nvarchar(200),
	Add3K nvarchar(200),
	Lang varchar(10),
	LocSecID varchar(50),
	mailNameK nvarchar(200),
	Namek nvarchar(200),
	postK nvarchar(200),
	RptFinFoot1K nvarchar(200),
	RptFinFoot2K nvarchar(200),
	RptFinFoot3K nvarchar(200),
	RptFinFoot4K nvarchar(200),
	RptFinFoot5K nvarchar(200),
	RptFoot1K nvarchar(200),
	RptFoot2K nvarchar(200),
	RptFoot3K nvarchar(200),
	RptFoot4K nvarchar(200),
	RptFoot5K nvarchar(200),
	RptFoot6K nvarchar(200),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE LogMast (
	LogMastId varchar(50) NOT NULL PRIMARY KEY,
	FactTableId varchar(50),
	LogDesc varchar(500),
	EDT datetime,
	UN varchar(50),
	MID varchar(50),
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE MakeMast (
	MakeMastId varchar(50) NOT NULL PRIMARY KEY,
	Code varchar(50),
	Name varchar(100),
	ParentId varchar(50),
	Type int,
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE MandiMast (
	MandiMastId varchar(50) NOT NULL PRIMARY KEY,
	mid varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE MenuItem (
	MenuItemID varchar(50) NOT NULL PRIMARY KEY,
	AppUserID varchar(50),
	AuthenticationModule varchar(100),
	CrystalFileName varchar(200),
	DesignedBy varchar(50),
	EnableOption varchar(100),
	FormID varchar(50),
	FormType int,
	FromTable varchar(200),
	HasMdiParent int,
	MenuDesc varchar(500),
	MenuHeadId varchar(50),
	MenuName varchar(100),
	MethodName varchar(100),
	MIDelete int,
	MIInsert int,
	MIModify int,
	MIPrint int,
	MISelect int,
	MIViewAdv int,
	ModuleName varchar(100),
	ParamCount int,
	Parameter varchar(200),
	parameter1 varchar(100),
	parameter2 varchar(100),
	parameter3 varchar(100),
	ParentID varchar(50),
	PrintOrder int,
	Qa varchar(100),
	ReportId varchar(50),
	RightsFor varchar(50),
	SelectCondi varchar(max),
	ShortCut varchar(50),
	SoftwareId varchar(50),
	TestBy varchar(50),
	Type int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Narration (
	NarrationId varchar(50) NOT NULL PRIMARY KEY,
	BillmastId varchar(50),
	Narration varchar(500),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE NarrationMast (
	NarrationMastID varchar(50) NOT NULL PRIMARY KEY,
	LocId varchar(50),
	MID varchar(50),
	NarrationU varchar(500),
	TNO varchar(50),
	UN varchar(50),
	VcTypeId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE NoMask (
	NoMaskId varchar(50) NOT NULL PRIMARY KEY,
	Name varchar(100),
	NoWidth int,
	TNo varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE nomaskDet (
	NoMaskDetId varchar(50) NOT NULL PRIMARY KEY,
	NomaskID varchar(50),
	NoMastId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE NoMast (
	NoMastId varchar(50) NOT NULL PRIMARY KEY,
	Abrv varchar(20),
	R int NOT NULL DEFAULT 0
)
GO
CREATE TABLE NoticeTrMast (
	NoticeTrMastId varchar(50) NOT NULL PRIMARY KEY,
	BillmastId varchar(50),
	NoticeActId varchar(50),
	R int NOT NULL DEFAULT 0
)
GO
CREATE TABLE OneTimeScript (
	OneTimeScriptId varchar(50) NOT NULL PRIMARY KEY,
	ScriptName varchar(200),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE OrderDet (
	OrderDetId varchar(50) NOT NULL PRIMARY KEY,
	ItmastId varchar(50),
	ItSubId varchar(50),
	OrdermastId varchar(50),
	UnitId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE OrderMast (
	OrderMastId varchar(50) NOT NULL PRIMARY KEY,
	AcmastId varchar(50),
	AcSubId varchar(50),
	BillNo varchar(50),
	Dt datetime,
	LocId varchar(50),
	mid varchar(50),
	NoEntryType int,
	NoMastId varchar(50),
	PartyBillNo varchar(50),
	Pfix varchar(50),
	PrdTypeId varchar(50),
	SecId varchar(50),
	Sfix varchar(50),
	TNo varchar(50),
	Vcno int,
	VcTypeId varchar(50),
	VcTypeSubId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE OrdtrackDet (
	OrdtrackDetId varchar(50) NOT NULL PRIMARY KEY,
	BilldetId varchar(50),
	BillMastId varchar(50),
	ordTrackMastId varchar(50),
	Qty decimal(18,3),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE OrdtrackMast (
	OrdtrackMastId varchar(50) NOT NULL PRIMARY KEY,
	acmastid varchar(50),
	AcSubId varchar(50),
	ItBatchMastId varchar(50),
	ItmastId varchar(50),
	PartyBillNo varchar(50),
	Qty decimal(18,3),
	TrackNo varchar(50),
	UnitId varchar(50),
	OrderMastId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE PartyMast (
	PartyMastId varchar(50) NOT NULL PRIMARY KEY,
	Name varchar(100),
	PartyNo varchar(50),
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE PartyMastTemple (
	PartyMastTempleId varchar(50) NOT NULL PRIMARY KEY,
	Name varchar(100),
	PartyNo varchar(50),
	TranNo varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE PinMast (
	PinMastId varchar(50) NOT NULL PRIMARY KEY,
	PinCode varchar(10),
	Post varchar(100),
	PostK nvarchar(200),
	DistrictId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE PipeDim (
	PipeDimId varchar(50) NOT NULL PRIMARY KEY,
	Code varchar(50),
	Name varchar(100),
	ParentId varchar(50),
	Type int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Pipegauge (
	PipeGaugeId varchar(50) NOT NULL PRIMARY KEY,
	Code varchar(50),
	gaugePara decimal(18,3),
	Name varchar(100),
	ParentId varchar(50),
	Type int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE PipeProduct (
	PipeProductId varchar(50) NOT NULL PRIMARY KEY,
	Code varchar(50),
	Mcolumn varchar(50),
	Name varchar(100),
	ParentId varchar(50),
	StockCount varchar(10),
	Tcolumn varchar(50),
	Type int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE PipeSize (
	PipeSizeId varchar(50) NOT NULL PRIMARY KEY,
	Code varchar(50),
	Name varchar(100),
	ParentId varchar(50),
	PipeDimId varchar(50),
	SizePara decimal(18,3),
	Type int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE PLCodeMast (
	PLCodeMastId varchar(50) NOT NULL PRIMARY KEY,
	DecValue decimal(18,3),
	IntCode int,
	IsAllow int,
	NameK nvarchar(200),
	PLCode varchar(50),
	PLCodeName varchar(100),
	PLEntityId varchar(50),
	PLParentId varchar(50),
	remark varchar(500),
	StrCode varchar(50),
	Type int,
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE POAdd (
	POAddId varchar(50) NOT NULL PRIMARY KEY,
	Add1 varchar(100),
	add2 varchar(100),
	Add3 varchar(100),
	Name varchar(100),
	PartyBillNo varchar(50),
	PhoneCode varchar(50),
	PhoneNo varchar(50),
	PinCode varchar(10),
	POMastId varchar(50),
	post varchar(100),
	StockAge int,
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE PODet (
	PODetId varchar(50) NOT NULL PRIMARY KEY,
	AcHeadId varchar(50),
	AcSubId varchar(50),
	amount decimal(18,3),
	discount decimal(18,3),
	disrate decimal(18,3),
	ItmastId varchar(50),
	ItSubId varchar(50),
	mqty decimal(18,3),
	POMastId varchar(50),
	Qty decimal(18,3),
	rate decimal(18,3),
	slno int,
	Tax decimal(18,3),
	TaxRate decimal(18,3),
	tqty decimal(18,3),
	UnitId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE POMast (
	POMastId varchar(50) NOT NULL PRIMARY KEY,
	AcmastId varchar(50),
	AcSubId varchar(50),
	BillNo varchar(50),
	Dt datetime,
	LocId varchar(50),
	mid varchar(50),
	NoEntryType int,
	NoMastId varchar(50),
	Pfix varchar(50),
	Remark varchar(500),
	SecId varchar(50),
	Sfix varchar(50),
	TNo varchar(50),
	Totamt decimal(18,3),
	Vcno int,
	VcTypeId varchar(50),
	VcTypeSubId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE POOrder (
	POOrderId varchar(50) NOT NULL PRIMARY KEY,
	OrderMastId varchar(50),
	POMastId varchar(50),
	R int NOT NULL DEFAULT 0
)
GO
CREATE TABLE PORefDet (
	poRefDetId varchar(50) NOT NULL PRIMARY KEY,
	dt datetime,
	EntryRefId varchar(50),
	flag int,
	ItmastId varchar(50),
	PODetId varchar(50),
	PoRefBaseId varchar(50),
	PoRefMastId varchar(50),
	RackId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE PORefMast (
	PoRefMastId varchar(50) NOT NULL PRIMARY KEY,
	Dt datetime,
	PartyBillNo varchar(50),
	RefType int,
	TNo varchar(50),
	TrackNo varchar(50),
	VcTypeId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE PORefTrack (
	PORefTrackId varchar(50) NOT NULL PRIMARY KEY,
	ItmastID varchar(50),
	podetId varchar(50),
	poRefBaseId varchar(50),
	poRefMastId varchar(50),
	RackId varchar(50),
	VctypeId varchar(50),
	R int NOT NULL DEFAULT 0
)
GO
CREATE TABLE PrdSlabTr (
	PrdSlabTrId varchar(50) NOT NULL PRIMARY KEY,
	Dt datetime,
	FLimit decimal(18,3),
	GQOperatorID varchar(50),
	IntwlPrd int,
	IntwlPrdtype varchar(50),
	Name varchar(100),
	PrdSlabTypeId varchar(50),
	TLimit decimal(18,3),
	TNO varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE PrdSlabTrDet (
	PrdSlabTrDetID varchar(50) NOT NULL PRIMARY KEY,
	Name varchar(100),
	PrdSlabTrId varchar(50),
	PrintOrder int,
	PrdSlSubType varchar(50),
	FDt datetime,
	TDt datetime,
	FLimit decimal(18,3),
	TLimit decimal(18,3),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE ProvTrDet (
	ProvTrDetId varchar(50) NOT NULL PRIMARY KEY,
	BalsheetAcMastID varchar(50),
	BalsheetAcSubID varchar(50),
	IncomeExpAcMastID varchar(50),
	IncomeExpAcSubID varchar(50),
	ProvTrMastId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE ProvTrMast (
	ProvTrMastId varchar(50) NOT NULL PRIMARY KEY,
	BillMastID varchar(50),
	FromDt datetime,
	TNo varchar(50),
	ToDt datetime,
	VcTypeId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE QuotDet (
	QuotDetId varchar(50) NOT NULL PRIMARY KEY,
	AcHeadId varchar(50),
	AcSubId varchar(50),
	amount decimal(18,3),
	discount decimal(18,3),
	disrate decimal(18,3),
	ItmastId varchar(50),
	ItsubId varchar(50),
	qty decimal(18,3),
	QuotMastId varchar(50),
	rate decimal(18,3),
	slno int,
	Tax decimal(18,3),
	TaxRate decimal(18,3),
	UnitId varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE QuotMast (
	QuotMastId varchar(50) NOT NULL PRIMARY KEY,
	BillNo varchar(50),
	Dt datetime,
	LocId varchar(50),
	mid varchar(50),
	NoEntryType int,
	NoMastId varchar(50),
	Pfix varchar(50),
	SecId varchar(50),
	Sfix varchar(50),
	TNo varchar(50),
	Vcno int,
	VcTypeId varchar(50),
	VcTypeSubId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Rack (
	RackId varchar(50) NOT NULL PRIMARY KEY,
	MId varchar(50),
	Name varchar(100),
	TNo varchar(50),
	Type int,
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE RateDet (
	RateDetId varchar(50) NOT NULL PRIMARY KEY,
	DiscountAmt decimal(18,3),
	DiscountRate decimal(18,3),
	dt datetime,
	ItmastId varchar(50),
	ItSaleUnitId varchar(50),
	itsubId varchar(50),
	pricelistid varchar(50),
	Rate decimal(18,3),
	RatemastId varchar(50),
	RatePer decimal(18,3),
	RatePerItem decimal(18,3),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE RateMast (
	RateMastId varchar(50) NOT NULL PRIMARY KEY,
	Dt datetime,
	mid varchar(50),
	PricelistId varchar(50),
	rtno varchar(50),
	TNo varchar(50),
	uid varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE region (
	regionId varchar(50) NOT NULL PRIMARY KEY,
	name varchar(100),
	type int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE RepAcLink (
	RepAcLinkID varchar(50) NOT NULL PRIMARY KEY,
	AcMastID varchar(50),
	DispName varchar(100),
	PrintOrder int,
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE RepAcLinkDet (
	RepAcLinkDetID varchar(50) NOT NULL PRIMARY KEY,
	RepAcLinkID varchar(50),
	AcHeadID varchar(50),
	AcMastID varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Report (
	ReportId varchar(50) NOT NULL PRIMARY KEY,
	FormID varchar(50),
	Remark varchar(500),
	TNo varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Rolemast (
	RolemastID varchar(50) NOT NULL PRIMARY KEY,
	RoleName varchar(100),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE RuleSet (
	RuleSetId varchar(50) NOT NULL PRIMARY KEY,
	RuleSetName varchar(100),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE SMSMast (
	SMSMastId varchar(50) NOT NULL PRIMARY KEY,
	InnerLEDt datetime,
	InnerLTNo varchar(50),
	R int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Software (
	SoftwareId varchar(50) NOT NULL PRIMARY KEY,
	SoftwareName varchar(100),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE SOFTWAREMODULE (
	SOFTWAREMODULEID varchar(50) NOT NULL PRIMARY KEY,
	RefDsClassName varchar(100),
	SoftwareId varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Source (
	SourceId varchar(50) NOT NULL PRIMARY KEY,
	Fname varchar(200),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE StockBook (
	StockBookId varchar(50) NOT NULL PRIMARY KEY,
	Name varchar(100),
	R int NOT NULL DEFAULT 0
)
GO
CREATE TABLE StockTrDet (
	StockTrDetId varchar(50) NOT NULL PRIMARY KEY,
	AcHeadID varchar(50),
	AcMastID varchar(50),
	AcSubID varchar(50),
	StockTrMastID varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE StockTrMast (
	StockTrMastID varchar(50) NOT NULL PRIMARY KEY,
	Dt datetime,
	LocId varchar(50),
	mid varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE syncmast (
	SyncMastId varchar(50) NOT NULL PRIMARY KEY,
	fdt datetime,
	LastBackupdt datetime,
	LocId varchar(50),
	Tdt datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE TDSNature (
	TDSNatureID varchar(50) NOT NULL PRIMARY KEY,
	TDSNEntityId varchar(50),
	TDSNname varchar(100),
	TYPE int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE TDSPartyClass (
	TDSPartyClassID varchar(50) NOT NULL PRIMARY KEY,
	ClassName varchar(100),
	TDSPartyTypeCode varchar(50),
	TYPE int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE TradeItConfig (
	TradeItConfigID varchar(50) NOT NULL PRIMARY KEY,
	AcheadId varchar(50),
	AcmastId varchar(50),
	AcSubId varchar(50),
	ItvatGrpId varchar(50),
	VcTypeId varchar(50),
	VcTypeSubId varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE UndoRule (
	UndoRuleId varchar(50) NOT NULL PRIMARY KEY,
	edt datetime,
	FactID varchar(50),
	FactMid varchar(50),
	mid varchar(50),
	Reason varchar(500),
	UN varchar(50),
	xmlDS varchar(max)
)
GO
CREATE TABLE Unit (
	UnitId varchar(50) NOT NULL PRIMARY KEY,
	ConvQty decimal(18,3),
	ConvUnitId varchar(50),
	StockUnitId varchar(50),
	TNo varchar(50),
	UnitName varchar(100),
	UnitTypeId varchar(50),
	EDT datetime,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE UserConfig (
	UserConfigId varchar(50) NOT NULL PRIMARY KEY,
	AcActID varchar(50),
	AcMastID varchar(50),
	AcSuperID varchar(50),
	CharSubValue varchar(500),
	CharValue varchar(500),
	ConfigKindFieldName varchar(100),
	ConfigKindFieldValue varchar(100),
	ConfigMastID varchar(50),
	DtValue datetime,
	edt datetime,
	NumValue decimal(18,3),
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE UserLS (
	UserLSId varchar(50) NOT NULL PRIMARY KEY,
	AppUserID varchar(50),
	LocSecID varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE UserLSView (
	UserLSViewId varchar(50) NOT NULL PRIMARY KEY,
	AppUserID varchar(50),
	LocSecID varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE UserRole (
	UserRoleID varchar(50) NOT NULL PRIMARY KEY,
	AppUserID varchar(50),
	RolemastID varchar(50),
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE Village (
	villageId varchar(50) NOT NULL PRIMARY KEY,
	DistrictName varchar(100),
	DistrictNameK nvarchar(200),
	PlaceMastId varchar(50),
	PlaceName varchar(100),
	PlaceNameK nvarchar(200),
	Talukname varchar(100),
	TaluknameK nvarchar(200)
)
GO
CREATE TABLE voucher (
	VoucherId varchar(50) NOT NULL PRIMARY KEY,
	AcHeadId varchar(50),
	AcmastId varchar(50),
	AcSubId varchar(50),
	BillMastId varchar(50),
	CqLeafNo varchar(50),
	Cr decimal(18,3),
	Dr decimal(18,3),
	Dt datetime,
	LocID varchar(50),
	remark varchar(500),
	SecId varchar(50),
	slno int,
	EDT datetime,
	TNo varchar(50),
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE zonal (
	zonalId varchar(50) NOT NULL PRIMARY KEY,
	name varchar(100),
	type int,
	R int NOT NULL DEFAULT 0,
	T int NOT NULL DEFAULT 0
)
GO
CREATE TABLE TranCounter (
	TranCounterId int NOT NULL PRIMARY KEY,
	LastTNo bigint NOT NULL
)
GO
INSERT INTO TranCounter (TranCounterId, LastTNo) VALUES (1, 0)
GO
CREATE TABLE NoSeries (
	NoMastId varchar(50) NOT NULL,
	LocId varchar(50) NOT NULL,
	SecId varchar(50) NOT NULL,
	LastNo int NOT NULL,
	PRIMARY KEY (NoMastId, LocId, SecId)
)
GO
