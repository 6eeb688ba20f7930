/*
 * Tests PODB and POClearDB on purchase orders built on the PurchaseFixture masters. An order's
 * reference masters start their own chains (RefType 0). A clearance is another PO DataSet, posted
 * through POClearDB, whose first reference points back at the order's first reference. The tests
 * cover numbering, refusal of a duplicate manual number, lists and lookups, the shrinking of
 * pending balances as lines are cleared, and reference and track lookups through PORefDB.
 */
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class PurchaseOrderTests : PurchaseFixture
	{
		private readonly PODB poDB = new PODB();
		private readonly POClearDB clearDB = new POClearDB();
		private readonly string vcClear = NewId("#VC");

		/// <summary>
		/// Hides the base Id so that the bare call reads the POMast key.
		/// </summary>
		private static string Id(DataSet ds) { return Id(ds, "POMast"); }

		private PODS Po(string vc, int vcNo, params decimal[] qty)
		{
			PODS ds = new PODS();
			string id = NewId("#PO");
			AddRow(ds.Tables["POMast"], "POMastId", id, "AcmastId", ctl, "AcSubId", party, "Dt", day, "LocId", loc, "SecId", sec, "mid", "#MI2",
				"NoEntryType", vcNo == 0 ? 0 : 1, "NoMastId", noMast, "Pfix", pfix, "Vcno", vcNo, "VcTypeId", vc, "VcTypeSubId", vcSub, "Totamt", 80m, "Remark", "po");
			AddRow(ds.Tables["POAdd"], "POAddId", NewId("#PA"), "POMastId", id, "Name", "Party", "PartyBillNo", "PQ1", "StockAge", 0);
			for (int i = 0; i < qty.Length; i++)
			{
				string det = NewId("#PD"), rf = NewId("#PR");
				AddRow(ds.Tables["PODet"], "PODetId", det, "POMastId", id, "ItmastId", items[i], "ItSubId", i == 0 ? batch : null, "UnitId", unit, "AcSubId", party,
					"AcHeadId", "#H1", "Qty", qty[i], "rate", 10m, "amount", qty[i] * 10, "discount", 0m, "Tax", 1m, "slno", i + 1);
				AddRow(ds.Tables["PORefMast"], "PoRefMastId", rf, "Dt", day, "PartyBillNo", "PQ1", "RefType", 0, "VcTypeId", vc);
				// flag is set to the line index: the first line gets 0 and the second gets 1.
				// getPORefListByPODetId filters on it.
				AddRow(ds.Tables["PORefDet"], "poRefDetId", NewId("#RD"), "PoRefMastId", rf, "EntryRefId", rf, "PoRefBaseId", rf, "PODetId", det,
					"ItmastId", items[i], "dt", day, "flag", i);
			}
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			return ds;
		}

		private PODS PostPo(params decimal[] qty) { return PostPo(Po(vcType, 0, qty)); }

		private PODS PostPo(PODS ds)
		{
			poDB.replanceTranNo(ds);
			Post(ds, "POMast", EntryEnum.New, t => poDB.post(ds, EntryEnum.New, t, db));
			return ds;
		}

		/// <summary>Clears qty of the order's first line; a second line is the clearance's own.</summary>
		private PODS PostClearance(PODS po, decimal qty)
		{
			// Builds two lines: the first clears qty of the order's first item, and the second is
			// a quantity 1 line of the second item that belongs to the clearance itself.
			PODS ds = Po(vcClear, 0, qty, 1);
			DataRow rf = ds.Tables["PORefMast"].Rows[0], rd = ds.Tables["PORefDet"].Rows[0];
			rf["RefType"] = 1;
			// The clearing reference copies the order's TrackNo and points both EntryRefId and
			// PoRefBaseId at the order's first reference master. The second reference keeps
			// pointing at itself.
			rf["TrackNo"] = V(po, "PORefMast", "TrackNo");
			rd["EntryRefId"] = rd["PoRefBaseId"] = Id(po, "PORefMast", 0);
			// Sets TNo directly instead of calling replanceTranNo.
			ds.Tables["POMast"].Rows[0]["TNo"] = TranDB.getTranNo();
			Post(ds, "POMast", EntryEnum.New, t => clearDB.post(ds, EntryEnum.New, t, db));
			return ds;
		}

		[Fact]
		public void NewOrderIsNumberedTrackedAndLoadsById()
		{
			PODS ds = PostPo(5, 3), loaded = new PODS();
			// The first series number in this fixture's numbering gives pfix + "1", followed by
			// the section's "/S".
			string id = Id(ds), no = pfix + "1/S";
			poDB.fillByID(loaded, id);
			Assert.Equal(no, V(loaded, "POMast", "BillNo"));
			Assert.Equal(2, loaded.Tables["PORefDet"].Rows.Count);
			// Every reference master of a new order takes the order's BillNo as its TrackNo, and
			// the order's TNo as its own.
			Assert.All(loaded.Tables["PORefMast"].Rows.Cast<DataRow>(), r => Assert.Equal(no, r["TrackNo"]));
			Assert.Equal(V(ds, "POMast", "TNo"), V(loaded, "PORefMast", "TNo"));
			Assert.Equal(id, poDB.getByBillNo(no));
		}

		[Fact]
		public void AManualOrderNumberTakenByAnotherOrderIsRefused()
		{
			// Both orders ask for manual number 4, which builds pfix + "4" with no section suffix.
			// The second post is expected to throw "Duplicate Number" and save nothing.
			PODS first = Po(vcType, 4, 1), second = Po(vcType, 4, 2);
			PostPo(first);
			Assert.Equal(Id(first), poDB.getByBillNo(pfix + "4"));
			DALException e = Assert.Throws<DALException>(() => PostPo(second));
			Assert.Contains("Duplicate Number", e.Message);
			Assert.Empty(Rows(poDB.getentityproperty(Id(second))));
		}

		[Fact]
		public void OrderListsAndLinesComeFromTheSavedOrder()
		{
			PODS ds = PostPo(5, 3);
			string id = Id(ds);
			DataRow head = Row(poDB.getPOListByCondi("POMast.POMastId = '" + id + "'"));
			Assert.Equal("Party", head["Name"]);
			Assert.Equal("Creditors", head["Pfix"]);
			Assert.Equal("#MI2", poDB.getMid(id));
			Assert.Equal(day, poDB.getPODt(id));
			Assert.Equal(vcType, Row(poDB.getentityproperty(id))["VcTypeId"]);
			Assert.Equal(new[] { 5m, 3m }, Rows(poDB.getPODetailByID(id)).Select(r => (decimal)r["qty"]));
			// For a two-line order, the item and unit lists each return two rows (one per line,
			// even though both lines share a unit). The reference list takes a quoted id list and
			// gives one row for the one id.
			Assert.Equal(new[] { 2, 2, 1 }, new[] { poDB.getItemnNoValueListByPOMastId(id), poDB.getUnitListByPOMastId(id),
				poDB.getEntryRefIdListByPORefmastIdList("'" + Id(ds, "PORefMast", 0) + "'") }.Select(d => Rows(d).Count()));
			Assert.Equal("B-1", Row(poDB.getBatchNoListByPOMastId(id))["BatchNo"]);
		}

		[Fact]
		public void AClearanceKeepsTheOrdersTrackNumberAndNumbersItsOwnLines()
		{
			// The order takes series number 1, so the clearance gets 2.
			PODS ds = PostClearance(PostPo(5, 3), 3), loaded = new PODS();
			string no = pfix + "2/S";
			clearDB.fillByID(loaded, Id(ds));
			Assert.Equal(no, V(loaded, "POMast", "BillNo"));
			DataTable refs = loaded.Tables["PORefMast"];
			// Rows.Find relies on PORefMast having a primary key. The cleared line keeps the
			// order's track number, and the clearance's own line takes the clearance's BillNo.
			Assert.Equal(pfix + "1/S", refs.Rows.Find(Id(ds, "PORefMast", 0))["TrackNo"]);
			Assert.Equal(no, refs.Rows.Find(Id(ds, "PORefMast", 1))["TrackNo"]);
		}

		[Fact]
		public void OrderLookupsReadTheOrderItsLinesAndItsSalesOrders()
		{
			PODS ds = PostPo(5, 3);
			string id = Id(ds), order = NewId("#OM"), refId = Id(ds, "PORefMast", 0);
			Insert("OrderMast", "OrderMastId", order, "BillNo", "SO-" + order);
			// Links the order to a sales order, so getPOOrderNoByPOMastId can report its BillNo
			// next to the order's PartyBillNo.
			Insert("POOrder", "POOrderId", NewId("#PX"), "POMastId", id, "OrderMastId", order);
			DataRow link = Row(clearDB.getPOOrderNoByPOMastId(id));
			Assert.Equal("SO-" + order, link["BillNo"]);
			Assert.Equal("PQ1", link["PartyBillNo"]);
			Assert.Equal("#MI2", clearDB.getMid(id));
			Assert.Equal(day, clearDB.getPODt(id));
			Assert.Equal(vcSub, Row(clearDB.getentityproperty(id))["VcTypeSubId"]);
			Assert.Equal(id, clearDB.getByBillNo(pfix + "1/S"));
			// The argument is a comma-joined id list. The second id is unknown, so a single row
			// comes back.
			Assert.Single(Rows(clearDB.getByPoMastID(id + ", " + NewId("#PO"))));
			Assert.Equal(2, Rows(clearDB.showHistory("POMast.POMastId = '" + id + "' AND POMast.BillNo IS NOT NULL")).Count());
			Assert.Equal(new[] { 5m, 3m }, Rows(clearDB.getPODetListByPomastID(id)).Select(r => (decimal)r["Qty"]).OrderByDescending(q => q));
			// Item, unit, account and reference lookups return two rows each for the two-line
			// order. The batch lookup returns one row, since only the first line has a batch.
			Assert.Equal(new[] { 2, 2, 1, 2, 2, 1 }, new[] { clearDB.getItemnNoValueListByPoMastId(id), clearDB.getUnitListByPOMastId(id), clearDB.getBatchNoListByPOMastId(id),
				clearDB.getAcSubNoListByPoMastId(id), clearDB.getAcSubNoListByPOMastId(id), clearDB.getEntryRefIdListByPORefmastIdList(refId) }.Select(d => Rows(d).Count()));
			Assert.Equal("P1", Row(clearDB.getAcSubNoListByPoMastId(id))["Account"]);
			// One of the two ids is unknown, so the count is 1.
			Assert.Equal(1, clearDB.getReccountByPoRefMastId(refId + "," + NewId("#PR")));
		}

		[Fact]
		public void PendingOrderLinesShrinkAsTheyAreCleared()
		{
			PODS po = PostPo(5, 3);
			string id = Id(po);
			Assert.Single(Rows(clearDB.getOrdNoPendingList(vcType, ctl, party)));
			// An empty party returns no pending orders.
			Assert.Empty(Rows(clearDB.getOrdNoPendingList(vcType, ctl, "")));
			PostClearance(po, 3);
			DataTable pending = clearDB.getPOPendingList(vcType, id, ctl, party, "").Tables[0];
			// Clearing 3 of the first line's 5 leaves 2, and the untouched line keeps 3. TaxRate 5
			// comes from the seeded VAT group.
			Assert.Equal(new[] { 2m, 3m }, pending.Rows.Cast<DataRow>().Select(r => (decimal)r["Balqty"]));
			Assert.Equal("B-1", pending.Rows[0]["BatchNo"]);
			Assert.Equal(5m, pending.Rows[1]["TaxRate"]);
			PostClearance(po, 2);
			// Clearing the remaining 2 removes the first line. With an empty order id the list
			// still returns the second line.
			Assert.Equal(new[] { items[1] }, Rows(clearDB.getPOPendingList(vcType, "", ctl, party, "")).Select(r => r["itmastid"]));
		}

		[Fact]
		public void ReferenceAndTrackNumberLookupsOfAnOrderLine()
		{
			PODS po = PostPo(5, 3);
			string det0 = Id(po, "PODet", 0), det1 = Id(po, "PODet", 1), ref0 = Id(po, "PORefMast", 0), rack = NewId("#RK");
			PORefDB refDB = new PORefDB();
			DataRow line = Row(refDB.getPORefListByPODetId(det0, items[0]));
			Assert.Equal(pfix + "1/S", line["trackNo"]);
			// VcPfix is the voucher type's Pname.
			Assert.Equal("GRN", line["VcPfix"]);
			Assert.Empty(Rows(refDB.getPORefListByPODetId(det1, items[1], 0)));
			// The second line was posted with flag 1, so it is found only when 1 is passed.
			Assert.Single(Rows(refDB.getPORefListByPODetId(det1, items[1], 1)));
			Insert("Rack", "RackId", rack, "Name", rack);
			Insert("PORefTrack", "PORefTrackId", NewId("#PT"), "poRefMastId", ref0, "poRefBaseId", ref0, "podetId", det0, "ItmastID", items[0], "RackId", rack, "VctypeId", vcType);
			// Once a PORefTrack row names a rack, the rack's Name comes back as rackname.
			Assert.Equal(rack, Row(refDB.getPOTrackNoByPODetId(det0, items[0]))["rackname"]);
			DataRow track = Row(refDB.getPOTrackNo(vcType, ctl, party, items[0], loc, sec, Id(po)));
			// The full order quantity 5 is pending, because no clearance was posted in this test.
			Assert.Equal(5m, track["BalQty"]);
			Assert.Equal(pfix + "1/S", track["trackno"]);
			// The order was posted at loc, so asking with sec as the location finds nothing.
			Assert.Empty(Rows(refDB.getPOTrackNo(vcType, ctl, party, items[0], sec, sec, "")));
		}
	}
}
