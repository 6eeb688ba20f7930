/*
 * Checks ITStockDB's item balances and ItBatchDB's batch saving and lookups. The move helper
 * writes ItRefDet rows straight into the database, splitting signed book and physical quantities
 * into receipt and issue columns and setting R. The balance test reads these rows back through
 * several stock queries. Batches are posted as ItBatchDS sets that must carry a LogMast row for
 * the batch. The track-number test builds lots with chosen balances to check the order and
 * fallback of the track list.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class StockTests : ItemsDbTest
	{
		private readonly ITStockDB stockDB = new ITStockDB();
		private readonly ItBatchDB batchDB = new ItBatchDB();

		/// <summary>A stock movement: a receipt (book and physical quantities) or an issue (negative).</summary>
		private static void move(string item, string lot, string loc, DateTime dt, decimal book, decimal phys, int r = 0)
		{
			// Negative amounts go to the issue columns: book -3 with phys -3 gives PurchQty 0,
			// SalesQty 3, phyPurchQty 0 and PhySalesQty 3.
			Insert("ItRefDet", "itRefDetId", NewId("#RD"), "ItmastId", item, "ItRefMastId", lot, "LocID", loc, "Dt", dt, "R", r,
				"PurchQty", Math.Max(book, 0), "SalesQty", Math.Max(-book, 0), "phyPurchQty", Math.Max(phys, 0), "PhySalesQty", Math.Max(-phys, 0));
		}

		[Fact]
		public void StockBalancesSumTheLiveMovementsOfAnItem()
		{
			string item = NewId("#IT"), lot = NewId("#RM"), l1 = NewId("#LC"), l2 = NewId("#LC");
			Insert("LocSec", "LocSecId", l1, "Name", "Main store");
			Insert("LocSec", "LocSecId", l2, "Name", "Yard");
			// The lot on l1 gets 10 in and 3 out, both book and physical. A second lot on l2 gets
			// 5, physical only. A receipt of 100 with R 1 is left out of every expected total.
			move(item, lot, l1, new DateTime(2027, 1, 10), 10, 10);
			move(item, lot, l1, new DateTime(2027, 1, 20), -3, -3);
			move(item, NewId("#RM"), l2, new DateTime(2027, 1, 20), 0, 5);
			move(item, lot, l1, new DateTime(2027, 1, 20), 100, 100, 1);
			string of = "ItmastId = '" + item + "'";

			// The physical balance is 10 - 3 + 5 = 12.
			Assert.Equal(12m, stockDB.getCurrentItStock(of));
			DataSet byLoc = stockDB.getCurrentItStockLocWise("Trig_CurItem.ItmastId = '" + item + "'");
			Assert.Equal(7m, decimal.Parse(Col(byLoc, "LocId", "PhyBalQty", l1).Single()));
			Assert.Equal("Main store", Col(byLoc, "LocId", "LocName", l1).Single());
			Assert.Equal(5m, decimal.Parse(Col(byLoc, "LocId", "PhyBalQty", l2).Single()));
			Assert.Equal(12m, stockDB.getItStock(of));
			// The book balance is 10 - 3 = 7, as the l2 receipt has no book quantity.
			Assert.Equal(7m, stockDB.getItAcStock(of));
			Assert.Equal(12m, stockDB.getItPhStock(of));
			// Only the 10 January receipt lies on or before 15/01/2027.
			Assert.Equal(10m, stockDB.getItPhStock(of + " AND Dt <= '15/01/2027'"));
			Assert.Equal(7m, stockDB.getItAcStockWithBatch(of + " AND ItRefMastId = '" + lot + "'"));
			Assert.Equal(7m, stockDB.getItPhStockWithBatch(of + " AND ItRefMastId = '" + lot + "'"));
			// An item with no movements gives 0 rather than an error.
			Assert.Equal(0m, stockDB.getCurrentItStock("ItmastId = '" + NewId("#none") + "'"));
			Assert.Equal(0m, stockDB.getItAcStock("ItmastId = '" + NewId("#none") + "'"));
		}

		private string postBatch(string item, string batchNo, DateTime exp)
		{
			ItBatchDS ds = new ItBatchDS();
			string id = NewId("#IS");
			AddRow(ds.Tables["ItSub"], "ItSubId", id, "ItMastID", item, "BatchNo", batchNo, "ExpDt", exp, "ManufactDt", exp.AddYears(-1));
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			// Posting needs the LogMast row that points at the batch; a test below shows that a
			// set without it is refused.
			Assert.True(batchDB.post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void BatchesAreSavedWithTranNoAndFoundByNumberAndItem()
		{
			string item = NewId("#IT"), no1 = NewId("B"), no2 = NewId("B");
			string b1 = postBatch(item, no1, new DateTime(2028, 3, 31));
			string b2 = postBatch(item, no2, new DateTime(2028, 6, 30));

			ItBatchDS ds = new ItBatchDS();
			batchDB.fillByID(ds, b1);
			DataRow row = ds.Tables["ItSub"].Rows[0];
			Assert.Equal(no1, row["BatchNo"]);
			Assert.NotEqual("", row["TNo"].ToString());
			Assert.Equal(b2, batchDB.getByBatchNo(no2));
			Assert.Equal("", batchDB.getByBatchNo(NewId("B")));
			// The condition list is expected to return b2 before b1.
			Assert.Equal(new[] { b2, b1 }, Col(batchDB.getItBacthListByCondi("ItSub.ItMastID = '" + item + "'"), "ItSubId"));
			Assert.Equal(2, batchDB.getBatchListByItMastId(item).Tables[0].Rows.Count);
			Assert.Single(Col(batchDB.getItBacthList(), "ItSubId", "BatchNo", b1));
			Assert.Single(Col(batchDB.getItBatchNoList(), "ItSubId", "BatchNo", b2));
			Assert.Equal(item, batchDB.getentityproperty(b2).Tables[0].Rows[0]["ItMastID"]);

			// An update also needs a fresh LogMast row for the batch before it is posted.
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", b1);
			row["ExpDt"] = new DateTime(2028, 4, 30);
			Assert.True(batchDB.post(ds, EntryEnum.Update));
			Assert.Equal(new DateTime(2028, 4, 30), batchDB.getentityproperty(b1).Tables[0].Rows[0]["ExpDt"]);
		}

		[Fact]
		public void ABatchWithoutItsLogRowIsNotSaved()
		{
			ItBatchDS ds = new ItBatchDS();
			string no = NewId("B");
			AddRow(ds.Tables["ItSub"], "ItSubId", NewId("#IS"), "ItMastID", NewId("#IT"), "BatchNo", no);
			DALException e = Assert.Throws<DALException>(() => batchDB.post(ds, EntryEnum.New));
			Assert.Contains("[Updatefailure]", e.Message);
			// Nothing of the refused batch remains: its number finds no id.
			Assert.Equal("", batchDB.getByBatchNo(no));
		}

		[Fact]
		public void TrackNumbersListLotsWithBalanceFirstAndFallBackToAll()
		{
			string item = NewId("#IT"), loc = NewId("#LC");
			string[] lots = new string[3], nos = { NewId("T"), NewId("T"), NewId("T") };
			decimal[] bal = { 0, 5, 2 };
			for (int i = 0; i < 3; i++)
			{
				lots[i] = NewId("#RM");
				Insert("ItRefMast", "ItRefMastId", lots[i], "ItmastId", item, "LocId", loc, "TrackNo", nos[i], "Dt", new DateTime(2027, 2, 1 + i), "SaleRate", 10m + i);
				// Each lot physically receives 4 plus its balance and issues 4 on 5 February,
				// leaving balances of 0, 5 and 2.
				move(item, lots[i], loc, new DateTime(2027, 2, 1 + i), 0, 4 + bal[i]);
				move(item, lots[i], loc, new DateTime(2027, 2, 5), 0, -4);
			}

			DataSet one = batchDB.getItTrackNoList(item, loc, nos[1]);
			Assert.Equal(new[] { lots[1] }, Col(one, "ItRefmastId"));
			Assert.Equal(5m, one.Tables[0].Rows[0]["PhyBalQty"]);
			string[] all = { lots[1], lots[2], lots[0] };
			// A track number that matches nothing falls back to all lots of the item and location.
			// They come in the order balance 5, balance 2, then the empty lot, and null does the
			// same.
			Assert.Equal(all, Col(batchDB.getItTrackNoList(item, loc, NewId("T")), "ItRefmastId"));
			Assert.Equal(all, Col(batchDB.getItTrackNoList(item, loc, null), "ItRefmastId"));
			Assert.Equal(lots[2], batchDB.getItTrackNoListByTrackNo(item, loc, nos[2]).Tables[0].Rows[0]["ITREFMASTID"]);
			// A different location finds nothing for a known track.
			Assert.Empty(batchDB.getItTrackNoListByTrackNo(item, NewId("#LC"), nos[2]).Tables[0].Rows);
		}
	}
}
