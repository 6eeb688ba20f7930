/*
 * Checks goods receipts saved through goodsDB and the PostGrn and Grn helpers, and the
 * GoodsTrackDB lookups over them. Tests post receipts and then check automatic and manual
 * numbering, the track numbers on ItRefMast rows, list and report queries, and pending quantities
 * that fall as purchase bills consume receipt lines. SeedTrack writes GoodsTrack rows directly
 * with chosen goods and fulfilled quantities, so the track balances can be checked as plain sums.
 */
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class GoodsTests : PurchaseFixture
	{
		private readonly GoodsTrackDB trackDB = new GoodsTrackDB();

		private static string Id(DataSet ds) { return Id(ds, "GoodsMast"); }

		[Fact]
		public void NewReceiptIsNumberedTrackedLoadsByIdAndAnEditKeepsItsNumber()
		{
			// The receipt from PostGrn(5, 3) has two detail lines, as the count check below shows.
			GoodsDS ds = PostGrn(5, 3), loaded = new GoodsDS();
			// An automatic receipt number is the prefix followed by "1/S".
			string id = Id(ds), no = pfix + "1/S";
			goodsDB.fillByID(loaded, id);
			Assert.Equal(no, V(loaded, "GoodsMast", "BillNo"));
			Assert.Equal(2, loaded.Tables["GoodsDet"].Rows.Count);
			// Every reference row carries the receipt number as its TrackNo.
			Assert.All(loaded.Tables["ItRefMast"].Rows.Cast<DataRow>(), r => Assert.Equal(no, r["TrackNo"]));
			Assert.Equal(V(ds, "GoodsMast", "TNo"), V(loaded, "ItRefDet", "TNo", 1));
			Assert.Equal(id, goodsDB.getByBillNo(no));

			// An edit needs a fresh LogMast row. Post hands goodsDB.post a transaction t together
			// with db.
			AddRow(loaded.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			loaded.Tables["GoodsMast"].Rows[0]["Remark"] = "edited";
			Post(loaded, "GoodsMast", EntryEnum.Update, t => goodsDB.post(loaded, EntryEnum.Update, t, db));
			DataRow head = Row(goodsDB.getGoodsListByCondi("GoodsMast.GoodsMastId = '" + id + "'"));
			Assert.Equal("edited", head["Remark"]);
			// After the edit the number issued at creation is unchanged.
			Assert.Equal(no, head["BillNo"]);
		}

		[Fact]
		public void ManualNumberIsBuiltFromItsPartsAndADuplicateIsRefused()
		{
			// Both receipts use manual number 7. The first is saved as the prefix plus "7", with
			// no "/S" suffix.
			GoodsDS first = Grn(null, 7, 1), second = Grn(null, 7, 2);
			PostGrn(first);
			// The second post throws DALException with "Duplicate Number" and leaves no header row
			// behind.
			DALException e = Assert.Throws<DALException>(() => PostGrn(second));
			Assert.Contains("Duplicate Number", e.Message);
			Assert.Equal(Id(first), goodsDB.getByBillNo(pfix + "7"));
			Assert.Empty(Rows(goodsDB.getentityproperty(Id(second))));
		}

		[Fact]
		public void AnAgedOpeningStockReferenceKeepsItsTrackNumber()
		{
			GoodsDS ds = Grn(null, 0, 1, 1);
			// With StockAge 30 and RefType 1 set, the first reference keeps the given TrackNo
			// "OLD-9", while the second still gets the automatic number.
			ds.Tables["GoodsAdd"].Rows[0]["StockAge"] = 30;
			ds.Tables["ItRefMast"].Rows[0]["RefType"] = 1;
			ds.Tables["ItRefMast"].Rows[0]["TrackNo"] = "OLD-9";
			PostGrn(ds);
			Assert.Equal("OLD-9", V(ds, "ItRefMast", "TrackNo"));
			Assert.Equal(pfix + "1/S", V(ds, "ItRefMast", "TrackNo", 1));
		}

		[Fact]
		public void ReceiptListsAndLinesComeFromTheSavedDocument()
		{
			GoodsDS ds = PostGrn(5, 3);
			// refs is a quoted, comma-separated SQL list of both reference ids, for the IN-style
			// lookups below.
			string id = Id(ds), refs = "'" + Id(ds, "ItRefMast", 0) + "','" + Id(ds, "ItRefMast", 1) + "'";
			DataRow head = Row(goodsDB.getGoodsListByCondi("GoodsMast.GoodsMastId = '" + id + "'"));
			Assert.Equal("Party", head["Name"]);
			Assert.Equal("Creditors", head["Pfix"]);
			Assert.Equal(day, goodsDB.getGrnDnDt(id));
			Assert.Equal("#MI1", goodsDB.getMid(id));
			Assert.Equal(vcSub, Row(goodsDB.getentityproperty(id))["VcTypeSubId"]);
			Assert.Equal(new[] { "C0", "C1" }, Col(goodsDB.getGoodsDetailByID(id), "citcode"));
			// All three lookups return one row per receipt line, so each gives 2.
			Assert.Equal(new[] { 2, 2, 2 }, new[] { goodsDB.getItemnNoValueListByGoodsMastId(id), goodsDB.getUnitListByGoodsMastId(id),
				goodsDB.getEntryRefIdListByItRefmastIdList(refs) }.Select(d => Rows(d).Count()));
			Assert.Equal("B-1", Row(goodsDB.getBatchNoListByGoodsMastId(id))["BatchNo"]);
			Assert.Equal(2, goodsDB.getReccountByItRefMastId(refs));
			Assert.Equal(1.5m, goodsDB.getDiscountByCondi("GoodsDet.GoodsmastId = '" + id + "'"));
			// A condition matching no lines gives 0m, not null.
			Assert.Equal(0m, goodsDB.getDiscountByCondi("GoodsDet.GoodsmastId = 'none'"));
		}

		[Fact]
		public void TransactionReportsFilterByPlaceAndPeriod()
		{
			string id = Id(PostGrn(5, 3));
			string cond = "billmast.GoodsMastId = '" + id + "'";
			DataRow daily = Row(goodsDB.getVchWiseDailyTransaction("01/03/2026", "31/03/2026", loc, "#ALL", cond, "billmast.Dt"));
			Assert.Equal("Creditors-Party", daily["PARTICULARS"]);
			Assert.Equal("GN", daily["Abrv"]);
			Assert.Equal("Sec" + sec, daily["SecName"]);
			// A period that starts after the receipt day returns nothing, even with "#ALL" places.
			Assert.Empty(Rows(goodsDB.getVchWiseDailyTransaction("11/03/2026", "31/03/2026", "#ALL", "#ALL", cond, "billmast.Dt")));
			DataSet lines = goodsDB.getGoodsTranList("01/03/2026", "10/03/2026", loc, sec, cond, "");
			Assert.Equal(new[] { "Item0", "Item1" }, Col(lines, "ItName"));
			Assert.Equal("GL", lines.Tables[0].Rows[0]["VcSubTypePfix"]);
			// The section id is passed in the location slot and "#ALL" in the section slot, and no
			// rows come back.
			Assert.Empty(Rows(goodsDB.getGoodsTranList("01/03/2026", "31/03/2026", sec, "#ALL", cond, "")));
		}

		[Fact]
		public void TermAccountsOfAReceiptAreListed()
		{
			string id = NewId("#GM");
			Insert("GoodsTerm", "GoodsTermId", NewId("#GT"), "GoodsMastId", id, "AcmastId", ctl, "acheadid", "#H1", "AcSubId", party);
			// This second term row has R = 1 and is left out, which is why exactly one row is
			// expected.
			Insert("GoodsTerm", "GoodsTermId", NewId("#GT"), "GoodsMastId", id, "AcmastId", ctl, "AcSubId", party, "R", 1);
			DataRow row = Rows(new GoodsTermDB().getSubNoValuelistByGoodsmastId(id)).Single();
			Assert.Equal("Party" + party, row["Name"]);
			Assert.Equal("#H1", row["acheadid"]);
		}

		[Fact]
		public void PendingReceiptLinesShrinkAsTheyAreBilled()
		{
			GoodsDS grn = PostGrn(5, 3);
			string id = Id(grn), ref0 = Id(grn, "ItRefMast", 0);
			Assert.Single(Rows(trackDB.getGrnDnNoPendingList(vcType, ctl, party, loc, sec)));
			// an account with sub-accounts and none chosen matches only documents without a sub-account
			Assert.Empty(Rows(trackDB.getGrnDnNoPendingList(vcType, ctl, "", loc, sec)));

			// Billing 2 against the first line leaves a balance of 3. The second line's 3 is
			// untouched, hence {3, 3}.
			PostPurchase(0, ref0, 2);
			DataTable pending = trackDB.getGRNDNPendingList(vcType, id, ctl, party, "").Tables[0];
			Assert.Equal(new[] { 3m, 3m }, pending.Rows.Cast<DataRow>().Select(r => (decimal)r["Balqty"]));
			Assert.Equal("B-1", pending.Rows[0]["BatchNo"]);
			Assert.Equal(5m, pending.Rows[1]["TaxRate"]);
			DataRow track = Row(trackDB.getGrnDnTrackNo(vcType, ctl, party, items[0], loc, sec, id));
			Assert.Equal(pfix + "1/S", track["trackno"]);
			Assert.Equal(3m, track["BalQty"]);

			// Billing the remaining 3 clears the first line, so only the second item stays
			// pending.
			PostPurchase(0, ref0, 3);
			Assert.Equal(new[] { items[1] }, Rows(trackDB.getPendingList("PendingGrn.GoodsMastId = '" + id + "'")).Select(r => r["ItMastId"]));
		}

		/// <summary>
		/// The helper inserts a new rack and one GoodsTrack row with Qty and GoodsQty equal to
		/// goods and FulfillQty equal to fulfilled. Its BillMastId is "#BM" plus billDet, and it
		/// returns the rack id.
		/// </summary>
		private string SeedTrack(string refId, string billDet, decimal goods, decimal fulfilled)
		{
			string rack = NewId("#RK");
			Insert("Rack", "RackId", rack, "Name", rack);
			Insert("GoodsTrack", "GoodsTrackId", NewId("#TR"), "ItRefMastId", refId, "ItRefBaseId", refId, "Itmastid", items[0], "AcsubId", party,
				"VcTypeId", vcType, "RackId", rack, "BillMastId", "#BM" + billDet, "BilldetId", billDet, "Qty", goods, "GoodsQty", goods, "FulfillQty", fulfilled,
				"LocID", loc, "Dt", day, "Remark", "r" + billDet);
			return rack;
		}

		[Fact]
		public void GoodsTrackLookupsReadTheTrackedBillLines()
		{
			string ref0 = Id(PostGrn(5), "ItRefMast", 0), bd = NewId("#BD");
			string rack = SeedTrack(ref0, bd, 5, 2);
			SeedTrack(ref0, NewId("#BD"), 4, 4);
			DataTable list = trackDB.getGoodsTrackPendingList("GoodsTrack.ItRefMastId = '" + ref0 + "'").Tables[0];
			Assert.Equal(2, list.Rows.Count);
			Assert.Equal("GRN", list.Rows[0]["VcPfix"]);
			Assert.Equal(rack, Row(trackDB.getGrnDnTrackNoByBillDetId(bd, items[0]))["rackname"]);
			// The balance is the sum of goods minus fulfilled per row: (5 − 2) + (4 − 4) = 3.
			Assert.Equal(3m, Row(trackDB.getByCondi("goodsTrackCurSum.ItRefMastId = '" + ref0 + "'"))["BalQty"]);
			Assert.Equal(5m, Row(trackDB.getByBillMastID("#BM" + bd))["Qty"]);
			Assert.Equal(party, Row(trackDB.getByItRefMastID(ref0))["AcSubId"]);
		}

		[Fact]
		public void UnrealisedStockIsWhatWasReceivedAndNotBilled()
		{
			string ref0 = Id(PostGrn(5), "ItRefMast", 0);
			SeedTrack(ref0, NewId("#BD"), 5, 2);
			SeedTrack(ref0, NewId("#BD"), 4, 1);
			DataRow row = Row(trackDB.getPartyWiseUnRealisedStockList(items[0], "#ALL", "31/03/2026"));
			// (5 − 2) + (4 − 1) = 6 units received but not yet billed.
			Assert.Equal(6m, row["StockQty"]);
			Assert.Equal("Party" + party, row["Name"]);
			// With an as-of date before the receipt day, there is nothing to report.
			Assert.Empty(Rows(trackDB.getPartyWiseUnRealisedStockList(items[0], loc, "09/03/2026")));
			Assert.Equal(2, Rows(trackDB.getUnRealisedStockListByRefMastID(items[0], ref0, loc, "")).Count());
		}
	}
}
