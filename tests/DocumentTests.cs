/*
 * DocTest gives each test its own location sections, item, unit, batch, party account and number
 * series, and Doc builds a document data set the way its form fills it. DocumentTests posts
 * quotations, delivery orders and orders through their DB classes. It checks numbering per
 * section, manual numbers, and the lookups that read lines, units, batches and accounts back. The
 * order tests also add OrdtrackDet rows directly to check how OrderTrackDB computes pending
 * balances and finds track numbers.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	/// <summary>Each test's own sections (prefixes pfx, /A, /B), item, unit, batch and party.</summary>
	public abstract class DocTest : DbTest
	{
		/// <summary>
		/// pfx is "H", seven hex digits and a slash, nine characters in all; it becomes loc's
		/// BrPfix, which every expected automatic number starts with.
		/// </summary>
		protected readonly string loc = NewId("#LS"), sec = NewId("#LS"), sec2 = NewId("#LS"), item = NewId("#IT"), unit = NewId("#UN"),
			batch = NewId("#IS"), party = NewId("#AC"), noMast = NewId("#NM"), pfx = NewId("H").Substring(0, 8) + "/";

		protected DocTest()
		{
			// Arguments are loc, sec, sec2, pfx, so {3} puts pfx on loc while the two sections get
			// /A and /B.
			Exec("INSERT INTO LocSec (LocSecId, BrPfix) VALUES ('{0}', '{3}'), ('{1}', '/A'), ('{2}', '/B')", loc, sec, sec2, pfx);
			Exec("INSERT INTO ItMast (ItMastID, ItName, CitCode, Type, UnitId) VALUES ('{0}', 'Nut {0}', 'C{0}', 2, '{1}')", item, unit);
			Exec("INSERT INTO Unit (UnitId, UnitName) VALUES ('{0}', 'Box'); INSERT INTO ItSub (ItSubId, BatchNo, ItMastID) VALUES ('{1}', 'B-{1}', '{2}')", unit, batch, item);
			// The party account, returned by lookups as P+party in its Account column.
			Exec("INSERT INTO AcMast (AcMastId, Account, Name, Type, BillToBill, pfix, pzero, vcno, sfix) VALUES ('{0}', 'P{0}', 'Party {0}', 2, 1, 'SB', '0', 12, '')", party);
		}

		/// <summary>A document as its form fills it: master, two lines (when det is given) and the LogMast row.</summary>
		protected T Doc<T>(string mast, string det, int noEntryType, string secId, object vcno = null) where T : DataSet, new()
		{
			T ds = new T();
			string id = NewId("#D"), key = mast + "Id";
			// noEntryType 0 lets post number the document; 1 makes it manual with Vcno and Pfix M,
			// so Vcno 5 shows as M5. A null vcno is stored as DBNull by AddRow.
			AddRow(ds.Tables[mast], key, id, "Dt", DateTime.Today, "LocId", loc, "SecId", secId, "NoEntryType", noEntryType, "NoMastId", noMast,
				"Pfix", "M", "Vcno", vcno, "VcTypeId", "#VT" + noMast, "VcTypeSubId", "#VS", "mid", "#M1");
			// Lines i = 1 and 2 get ids id+1 and id+2, Qty 2 and 4 and Amount 20 and 40, so a
			// document totals 6 units and 60.
			for (int i = 1; det != null && i <= 2; i++)
				AddRow(ds.Tables[det], det + "Id", id + i, key, id, "ItmastId", item, "ItSubId", batch, "UnitId", unit, "AcSubId", party,
					"AcHeadId", party, "Qty", 2m * i, "Rate", 10m, "Amount", 20m * i, "Slno", i);
			// Every document carries one LogMast row naming its own id.
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			return ds;
		}

		protected static string Id(DataSet ds)
		{
			// First column of the first row of the first table; callers rely on that being the
			// master's key.
			return ds.Tables[0].Rows[0][0].ToString();
		}
	}

	public class DocumentTests : DocTest
	{
		private readonly QuotationDB quotDB = new QuotationDB();
		private readonly DODB doDB = new DODB();
		private readonly OrderDB orderDB = new OrderDB();

		[Fact]
		public void QuotationIsNumberedInItsSectionAndLoads()
		{
			QuotationDS ds = Doc<QuotationDS>("QuotMast", "QuotDet", 0, sec);
			Assert.True(quotDB.post(ds, EntryEnum.New));
			QuotationDS loaded = new QuotationDS();
			quotDB.fillByID(loaded, Id(ds));
			Assert.Equal(pfx + "1/A", loaded.Tables["QuotMast"].Rows[0]["BillNo"]);
			Assert.Equal(2, loaded.Tables["QuotDet"].Rows.Count);
		}

		[Fact]
		public void QuotationListsShowItsLines()
		{
			QuotationDS ds = Doc<QuotationDS>("QuotMast", "QuotDet", 0, sec);
			quotDB.post(ds, EntryEnum.New);
			string id = Id(ds);
			Assert.Equal(pfx + "1/A", Rows(quotDB.getByCondi("QuotMast.QuotMastId = '" + id + "'", 0)).Single()["BillNo"]);
			Assert.Equal(noMast, Rows(quotDB.getentityproperty(id))[0]["NoMastId"]);
			Assert.Equal(new[] { 2m, 4m }, Rows(quotDB.getQuotDetailByID(id)).Select(r => (decimal)r["qty"]));
			Assert.Equal("Nut " + item, Rows(quotDB.getItemnNoValueListByQuotMastId(id))[1]["ItName"]);
			Assert.Equal("Box", Rows(quotDB.getUnitListByQuotMastId(id))[0]["UnitName"]);
			Assert.Equal("B-" + batch, Rows(quotDB.getBatchNoListByQuotMastId(id))[0]["BatchNo"]);
			Assert.Equal("P" + party, Rows(quotDB.getAcSubNoListByQuotmstId(id))[0]["Account"]);
		}

		[Fact]
		public void EachSectionKeepsItsOwnSeriesAndATakenManualNumberIsRefused()
		{
			// sec already holds number 1, yet sec2's first quotation is pfx+1/B: each section
			// counts on its own.
			Assert.True(quotDB.post(Doc<QuotationDS>("QuotMast", "QuotDet", 0, sec), EntryEnum.New));
			QuotationDS other = Doc<QuotationDS>("QuotMast", null, 0, sec2);
			quotDB.post(other, EntryEnum.New);
			Assert.Equal(pfx + "1/B", other.Tables["QuotMast"].Rows[0]["BillNo"]);

			Assert.True(quotDB.post(Doc<QuotationDS>("QuotMast", null, 1, sec, 7), EntryEnum.New));
			// Manual number 7 in sec is accepted once; the second post throws a DALException
			// naming Duplicate Number.
			DALException e = Assert.Throws<DALException>(() => quotDB.post(Doc<QuotationDS>("QuotMast", null, 1, sec, 7), EntryEnum.New));
			Assert.Contains("Duplicate Number", e.Message);
		}

		[Fact]
		public void DeliveryOrderTakesTranNoAndSectionNumber()
		{
			DODS a = Doc<DODS>("DOMast", "DODet", 0, sec), b = Doc<DODS>("DOMast", null, 0, sec2);
			Assert.True(doDB.post(a, EntryEnum.New));
			Assert.True(doDB.post(b, EntryEnum.New));
			DODS loaded = new DODS();
			doDB.fillByID(loaded, Id(a));
			DataRow m = loaded.Tables["DOMast"].Rows[0];
			Assert.Equal(pfx + "1/A", m["BillNo"]);
			Assert.NotEqual("", m["TNo"].ToString());
			Assert.Equal(2, loaded.Tables["DODet"].Rows.Count);
			Assert.Equal(pfx + "1/B", b.Tables["DOMast"].Rows[0]["BillNo"]);
		}

		[Fact]
		public void DeliveryOrderListsShowItsLines()
		{
			DODS ds = Doc<DODS>("DOMast", "DODet", 1, sec, 5);
			doDB.post(ds, EntryEnum.New);
			string id = Id(ds);
			Assert.Equal("M5", Rows(doDB.getByCondi("DOMast.DOMastId = '" + id + "'", 0)).Single()["BillNo"]);
			Assert.Equal("#M1", Rows(doDB.getentityproperty(id))[0]["mid"]);
			Assert.Equal(60m, Rows(doDB.getDODetailByID(id)).Sum(r => (decimal)r["amount"]));
			Assert.Equal(2, Rows(doDB.getItemnNoValueListByDOMastId(id)).Length);
			Assert.Equal("Box", Rows(doDB.getUnitListByDOMastId(id))[1]["UnitName"]);
			Assert.Equal("B-" + batch, Rows(doDB.getBatchNoListByDOMastId(id))[0]["BatchNo"]);
			Assert.Equal(party, Rows(doDB.getAcSubNoListByDOMastId(id))[0]["AcHeadId"]);
		}

		/// <summary>
		/// Doc adds no lines here: each qty adds an OrderDet row id+i and a track row id+"t"+i,
		/// counting from 0. sub is the order's sub account, empty for none.
		/// </summary>
		private OrderDS postOrder(string sub, params decimal[] qty)
		{
			OrderDS ds = Doc<OrderDS>("OrderMast", null, 0, sec);
			string id = Id(ds);
			DataRow m = ds.Tables["OrderMast"].Rows[0];
			m["AcmastId"] = party;
			m["AcSubId"] = sub;
			m["PrdTypeId"] = "#PT";
			m["PartyBillNo"] = "PO-9";
			for (int i = 0; i < qty.Length; i++)
			{
				AddRow(ds.Tables["OrderDet"], "OrderDetId", id + i, "OrderMastId", id, "ItmastId", item, "ItSubId", batch, "UnitId", unit);
				AddRow(ds.Tables["OrdtrackMast"], "OrdtrackMastId", id + "t" + i, "OrderMastId", id, "acmastid", party, "AcSubId", sub, "ItmastId", item,
					"UnitId", unit, "ItBatchMastId", batch, "PartyBillNo", "PO-9", "Qty", qty[i]);
			}
			Assert.True(orderDB.post(ds, EntryEnum.New));
			return ds;
		}

		[Fact]
		public void OrderIsNumberedAndItsTrackRowsCarryTheNumber()
		{
			OrderDS ds = postOrder("", 10m, 5m);
			OrderDS loaded = new OrderDS();
			orderDB.fillByID(loaded, Id(ds));
			DataRow m = loaded.Tables["OrderMast"].Rows[0];
			Assert.Equal(pfx + "1/A", m["BillNo"]);
			Assert.NotEqual("", m["TNo"].ToString());
			Assert.Equal(2, loaded.Tables["OrderDet"].Rows.Count);
			// Every track row's TrackNo must hold the order's number after the post.
			Assert.All(loaded.Tables["OrdtrackMast"].Rows.Cast<DataRow>(), r => Assert.Equal(pfx + "1/A", r["TrackNo"]));
		}

		[Fact]
		public void OrderListsAndTrackCounts()
		{
			string id = Id(postOrder("", 10m, 5m));
			Exec("INSERT INTO OrdtrackDet (OrdtrackDetId, ordTrackMastId, Qty) VALUES ('{0}a', '{0}t0', 4), ('{0}b', '{0}t1', 1)", id);
			Assert.Equal(pfx + "1/A", Rows(orderDB.getByCondi("OrderMast.OrderMastId = '" + id + "'", 0)).Single()["BillNo"]);
			Assert.Equal("#PT", Rows(orderDB.getentityproperty(id))[0]["PrdTypeId"]);
			Assert.Equal(id, orderDB.getByBillNo(pfx + "1/A"));
			// Ids go in already quoted; t0 and t1 each have one OrdtrackDet row.
			Assert.Equal(2, orderDB.getReccountByOrderTrackMastId("'" + id + "t0','" + id + "t1'"));
			Assert.Equal(2, Rows(orderDB.getItemnNoValueListByOrderMastId(id)).Length);
			Assert.Equal("Box", Rows(orderDB.getUnitListByOrderMastId(id))[0]["UnitName"]);
			Assert.Equal("B-" + batch, Rows(orderDB.getBatchNoListByOrderMastId(id))[0]["BatchNo"]);
		}

		[Fact]
		public void PendingOrdersLeaveOutWhatIsBilledAndFollowSubAccounts()
		{
			string sub = NewId("#SA"), id = Id(postOrder(sub, 10m, 5m)), vc = "#VT" + noMast;
			// t0's 10 is fully taken by 10. On t1's 5, 2 is taken with R 0 and 3 sits in a row
			// with R 1, which the test expects the balance to ignore: 5 − 2 = 3.
			Exec("INSERT INTO OrdtrackDet (OrdtrackDetId, ordTrackMastId, Qty, R) VALUES ('{0}a', '{0}t0', 10, 0), ('{0}b', '{0}t1', 2, 0), ('{0}c', '{0}t1', 3, 1)", id);
			OrderTrackDB db = new OrderTrackDB();
			Assert.Equal(id, Rows(db.getOrdNoPendingList(vc, party, "")).Single()["OrderMastId"]);
			DataRow line = Rows(db.getOrdPendingList(vc, id, party, "", item)).Single();
			Assert.Equal(3m, line["BalQty"]);
			Assert.Equal("Box", line["UnitName"]);
			Assert.Equal("B-" + batch, line["BatchNo"]);
			Assert.Equal(pfx + "1/A", Rows(db.getOrdTrackNo(vc, party, "", item, id)).Single()["trackno"]);
			Assert.Equal(2, Rows(db.getByCondi("PendingOrdListView.OrderMastId = '" + id + "'")).Length);

			// Makes sub a child of party: the order then shows only when sub is passed, not under
			// the bare party.
			Exec("INSERT INTO AcSub (AcMastId, AcParentId, Name) VALUES ('{0}', '{1}', 'Branch')", sub, party);
			Assert.Empty(Rows(db.getOrdNoPendingList(vc, party, "")));
			Assert.Single(Rows(db.getOrdNoPendingList(vc, party, sub)));
		}

		[Fact]
		public void OrderTrackLookupsByBillLine()
		{
			string id = Id(postOrder("", 8m)), bill = NewId("#BM");
			// Links the track row to a bill line bill+"d" with 6 taken, for the lookups by bill
			// line and bill.
			Exec("INSERT INTO OrdtrackDet (OrdtrackDetId, ordTrackMastId, BilldetId, BillMastId, Qty) VALUES ('{0}a', '{0}t0', '{1}d', '{1}', 6)", id, bill);
			OrderTrackDB db = new OrderTrackDB();
			Assert.Equal(pfx + "1/A", Rows(db.getOrdTrackNoByBillDetId(bill + "d")).Single()["TrackNo"]);
			Assert.Equal(6m, Rows(db.getByBillMastID(bill)).Single()["Qty"]);
			Assert.Equal(unit, Rows(db.getByOrderTrackMastID(id + "t0")).Single()["UnitId"]);
		}
	}
}
