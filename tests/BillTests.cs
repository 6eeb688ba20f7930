/*
 * Posts trade bills, goods transfers and accounting vouchers through TradeDB, GtransferDB and
 * VoucherDB inside a transaction the test opens, then reads them back through each class's list
 * and lookup queries. These checks cover numbering, the number and TNo copied into reference rows,
 * and computed totals. The constructor adds a sales account, a number series with abbreviation SI
 * and two voucher-type rows on top of what DocTest creates. bill and postVoucher build the
 * documents, and inTran plays the caller's part around each post call. postBill chains bill and
 * inTran for tests that need just one posted bill.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class BillTests : DocTest
	{
		/// <summary>
		/// Fresh ids per instance; xUnit builds a new instance for each test, so the rows the
		/// constructor inserts never collide between tests.
		/// </summary>
		private readonly string acc = NewId("#AC"), vcSub = NewId("#VB");
		private readonly TradeDB tradeDB = new TradeDB();
		private readonly VoucherDB voucherDB = new VoucherDB();

		public BillTests()
		{
			Exec("INSERT INTO Account (AcMastId, Account, Accountk, Pfix, linksub) VALUES ('{0}', 'Sales {0}', 'Sales', 'SL', 1)", acc);
			Exec("INSERT INTO AcMast (AcMastId, Account, Name, Type, pfix) VALUES ('{0}', 'S{0}', 'Sales', 1, 'SL')", acc);
			// vcSub is the sub-type every bill carries (pname CS), and '#VT'+noMast matches the
			// VcTypeId that Doc writes (pname GS); the history and transaction-list tests expect
			// these prefixes and the SI abbreviation.
			Exec("INSERT INTO NoMast (NoMastId, Abrv) VALUES ('{0}', 'SI'); INSERT INTO Allmast (AllMastId, Name, Pname, type) VALUES ('{1}', 'Cash sale', 'CS', 2), ('#VT{0}', 'Sales', 'GS', 1)", noMast, vcSub);
		}

		/// <summary>The outer caller's part: TNo (where it owns it), prepare, transaction, commit.</summary>
		private static void inTran(DataSet ds, EntryEnum entry, bool ownTNo, Func<IDbTransaction, DataBase, bool> post)
		{
			DataBase db = new DataBase();
			// When ownTNo is true the tran number is written before prepareDsForUpdation, so the
			// prepared data set already carries it; when false, TNo is not set here.
			if (ownTNo)
				ds.Tables["Billmast"].Rows[0]["TNo"] = TranDB.getTranNo();
			db.prepareDsForUpdation(ds, "Billmast", entry);
			using (IDbConnection conn = db.GetConnection())
			{
				// Commit runs only after post returns true; a false result fails the assertion
				// first, so nothing is committed.
				IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
				Assert.True(post(tran, db));
				tran.Commit();
			}
		}

		/// <summary>
		/// Builds a trade bill: a null vcno gives NoEntryType 0 (automatic number), any value gives
		/// 1 with that Vcno. TotDr 60 is the sum of Doc's two line amounts, 20 and 40. Each
		/// reference row points back to the master id so the post can fill it from the bill.
		/// </summary>
		private TradeDS bill(string prdType = null, object vcno = null)
		{
			TradeDS ds = Doc<TradeDS>("Billmast", "BillDet", vcno == null ? 0 : 1, sec, vcno);
			string id = Id(ds);
			DataRow m = ds.Tables["Billmast"].Rows[0];
			m["AcmastId"] = acc;
			m["AcSubId"] = party;
			m["VcTypeSubId"] = vcSub;
			m["PrdTypeId"] = prdType;
			m["TotDr"] = 60m;
			AddRow(ds.Tables["BillAdd"], "BillAddId", id + "a", "BillMastId", id, "Name", "Buyer", "PartyBillNo", "INV-1");
			AddRow(ds.Tables["Narration"], "NarrationId", id + "n", "BillmastId", id, "Narration", "sold");
			AddRow(ds.Tables["GoodsMast"], "GoodsMastId", id + "g", "BillmastId", id);
			AddRow(ds.Tables["AcRefMast"], "AcRefMastId", id + "r", "BillMastId", id, "AcMastId", party);
			// AcRefDet hangs off the AcRefMast row above through the id+"r" key, not off the bill
			// itself.
			AddRow(ds.Tables["AcRefDet"], "AcRefDetId", id + "d", "AcRefMastid", id + "r", "RefType", 1);
			AddRow(ds.Tables["ItRefMast"], "ItRefMastId", id + "i", "BillMastId", id, "ItmastId", item, "RefType", 0);
			return ds;
		}

		private string postBill()
		{
			TradeDS ds = bill();
			inTran(ds, EntryEnum.New, true, (t, db) => tradeDB.post(ds, EntryEnum.New, t, db));
			return Id(ds);
		}

		[Fact]
		public void TradeBillPassesItsNumberAndTranNoToItsReferences()
		{
			// The expected number is pfx, then 1, then /A: the BrPfix of loc, the first number of
			// the series and the BrPfix of sec. GoodsMast and ItRefMast must carry the master's
			// BillNo and TNo, ItRefMast holding the number in TrackNo.
			string id = postBill();
			TradeDS ds = new TradeDS();
			tradeDB.fillByID(ds, id);
			DataRow m = ds.Tables["Billmast"].Rows[0], goods = ds.Tables["GoodsMast"].Rows[0], itRef = ds.Tables["ItRefMast"].Rows[0];
			Assert.Equal(pfx + "1/A", m["BillNo"]);
			Assert.Equal(2, ds.Tables["BillDet"].Rows.Count);
			Assert.Equal(new object[] { m["BillNo"], m["TNo"] }, new[] { goods["BillNo"], goods["TNo"] });
			Assert.Equal(new object[] { m["BillNo"], m["TNo"] }, new[] { itRef["TrackNo"], itRef["TNo"] });
			Assert.Equal(m["BillNo"], ds.Tables["AcRefMast"].Rows[0]["RefNo"]);
			Assert.Single(ds.Tables["AcRefDet"].Rows);
		}

		[Fact]
		public void TradeBillListsShowItsLines()
		{
			string id = postBill(), no = pfx + "1/A";
			// The condition is raw SQL text; the one matching row joins the party, the sales
			// account and the narration.
			DataRow row = Rows(tradeDB.getTradeListByCondi("Billmast.BillmastId = '" + id + "'")).Single();
			Assert.Equal(new object[] { no, "P" + party, "Sales " + acc, "sold" }, new[] { row["BillNo"], row["PartyAcno"], row["Account"], row["Narration"] });
			Assert.Equal(vcSub, Rows(tradeDB.getentityproperty(id))[0]["VcTypeSubId"]);
			Assert.Equal("#M1", tradeDB.getMid(id));
			Assert.Equal(DateTime.Today, tradeDB.getBillDt(id));
			Assert.Equal(id, tradeDB.getByBillNo(no));
			// The argument splices a second id with no row into the quoted list, so the single row
			// expected is the bill's own.
			Assert.Single(Rows(tradeDB.getByBillMastID(id + "','" + NewId("#X"))));
			Assert.Equal("Box", Rows(tradeDB.getBillDetailByID(id))[0]["unitname"]);
			// Doc's line quantities are 2 and 4, so 6 in all.
			Assert.Equal(6m, Rows(tradeDB.getBillDetListByBillmastID(id)).Sum(r => (decimal)r["Qty"]));
			Assert.Equal("C" + item, Rows(tradeDB.getItemnNoValueListByBillmastId(id))[0]["CitCode"]);
			Assert.Equal(2, Rows(tradeDB.getUnitListByBillmastId(id)).Length);
			Assert.Equal(item, Rows(tradeDB.getBatchNoListByBillmastId(id))[0]["ItmastId"]);
			Assert.Equal("P" + party, Rows(tradeDB.getAcSubNoListByBillmstId(id))[0]["Account"]);
		}

		[Fact]
		public void TradeBillLinksToOrdersGoodsAndReferences()
		{
			string id = postBill(), order = NewId("#OM");
			// The linking rows are inserted directly; BillGoods points at the GoodsMast row that
			// bill created as id+"g".
			Exec("INSERT INTO OrderMast (OrderMastId, BillNo, PartyBillNo) VALUES ('{0}', 'O-1', 'PO-1'); INSERT INTO BillOrder (BillOrderId, BillmastId, OrderMastId) VALUES ('{0}', '{1}', '{0}')", order, id);
			Exec("INSERT INTO BillGoods (BillGoodsId, BillmastId, GoodsMastId) VALUES ('{0}', '{0}', '{0}g'); INSERT INTO GoodsAdd (GoodsAddId, GoodsMastId, PartyBillNo) VALUES ('{0}', '{0}g', 'DN-4')", id);
			Exec("INSERT INTO ItRefDet (itRefDetId, ItRefMastId, EntryRefId) VALUES ('{0}x', '{0}i', '{0}i'), ('{0}y', '{0}i', '{0}i')", id);
			Assert.Equal("PO-1", Rows(tradeDB.getBillOrderNoByBillmastID(id)).Single()["PartyBillNo"]);
			DataRow goods = Rows(tradeDB.getBillGRNDNNoByBillmastID(id)).Single();
			Assert.Equal(new object[] { pfx + "1/A", "DN-4" }, new[] { goods["BillNo"], goods["PartyBillNo"] });
			Assert.Equal(id + "d", Rows(tradeDB.getAcRefDetListByAcRefMastId(id + "r")).Single()["AcRefDetId"]);
			// Ids are passed already quoted, as a list; both ItRefDet rows inserted above belong
			// to id+"i".
			Assert.Equal(2, Rows(tradeDB.getEntryRefIdListByItRefmastIdList("'" + id + "i'")).Length);
			Assert.Equal(2, tradeDB.getReccountByItRefMastId("'" + id + "i'"));
		}

		[Fact]
		public void TradeHistoryAndTransactionList()
		{
			string id = postBill(), cond = "BillDet.ItmastId = '" + item + "'";
			Assert.Equal(2, Rows(tradeDB.showHistory(cond)).Length);
			DataSet last = new DataSet();
			tradeDB.fillLastTran(last, cond);
			// fillLastTran names its result table xx; GS is the pname of the '#VT'+noMast
			// voucher-type row.
			Assert.Equal("GS", last.Tables["xx"].Rows.Cast<DataRow>().Single()["VcPfix"]);
			// Dates go as dd/MM/yyyy text, the form the en-GB culture set by DbTest reads.
			string today = DateTime.Today.ToString("dd/MM/yyyy");
			DataRow[] list = Rows(tradeDB.getTradeTranList(today, today, loc, "#ALL", cond, null));
			Assert.Equal(2, list.Length);
			Assert.Equal(new object[] { "SI", "CS", "Nut " + item, "sold" }, new[] { list[0]["Abrv"], list[0]["VcSubTypePfix"], list[0]["ItName"], list[0]["Remark"] });
			// The bill sits in section sec, so the same query for sec2 must come back empty.
			Assert.Empty(Rows(tradeDB.getTradeTranList(today, today, sec2, "#ALL", cond, null)));
		}

		[Fact]
		public void GoodsTransferIsNumberedUnlessManualAndEditKeepsItsTrackRows()
		{
			GtransferDB db = new GtransferDB();
			// The #AU bill is numbered automatically; the #NM bill is manual with Vcno 8 and keeps
			// Pfix M, giving M8. Both go through inTran with ownTNo false.
			TradeDS auto = bill("#AU"), manual = bill("#NM", 8);
			inTran(auto, EntryEnum.New, false, (t, d) => db.post(auto, EntryEnum.New, t, d));
			inTran(manual, EntryEnum.New, false, (t, d) => db.post(manual, EntryEnum.New, t, d));
			string id = Id(auto);
			DataRow[] list = Rows(db.getByCondi("Billmast.NoMastId = '" + noMast + "'", 0));
			// Sorting as text puts the H-prefixed automatic number before M8, matching the
			// expected order.
			Assert.Equal(new[] { pfx + "1/A", "M8" }, list.Select(r => r["BillNo"].ToString()).OrderBy(n => n));

			// A track row on the first bill line (id+"1") that the update's backlog must keep.
			Exec("INSERT INTO OrdtrackDet (OrdtrackDetId, BilldetId, Qty) VALUES ('{0}k', '{0}1', 2)", id);
			TradeDS edit = new TradeDS();
			tradeDB.fillByID(edit, id);
			edit.Tables["Billmast"].Rows[0]["TotDr"] = 70m;
			// The edit needs its own LogMast row, just as Doc adds one for a new document.
			AddRow(edit.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			inTran(edit, EntryEnum.Update, false, (t, d) => db.post(edit, EntryEnum.Update, t, d));
			Assert.Equal(70m, Rows(db.getByCondi("Billmast.BillmastId = '" + id + "'", 0))[0]["TotDr"]);
			// The backlog xml for the bill holds the data from before the edit: the old TotDr of
			// 60 and the track row's id.
			string kept = Rows(new DALHelper().excuteAnySqlCommandString("SELECT xmlDs FROM ERP_P.dbo.BackLog WHERE FactId = '" + id + "'")).Single()[0].ToString();
			Assert.Contains(id + "k", kept);
			Assert.Contains("<TotDr>60", kept);
		}

		/// <summary>
		/// Builds and posts a balanced voucher: 100 Dr on the party's line and 100 Cr on the other.
		/// Two against-references, types 4 and 1, both start with RefNo OLD; the tests expect only
		/// type 4 to take the voucher's number. ownTNo is true so the ItRefMast row can be checked
		/// against the master's TNo.
		/// </summary>
		private string postVoucher()
		{
			VoucherDS ds = Doc<VoucherDS>("Billmast", null, 0, sec);
			string id = Id(ds);
			DataRow m = ds.Tables["Billmast"].Rows[0];
			m["VoFormType"] = 5;
			m["FactTableId"] = "#FT";
			m["TotDr"] = m["TotCr"] = 100m;
			AddRow(ds.Tables["voucher"], "VoucherId", id + "1", "BillMastId", id, "AcmastId", acc, "AcHeadId", acc, "AcSubId", party, "Dr", 100m, "Cr", 0m, "Dt", DateTime.Today, "LocID", "#L1", "slno", 1);
			AddRow(ds.Tables["voucher"], "VoucherId", id + "2", "BillMastId", id, "AcmastId", acc, "AcHeadId", acc, "Dr", 0m, "Cr", 100m, "Dt", DateTime.Today, "LocID", "#L1", "slno", 2);
			AddRow(ds.Tables["BillExtra"], "BillExtraId", id + "e", "BillmastId", id, "DayBeginDt", DateTime.Today, "TotInt", 1.5m);
			AddRow(ds.Tables["Narration"], "NarrationId", id + "n", "BillmastId", id, "Narration", "paid");
			foreach (int type in new[] { 4, 1 })
			{
				// voucherid is id+type: for type 1 it equals the first voucher line's id, for type
				// 4 it names no line; getRefNo later looks up id+"4".
				AddRow(ds.Tables["AcRefMast"], "AcRefMastId", id + "r" + type, "BillMastId", id, "AcMastId", acc, "voucherid", id + type, "RefNo", "OLD");
				AddRow(ds.Tables["AcRefDet"], "AcRefDetId", id + "d" + type, "AcRefMastid", id + "r" + type, "RefType", type);
			}
			AddRow(ds.Tables["ItRefMast"], "ItRefMastId", id + "i", "BillMastId", id);
			inTran(ds, EntryEnum.New, true, (t, db) => voucherDB.post(ds, EntryEnum.New, t, db));
			return Id(ds);
		}

		[Fact]
		public void VoucherSetsTheAgainstReferenceToItsNumber()
		{
			string id = postVoucher();
			VoucherDS ds = new VoucherDS();
			voucherDB.fillByID(ds, id);
			DataRow m = ds.Tables["Billmast"].Rows[0];
			Assert.Equal(pfx + "1/A", m["BillNo"]);
			Assert.Equal(2, ds.Tables["voucher"].Rows.Count);
			Assert.Equal(m["BillNo"], ds.Tables["AcRefMast"].Rows.Find(id + "r4")["RefNo"]);
			Assert.Equal("OLD", ds.Tables["AcRefMast"].Rows.Find(id + "r1")["RefNo"]);
			Assert.Equal(m["TNo"], ds.Tables["ItRefMast"].Rows[0]["TNo"]);
		}

		[Fact]
		public void VoucherListsShowItsEntries()
		{
			string id = postVoucher(), no = pfx + "1/A";
			Exec("INSERT INTO NoticeTrMast (NoticeTrMastId, BillmastId, NoticeActId) VALUES ('{0}', '{0}', '#NA1')", id);
			DataRow row = Rows(voucherDB.getByCondi("Billmast.BillmastId = '" + id + "'")).Single();
			Assert.Equal(new object[] { no, DateTime.Today }, new[] { row["BillNo"], row["DayBeginDt"] });
			Assert.Equal(5, Rows(voucherDB.getentityproperty(id))[0]["VoFormType"]);
			Assert.Equal("#FT", Rows(voucherDB.getFactTableID(id))[0]["FactTableId"]);
			Assert.Equal(id, voucherDB.getByBillNo(no));
			Assert.Equal(DateTime.Today, voucherDB.getVchDt(id));
			Assert.Equal(no, Rows(voucherDB.getBillNoListByCondi("BillmastId = '" + id + "'", "BillNo"))[0]["BillNo"]);
			DataRow[] lines = Rows(voucherDB.getByBillID(id));
			Assert.Equal(new object[] { "SL SB012", "paid" }, new[] { lines[0]["acno"], lines[0]["narration"] });
			Assert.Equal("#NA1", voucherDB.getNoticeActIdByBillMastId(id));
			// A second voucher with no NoticeTrMast row gives an empty string, not null.
			Assert.Equal("", voucherDB.getNoticeActIdByBillMastId(postVoucher()));
		}

		[Fact]
		public void VoucherAccountAndReferenceLookups()
		{
			string id = postVoucher();
			Assert.Equal(party, Rows(voucherDB.getSubNoValuelistByBillmastId(id)).Single()["AcSubId"]);
			Assert.Equal(pfx + "1/A", Rows(voucherDB.getRefNo(acc, id, id + "4")).Single()["RefNo"]);
			Assert.Equal(new[] { 1, 2, 3, 4 }, Rows(voucherDB.getRefType()).Select(r => (int)r["IntCode"]));
			Assert.Equal(1, voucherDB.getOutStandBySubAcId(party));
			Assert.Equal(0, voucherDB.getOutStandBySubAcId(acc));
			// With acc as both accounts, DR 100 and CR 100 give BALANCE 0; filtered to party, only
			// the 100 Dr line counts, so BALANCE is 0 − 100 = −100.
			DataRow all = Rows(voucherDB.getSummerisedCurVoucher(id, acc, acc, null))[0], sub = Rows(voucherDB.getSummerisedCurVoucher(id, acc, "", party))[0];
			Assert.Equal(new object[] { 100m, 100m, 0m }, new[] { all["DR"], all["CR"], all["BALANCE"] });
			Assert.Equal(-100m, sub["BALANCE"]);
		}

		[Fact]
		public void VoucherStatisticsAndPrintData()
		{
			string id = postVoucher(), cond = "Billmast.BillmastId = '" + id + "'";
			// AcSubK names the party in ENG, the language DbTest sets; print row 0, the party's
			// line, shows it, and row 1, with no sub account, has none.
			Exec("INSERT INTO AcSub (AcMastId, Account, Name) VALUES ('{0}', 'P{0}', 'Party'); INSERT INTO AcSubK (AcSubKId, AcmastId, Lang, NameK) VALUES ('{0}', '{0}', 'ENG', 'Partie')", party);
			Assert.Equal(1, voucherDB.getTotExceptionalTrans(cond, "Billmast.Dt <= GETDATE()"));
			Assert.Equal(2, voucherDB.getNumberOfAcTransactions("BillMastId = '" + id + "'"));
			Assert.Equal(DateTime.Today, DateTime.Parse(voucherDB.getLastVoucherTranDt()).Date);
			DataRow[] print = Rows(voucherDB.getVoucherTranPrintData(cond, null));
			Assert.Equal(new object[] { "Partie", 1.5m, "paid" }, new[] { print[0]["NameK"], print[0]["TotInt"], print[0]["Narration"] });
			Assert.Equal(DBNull.Value, print[1]["NameK"]);
		}
	}
}
