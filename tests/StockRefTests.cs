/*
 * Checks the stock-reference queries of ItRefDB, ItRefJobDB and StockJobDB against a database. The
 * constructor seeds the unit, item, accounts, stock book, rack and voucher type that every lot
 * points at. It uses ids made fresh for each test instance, so tests sharing the database see only
 * their own rows. Each test then builds lots with Lot (ItRefMast rows) and signed movements with
 * Mov (ItRefDet rows), and compares the balances and joined names the queries return. Both helpers
 * take trailing column/value pairs appended after their defaults, which tests use to set a column
 * such as ItmastId, Dt or WorkId for one row.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace DataAccess.Tests
{
	/// <summary>Two days of April, and the rows of a list that hold a value.</summary>
	public abstract class StockDbTest : DbTest
	{
		/// <summary>
		/// Both days fall in April 2026, and the date strings the tests pass sit around them:
		/// "31/03/2026" is before both, "05/04/2026" lies between them and "30/04/2026" is after
		/// both.
		/// </summary>
		protected static readonly DateTime Day1 = new DateTime(2026, 4, 1), Day2 = new DateTime(2026, 4, 10);

		/// <summary>
		/// Keeps the rows whose column equals value by object Equals, so value must have the
		/// column's stored type: a boxed int 5 does not equal a decimal 5m.
		/// </summary>
		protected static DataRow[] Rows(DataSet ds, string column, object value)
		{
			return Rows(ds).Where(r => r[column].Equals(value)).ToArray();
		}
	}

	/// <summary>Stock references (ItRefDB), job work and mandi balances (ItRefJobDB), job-work stock (StockJobDB).</summary>
	public class StockRefTests : StockDbTest
	{
		readonly ItRefDB itRef = new ItRefDB();
		readonly ItRefJobDB job = new ItRefJobDB();
		/// <summary>
		/// xUnit makes a new instance for each test, so every test gets its own set of ids here.
		/// </summary>
		readonly string item = NewId("#IT"), unit = NewId("#UN"), loc = NewId("#L"), party = NewId("#AC"), sub = NewId("#AS"),
			book = NewId("#SB"), rack = NewId("#RK"), vcType = NewId("#VT");

		/// <summary>
		/// The names seeded here ("Bag", "Rack A", "Main book", "Job issue", "Sundry Debtors") are
		/// what the tests read back through the queries' joins. The item is type 2 and uses the
		/// same unit as both its unit and its basic unit.
		/// </summary>
		public StockRefTests()
		{
			Insert("Unit", "UnitId", unit, "UnitName", "Bag");
			Insert("ItMast", "ItMastID", item, "ItName", "Steel " + item, "CitCode", "C" + item, "Type", 2, "UnitId", unit, "BasicUnitId", unit);
			Insert("AcMast", "AcMastId", sub, "Name", "Ravi Traders", "Account", "S-" + sub);
			Insert("AcSub", "AcMastId", sub, "Name", "Ravi Traders", "Account", "S-" + sub);
			Insert("Account", "AcMastId", party, "Account", "Sundry Debtors", "Pfix", "SD");
			Insert("StockBook", "StockBookId", book, "Name", "Main book");
			Insert("Rack", "RackId", rack, "Name", "Rack A");
			Insert("Allmast", "AllMastId", vcType, "Name", "Job issue", "Pname", "JI", "type", 2);
		}

		/// <summary>
		/// The lot is its own base (ItRefBaseId equals ItRefMastId), and its PartyBillNo is "PB-"
		/// plus the track, which one test reads back.
		/// </summary>
		string Lot(string track, DateTime dt, params object[] more)
		{
			string id = NewId("#IR");
			Insert("ItRefMast", new object[] { "ItRefMastId", id, "ItRefBaseId", id, "TrackNo", track, "ItmastId", item, "LocId", loc, "AcmastId", party,
				"Acsubid", sub, "stockbookid", book, "Dt", dt, "PartyBillNo", "PB-" + track, "VcTypeSubId", vcType }.Concat(more).ToArray());
			return id;
		}

		/// <summary>A movement of a lot: qty > 0 comes in (purchase), qty < 0 goes out (sale).</summary>
		string Mov(string lot, decimal qty, params object[] more)
		{
			string id = NewId("#RD");
			// Splits the sign into the purchase and sales columns. Qty 10 gives Qty 10, PurchQty
			// 10 and SalesQty 0. Qty -4 gives Qty 4, PurchQty 0 and SalesQty 4. Qty 0 zeroes all
			// three, leaving only what the extra pairs set.
			decimal q = Math.Abs(qty), p = qty > 0 ? q : 0, s = qty < 0 ? q : 0;
			// Every movement points at the lot through ItRefMastId, ItRefBaseId and EntryRefId. It
			// is dated Day1 with WorkId "#N", flag 0 and Slno 1 unless the extra pairs say
			// otherwise.
			Insert("ItRefDet", new object[] { "itRefDetId", id, "ItRefMastId", lot, "ItRefBaseId", lot, "EntryRefId", lot, "ItmastId", item, "LocID", loc,
				"Dt", Day1, "Qty", q, "MQty", 0, "Tqty", 0, "PurchQty", p, "SalesQty", s, "MPurchQty", 0, "MSalesQty", 0, "TpurchQty", 0, "TsalesQty", 0,
				"AcMastId", party, "Acsubid", sub, "RackId", rack, "WorkId", "#N", "flag", 0, "RefType", 0, "Slno", 1 }.Concat(more).ToArray());
			return id;
		}

		[Fact]
		public void PendingLotsOfAnItemShowTheirBalancePerRack()
		{
			string open = Lot("A1", Day1), done = Lot("A2", Day2);
			// Lot A1 nets 10 - 4 = 6 and stays pending, while A2 nets 5 - 5 = 0 and drops out, so
			// exactly one row comes back.
			Mov(open, 10); Mov(open, -4); Mov(done, 5); Mov(done, -5);

			DataTable t = itRef.getPendingItRefList(item, book, loc).Tables[0];
			DataRow r = t.Rows.Cast<DataRow>().Single();
			Assert.Equal(open, r["ItRefmastId"]);
			Assert.Equal(6m, r["Balqty"]);
			Assert.Equal("Rack A", r["RackName"]);
			Assert.Equal("Ravi Traders", r["Name"]);
			Assert.Equal("Main book", r["stockbookName"]);
			// A null book does not narrow the list, while a book id that has no lots empties it.
			Assert.Single(itRef.getPendingItRefList(item, null, loc).Tables[0].Rows);
			Assert.Empty(itRef.getPendingItRefList(item, NewId("#SB"), loc).Tables[0].Rows);

			// The condition is handed over as an SQL fragment on ItAll. The date "30/04/2026"
			// covers both movement days, while "31/03/2026" precedes Day1 and leaves nothing.
			DataTable all = itRef.getAllPendingItRefList("30/04/2026", "ItAll.ItMastID = '" + item + "'", "#N", loc).Tables[0];
			Assert.Equal(open, all.Rows.Cast<DataRow>().Single()["ItRefMastId"]);
			Assert.Equal("Bag", all.Rows[0]["UnitName"]);
			Assert.Empty(itRef.getAllPendingItRefList("31/03/2026", "ItAll.ItMastID = '" + item + "'", "#N", loc).Tables[0].Rows);
		}

		[Fact]
		public void TheItemsStockCountPicksTheBalanceThatMustBeOpen()
		{
			string product = NewId("#PP");
			Insert("PipeProduct", "PipeProductId", product, "Name", "Pipe", "StockCount", "M");
			Insert("ItMast", "ItMastID", item + "M", "ItName", "Pipe " + item, "Type", 2, "UnitId", unit, "pipeProductId", product);
			// The pipe product's StockCount is "M". Lot M1 has only an MPurchQty of 12.5 with Qty
			// 0, and M2 has Qty 3 with no M quantity. Only M1 is expected as pending, with BalMqty
			// 12.5.
			string metres = Lot("M1", Day1, "ItmastId", item + "M"), pieces = Lot("M2", Day1, "ItmastId", item + "M");
			Mov(metres, 0, "ItmastId", item + "M", "MPurchQty", 12.5m);
			Mov(pieces, 3, "ItmastId", item + "M");

			DataRow r = Rows(itRef.getPendingItRefList(item + "M", null, loc)).Single();
			Assert.Equal(metres, r["ItRefmastId"]);
			Assert.Equal(12.5m, r["BalMqty"]);
		}

		[Fact]
		public void AgainstListsPickTheSalesOrPurchaseLinesOfAPartyAndTrack()
		{
			string lot = Lot("B1", Day1), bill = NewId("#BM");
			Mov(lot, 10);
			// The lot has 10 in and 3 out tied to a bill. The party-and-item list reports the
			// sales line's 3, and the purchase-return list reports the purchase line's 10.
			Mov(lot, -3, "BillMastId", bill);

			Assert.Equal(3m, Rows(itRef.getListByPartyAndItem(party, sub, item, "#N", loc)).Single()["BalQty"]);
			Assert.Equal(10m, Rows(itRef.getPreturnListByPartyAndItem(party, sub, item, "#N", loc)).Single()["BalQty"]);
			DataRow a = Rows(itRef.getAgainstListByItem(item, "#N", loc)).Single();
			Assert.Equal("Ravi Traders", a["Name"]);
			Assert.Equal("Rack A", a["RackName"]);
			Assert.Equal("B1", Rows(itRef.getListByParty(party, sub)).Single()["trackNo"]);
			Assert.Empty(itRef.getListByParty(party, null, 10).Tables[0].Rows);
			// Given the bill id, only the 3-unit sales line matches; with no bill id, the 10-unit
			// purchase line does.
			Assert.Equal(3m, Rows(itRef.getListByPartyAndTrack(party, sub, bill, null, null)).Single()["Qty"]);
			Assert.Equal(10m, Rows(itRef.getListByPartyAndTrack(party, sub, null, null, null)).Single()["Qty"]);
		}

		[Fact]
		public void ReferencesAttachedToADocumentAreFoundByItsIds()
		{
			string lot = Lot("C1", Day1), bm = NewId("#BM"), bd = NewId("#BD"), gm = NewId("#GM"), gd = NewId("#GD"), md = NewId("#MD");
			// The lot has a goods receipt of 10 on Day1, a bill issue of 4 flagged 1 on Day2, and
			// a mandi issue of 1 on Day2.
			Mov(lot, 10, "GoodsMastId", gm, "GoodsDetId", gd);
			Mov(lot, -4, "BillMastId", bm, "BillDetId", bd, "flag", 1, "Dt", Day2, "Slno", 2);
			Mov(lot, -1, "MandiDetId", md, "Dt", Day2, "Slno", 3);

			Assert.Equal("C1", Rows(itRef.getItRefListByBillDetId(bd, item)).Single()["trackNo"]);
			// The bill line carries flag 1, and the test expects it to be found with 1 and not
			// with 0.
			Assert.Single(itRef.getItRefListByBillDetId(bd, item, 1).Tables[0].Rows);
			Assert.Empty(itRef.getItRefListByBillDetId(bd, item, 0).Tables[0].Rows);
			Assert.Equal("PB-C1", itRef.getItRefListByGoodsDetId(gd, item).Tables[0].Rows[0]["PartyBillNo"]);
			Assert.Equal("Rack A", itRef.getItRefListByMandiDetId(md, item).Tables[0].Rows[0]["RackName"]);
			// With the lot's location and no date, all three movements count. With "#ALL" and
			// "05/04/2026", only the Day1 receipt lies on or before that date.
			Assert.Equal(3, itRef.getItRefListByRefMastID(item, lot, loc, null).Tables[0].Rows.Count);
			Assert.Single(itRef.getItRefListByRefMastID(item, lot, "#ALL", "05/04/2026").Tables[0].Rows);
			Assert.Equal(4m, itRef.getByBillMastID(bm).Tables[0].Rows[0]["Qty"]);
			Assert.Equal(10m, itRef.getByGoodsMastID(gm).Tables[0].Rows[0]["Qty"]);
			Assert.Single(itRef.getByParentIdFiled("GoodsMastId", gm).Tables[0].Rows);
			Assert.Empty(itRef.getByParentIdFiled("BillMastId", bm).Tables[0].Rows); // flag 1 lines are not parents
			Assert.Equal("Steel " + item, itRef.getItemnNoValueListByBillmastId(bm).Tables[0].Rows[0]["ItName"]);
			Assert.Equal("S-" + sub, itRef.getAcSubNoListByBillmstId(bm).Tables[0].Rows[0]["Account"]);
		}

		[Fact]
		public void ALotsMasterDetailAndMonthlyMovementAreLookedUp()
		{
			string lot = Lot("D1", Day1);
			// The balance 10 - 4 + 7 = 13 spans all three movements. The April row holds only the
			// 10 in and the 4 out, since the 7 comes on 2 May.
			Mov(lot, 10); Mov(lot, -4, "Dt", Day2); Mov(lot, 7, "Dt", new DateTime(2026, 5, 2));

			Assert.Equal(13m, itRef.getByItRefmastId(lot).Tables[0].Rows[0]["Balqty"]);
			DataRow m = itRef.getItRefMastByItRefmastId(lot).Tables[0].Rows[0];
			Assert.Equal("Main book", m["StockBookName"]);
			Assert.Equal("Steel " + item, m["ItName"]);
			Assert.Equal("D1", itRef.getTrackNoByItRefmastId(lot));
			// An unknown lot yields an empty string rather than null.
			Assert.Equal("", itRef.getTrackNoByItRefmastId(NewId("#IR")));
			Assert.Equal(book, itRef.getByID(lot).Tables[0].Rows[0]["stockbookid"]);
			Assert.Equal(3, itRef.getDetRowsByItRefMastId(lot).Tables[0].Rows.Count);
			Assert.Equal(3, itRef.getAllDetRowsByItRefMastId(lot).Tables[0].Rows.Count);
			DataRow april = itRef.getMonthwiseRefStock(item, loc, "01/04/2026", "30/04/2026").Tables[0].Rows[0];
			Assert.Equal(10m, april["PurchQty"]);
			Assert.Equal(4m, april["SalesQty"]);
		}

		[Fact]
		public void JobWorkBalancesArePendingPerPartyAndItem()
		{
			string lot = Lot("J1", Day1), closed = Lot("J2", Day1);
			// WorkId "#J" marks these as job work. J1 nets 8 - 3 = 5 and J2 nets 2 - 2 = 0, so
			// only J1 is pending.
			Mov(lot, 8, "WorkId", "#J"); Mov(lot, -3, "WorkId", "#J");
			Mov(closed, 2, "WorkId", "#J"); Mov(closed, -2, "WorkId", "#J");

			DataRow r = Rows(job.getPendingItRefJobList(party, sub, "#J")).Single();
			Assert.Equal(lot, r["ItRefMastId"]);
			Assert.Equal(5m, r["Balqty"]);
			Assert.Equal(5m, Rows(job.getPendingItRefJobListByItmastID(item, "#J")).Single()["Balqty"]);
			// The same lots are not found under WorkId "#N".
			Assert.Empty(job.getPendingItRefJobList(party, sub, "#N").Tables[0].Rows);
			Assert.Equal(5m, Rows(job.getAganistListByParty(party, sub), "ItRefMastId", lot).Single()["Balqty"]);
			Assert.Equal(2, job.getAganistListByParty(party, null).Tables[0].Rows.Count);
			DataRow jw = Rows(job.getJWAganistListByParty(party, sub, item, loc), "itRefMastId", lot).Single();
			Assert.Equal("Ravi Traders", jw["Name"]);
			Assert.Equal("Rack A", jw["RackName"]);
		}

		[Fact]
		public void MandiReceiptsStayPendingUntilTheirLotsAreCleared()
		{
			string mandi = NewId("#MM"), cleared = NewId("#MM");
			Insert("MandiMast", "MandiMastId", mandi, "mid", "#MI5");
			// Only mandi has a MandiMast row. Its lot nets 6 - 2 = 4 and stays pending, while the
			// other lot nets 1 - 1 = 0.
			string lot = Lot("M1", Day1, "MandiMastId", mandi), done = Lot("M2", Day1, "MandiMastId", cleared);
			Mov(lot, 6, "MandiMastId", mandi, "WorkId", "#M"); Mov(lot, -2, "WorkId", "#M");
			Mov(done, 1, "MandiMastId", cleared, "WorkId", "#M"); Mov(done, -1, "WorkId", "#M");

			Assert.Equal(mandi, Rows(job.getGrnDnNoPendingList(party, sub, loc)).Single()["MandiMastId"]);
			// The argument carries its own quotes around the id.
			DataRow r = Rows(job.getGRNDNPendingList("'" + mandi + "'")).Single();
			Assert.Equal(4m, r["BalQty"]);
			Assert.Equal("Bag", r["UnitName"]);
			Assert.Single(job.getByMandiMastID(mandi).Tables[0].Rows);
			Assert.Equal("#MI5", job.getMid(mandi));
			// cleared has no MandiMast row, so its mid comes back as an empty string.
			Assert.Equal("", job.getMid(cleared));
		}

		[Fact]
		public void JobWorkStockAndLedgerOfAnItem()
		{
			StockJobDB stock = new StockJobDB();
			string lot = Lot("K1", Day1);
			// The receipt's Amount of 22.5 equals 9 × 2.5, while the issue sets neither Rate nor
			// Amount.
			Mov(lot, 9, "WorkId", "#J", "Rate", 2.5m, "Amount", 22.5m);
			Mov(lot, -4, "WorkId", "#J", "Dt", Day2, "Slno", 2);

			// The balance is 9 - 4 = 5 over all dates. With "#ALL" and "05/04/2026", only the Day1
			// receipt of 9 counts.
			Assert.Equal(5m, stock.getPhysicalStockJob(party, sub, item, loc, null, null).Tables[0].Rows[0]["BalQty"]);
			Assert.Equal(9m, stock.getPhysicalStockJob(party, sub, item, "#ALL", "05/04/2026", "").Tables[0].Rows[0]["BalQty"]);
			DataTable l = stock.getItRefLedger(party, sub, item, loc, "01/04/2026", "30/04/2026", null).Tables[0];
			// Ledger lines come in date order, the Day1 receipt and then the Day2 issue. Each
			// carries the voucher type name, account head and sub-account number joined from the
			// constructor's rows.
			Assert.Equal(new[] { 9m, 4m }, l.Rows.Cast<DataRow>().Select(r => (decimal)r["Qty"]));
			Assert.Equal("Job issue", l.Rows[0]["VctypeName"]);
			Assert.Equal("Sundry Debtors", l.Rows[0]["Account"]);
			Assert.Equal("S-" + sub, l.Rows[0]["AcNo"]);
			// Only the receipt satisfies Amount = Qty * Rate (22.5 = 9 × 2.5), so the extra
			// condition leaves a single line.
			Assert.Single(stock.getItRefLedger(party, sub, item, loc, "01/04/2026", "30/04/2026", "ItRefDet.Amount = ItRefDet.Qty * ItRefDet.Rate").Tables[0].Rows);
		}

		[Fact]
		public void JobWorkStockWithoutASubAccountCountsOnlyTheHeadsOwnLots()
		{
			StockJobDB stock = new StockJobDB();
			// K2 has no sub-account and receives 4, while K3 keeps the default sub-account and
			// receives 7.
			string own = Lot("K2", Day1, "Acsubid", null);
			Mov(own, 4, "WorkId", "#J", "Acsubid", null);
			Mov(Lot("K3", Day1), 7, "WorkId", "#J");

			// B15: no sub-account, all locations and no date once gave "IS NULLAND"
			Assert.Equal(4m, stock.getPhysicalStockJob(party, null, item, "#ALL", "", null).Tables[0].Rows[0]["BalQty"]);
			// An empty sub-account with no location is expected to count both lots, 4 + 7 = 11,
			// unlike the null sub-account above, which counts K2 alone.
			Assert.Equal(11m, stock.getPhysicalStockJob(party, "", item, null, "", null).Tables[0].Rows[0]["BalQty"]);
			// With a null sub-account, the ledger is expected to show K2's receipt only.
			Assert.Single(stock.getItRefLedger(party, null, item, loc, "01/04/2026", "30/04/2026", "").Tables[0].Rows);
		}
	}
}
