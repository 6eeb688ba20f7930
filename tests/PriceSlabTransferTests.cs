/*
 * Tests three data-access classes against a live database: PriceDB rate entries and the rate
 * lookups built on them, PrdSlabTrDB period and amount slab tables, and StockTrDB stock transfers.
 * Each test class seeds its own masters in its constructor under ids from NewId, so tests read
 * back only rows they wrote. A per-class helper builds the typed DataSet as the form would and
 * posts it. The test then reads the result back through the list and lookup methods. Entries carry
 * a LogMast row whose FactTableId is the master id, and the tests expect a master posted without
 * one to be refused with a DALException and leave no rows behind.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	/// <summary>Rate entries, price lists, item rates and discounts (PriceDB).</summary>
	public class PriceTests : StockDbTest
	{
		readonly PriceDB price = new PriceDB();
		/// <summary>
		/// xUnit creates a new class instance for every test, so each test gets fresh ids and runs
		/// its own constructor seeding.
		/// </summary>
		readonly string list = NewId("#PL"), item = NewId("#IT"), group = NewId("#IG"), bag = NewId("#UN"), box = NewId("#UN"), batch = NewId("#IS");

		public PriceTests()
		{
			Insert("Allmast", "AllMastId", list, "Name", "Retail " + list, "type", 2);
			Insert("Unit", "UnitId", bag, "UnitName", "Bag");
			Insert("Unit", "UnitId", box, "UnitName", "Box");
			Insert("ItMast", "ItMastID", group, "ItName", "Cement", "Type", 1);
			// The item hangs under the group through ItParentId, so price lists can report the
			// group's name. Its own unit is bag, and its pipemtr of 6 is read back by getItemRate.
			Insert("ItMast", "ItMastID", item, "ItName", "Cement 53", "CitCode", "C53" + item, "ItParentId", group, "Type", 2, "UnitId", bag, "pipemtr", 6m);
			// Adds box as a second unit of the item, so rate lines can be posted for either unit.
			Insert("ItUnit", "ItUnitId", NewId("#IU"), "ItMastId", item, "UnitId", box);
		}

		/// <summary>Posts a rate entry as the price form does: lines of item, unit, batch, rate, discount rate.</summary>
		string PostRates(DateTime dt, params object[] lines)
		{
			// lines is flat and read in groups of five (item, unit, batch, rate, discount rate),
			// so its length must be a multiple of five; a partial group indexes past the end and
			// throws.
			PriceDS ds = new PriceDS();
			string id = NewId("#RM");
			// Every entry goes to the same price list, and it takes a transaction number from
			// TranDB.getTranNo.
			AddRow(ds.Tables["RateMast"], "RateMastId", id, "Dt", dt, "mid", "#MI90", "PricelistId", list, "rtno", "R-" + id, "TNo", TranDB.getTranNo(), "uid", "#U1");
			for (int i = 0; i < lines.Length; i += 5)
				AddRow(ds.Tables["RateDet"], "RateDetId", NewId("#RT"), "RatemastId", id, "ItmastId", lines[i], "ItSaleUnitId", lines[i + 1], "itsubId", lines[i + 2],
					"pricelistid", list, "dt", dt, "Rate", lines[i + 3], "RatePer", 1m, "RatePerItem", 1m, "DiscountRate", lines[i + 4], "DiscountAmt", 0m);
			// The tests expect post to fail without this LogMast row.
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			Assert.True(price.post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void ARateEntryIsSavedAndListed()
		{
			Insert("ItSub", "ItSubId", batch, "ItMastID", item, "BatchNo", "B-7");
			// Two lines: bag with no batch at 350 with discount 2, and box with batch B-7 at 3400.
			string id = PostRates(Day1, item, bag, null, 350m, 2m, item, box, batch, 3400m, 0m);

			PriceDS ds = new PriceDS();
			price.fillByID(ds, id);
			Assert.Equal(2, ds.Tables["RateDet"].Rows.Count);
			Assert.Equal(list, ds.Tables["RateMast"].Rows[0]["PricelistId"]);
			Assert.Equal(id, Rows(price.getPriceEntryList(list)).Single()["RateMastId"]);
			Assert.Equal("R-" + id, price.getPriceEntryListByItmastId(list, item).Tables[0].Rows[0]["NO"]);
			Assert.Equal("Cement 53", price.getItemnNoValueListByRatemastId(id).Tables[0].Rows[0]["ItName"]);
			// The unit list carries one row per unit used, here bag and box. The names are sorted
			// because the order of the returned rows is not asserted.
			Assert.Equal(new[] { "Bag", "Box" }, Rows(price.getUnitListByRatemastId(id)).Select(r => (string)r["UnitName"]).OrderBy(s => s));
			// Only the box line has a batch, so exactly one batch row comes back.
			Assert.Equal("B-7", Rows(price.getBatchListByRatemastId(id)).Single()["Batchno"]);
			Assert.Equal("C53" + item, price.getCitListByRatemastId(id).Tables[0].Rows[0]["citcode"]);
			Assert.Equal("#MI90", price.getentityproperty(id).Tables[0].Rows[0]["mid"]);
		}

		[Fact]
		public void AnEditedRateIsSavedAndAnEntryWithoutItsLogRowFails()
		{
			string id = PostRates(Day1, item, bag, null, 350m, 0m);
			PriceDS ds = new PriceDS();
			price.fillByID(ds, id);
			// Edits the loaded row in place. The DataRow then stays Modified, so the Update post
			// writes it rather than inserting it.
			ds.Tables["RateDet"].Rows[0]["Rate"] = 365m;
			// An update needs its own new LogMast row, just as a new entry does.
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			Assert.True(price.post(ds, EntryEnum.Update));
			// Asking for a later day (Day2) returns the edited 365, which shows the update
			// replaced the stored rate.
			Assert.Equal(365m, price.getItemRate(item, list, bag, DBNull.Value, Day2).Tables["Rate"].Rows[0]["Rate"]);

			PriceDS bad = new PriceDS();
			// A bare master with no LogMast and no lines is expected to fail with a message
			// containing "[Updatefailure]".
			AddRow(bad.Tables["RateMast"], "RateMastId", NewId("#RM"), "PricelistId", list, "TNo", TranDB.getTranNo());
			Assert.Contains("[Updatefailure]", Assert.Throws<DALException>(() => price.post(bad, EntryEnum.New)).Message);
			// Only the first entry is listed, so the failed post left nothing behind.
			Assert.Single(price.getPriceEntryList(list).Tables[0].Rows);
		}

		[Fact]
		public void APriceListGivesTheRateInForceOnADay()
		{
			// The box rate is posted only in the first entry. The second entry changes only the
			// bag rate.
			PostRates(Day1, item, bag, null, 350m, 0m, item, box, null, 3400m, 0m);
			PostRates(Day2, item, bag, null, 370m, 0m);

			// Dates are passed as day-first strings. The assertions expect Day1 on or before the
			// earlier day and Day2 between the two days.
			DataTable early = price.getPriceList(list, "05/04/2026").Tables[0], late = price.getPriceList(list, "15/04/2026").Tables[0];
			Assert.Equal(350m, early.Rows.Cast<DataRow>().Single(r => (string)r["ItSaleUnitId"] == bag)["Rate"]);
			Assert.Equal(370m, late.Rows.Cast<DataRow>().Single(r => (string)r["ItSaleUnitId"] == bag)["Rate"]);
			// Box still shows 3400 on the later day, so the rate in force is the latest entry per
			// item and unit on or before the day, not the latest entry as a whole.
			Assert.Equal(3400m, late.Rows.Cast<DataRow>().Single(r => (string)r["ItSaleUnitId"] == box)["Rate"]);

			// B6: the item group's name once came from a three-part name that no FROM holds
			DataTable byCondi = price.getPriceListByCondi(list, "05/04/2026", "ItMastUnit.ItMastID = '" + item + "' ", null, null).Tables[0];
			// The third argument is an SQL condition fragment on the ItMastUnit alias, with the
			// item id quoted inline. The last two arguments are passed as null.
			DataRow r1 = byCondi.Rows.Cast<DataRow>().Single(r => (string)r["UnitId"] == bag);
			Assert.Equal(350m, r1["rate"]);
			// ItGrpName comes from the parent item seeded in the constructor.
			Assert.Equal("Cement", r1["ItGrpName"]);
			Assert.Equal(370m, Rows(price.getPriceListByCondi(list, "15/04/2026", "ItMastUnit.ItMastID = '" + item + "' ", null, null))
				.Single(r => (string)r["UnitId"] == bag)["rate"]);
		}

		[Fact]
		public void AnItemsRateAndDiscountFollowItsUnitBatchAndDay()
		{
			Insert("ItSub", "ItSubId", batch, "ItMastID", item, "BatchNo", "B-8");
			// The first entry has two bag lines: one without a batch (350, discount 2.5) and one
			// for the batch (340, discount 4). The second entry has only a batch-less bag line
			// (370, discount 3).
			PostRates(Day1, item, bag, null, 350m, 2.5m, item, bag, batch, 340m, 4m);
			PostRates(Day2, item, bag, null, 370m, 3m);

			// On a day between the two entries the batch-less bag rate is still 350. The Item
			// table of the same result carries the item's pipemtr.
			DataSet rate = price.getItemRate(item, list, bag, DBNull.Value, new DateTime(2026, 4, 5));
			Assert.Equal(350m, rate.Tables["Rate"].Rows[0]["Rate"]);
			Assert.Equal(6m, rate.Tables["Item"].Rows[0]["pipemtr"]);
			// On Day2 the batch line still gives 340, because the second entry has no line for
			// that batch.
			Assert.Equal(340m, price.getItemRate(item, list, bag, batch, Day2).Tables["Rate"].Rows[0]["Rate"]);
			// A DBNull date gives 370, the rate of the latest entry.
			Assert.Equal(370m, price.getItemRate(item, list, bag, DBNull.Value, DBNull.Value).Tables["Rate"].Rows[0]["Rate"]);
			// With no unit the Rate table comes back empty.
			Assert.Empty(price.getItemRate(item, list, DBNull.Value, DBNull.Value, Day2).Tables["Rate"].Rows);
			// With no price list the DataSet comes back with no tables at all.
			Assert.Empty(price.getItemRate(item, DBNull.Value, bag, DBNull.Value, Day2).Tables);

			// The discount comes back as a double and accepts the date either as a string or as a
			// DateTime.
			Assert.Equal(2.5, price.getItemDiscountRate(item, list, bag, DBNull.Value, "05/04/2026", null));
			Assert.Equal(4.0, price.getItemDiscountRate(item, list, bag, batch, Day2, null));
			// An empty price-list string gives a discount of 0.
			Assert.Equal(0.0, price.getItemDiscountRate(item, "", bag, DBNull.Value, Day2, null));
		}
	}

	/// <summary>Period and amount slab tables (PrdSlabTrDB).</summary>
	public class PrdSlabTrTests : StockDbTest
	{
		readonly PrdSlabTrDB slab = new PrdSlabTrDB();
		readonly string type = NewId("#ST"), sub = NewId("#PC");

		public PrdSlabTrTests()
		{
			Insert("Allmast", "AllMastId", type, "Name", "Interest slabs", "type", 2);
			// The PLCodeMast name "Days" is read back as PrdSlSubTypeName on every slab line.
			Insert("PLCodeMast", "PLCodeMastId", sub, "PLCodeName", "Days");
		}

		/// <summary>Posts a slab table; each line is name, from date, to date, from amount, to amount.</summary>
		string PostSlab(DateTime wef, params object[] lines)
		{
			PrdSlabTrDS ds = new PrdSlabTrDS();
			string id = NewId("#PS");
			// IntwlPrd 30 with type "D" is read back by getTopPrdSlabTrList.
			AddRow(ds.Tables["PrdSlabTr"], "PrdSlabTrId", id, "Dt", wef, "Name", "Slab " + id, "PrdSlabTypeId", type, "TNO", TranDB.getTranNo(), "IntwlPrd", 30, "IntwlPrdtype", "D");
			// Lines come in groups of five. PrintOrder is lines.Length - i, so earlier lines get
			// higher numbers: with two lines (length 10) the first gets 10 and the second gets 5.
			for (int i = 0; i < lines.Length; i += 5)
				AddRow(ds.Tables["PrdSlabTrDet"], "PrdSlabTrDetID", NewId("#SD"), "PrdSlabTrId", id, "Name", lines[i], "PrintOrder", lines.Length - i,
					"PrdSlSubType", sub, "FDt", lines[i + 1], "TDt", lines[i + 2], "FLimit", lines[i + 3], "TLimit", lines[i + 4]);
			Assert.True(slab.post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void ASlabTableIsSavedListedAndNotSavedTwice()
		{
			// Q2 has a null upper amount, so its amount range is open above 1000.
			string id = PostSlab(Day1, "Q1", null, null, 0m, 999m, "Q2", null, null, 1000m, null);

			PrdSlabTrDS ds = new PrdSlabTrDS();
			slab.fillByID(ds, id);
			Assert.Equal(2, ds.Tables["PrdSlabTrDet"].Rows.Count);
			string cond = "PrdSlabTr.PrdSlabTrId = '" + id + "'";
			Assert.Equal("Slab " + id, Rows(slab.getPrdSlabTrList(cond)).Single()["Name"]);
			Assert.Equal(30, slab.getTopPrdSlabTrList(cond).Tables[0].Rows[0]["IntwlPrd"]);
			Assert.Equal(id, Rows(slab.getPrdSlabTrNameByPrdSlabTypeID(type)).Single()["PrdSlabTrID"]);
			Assert.Equal(new[] { "Days", "Days" }, Rows(slab.getPrdSlabTrDetListBycondi(cond)).Select(r => (string)r["PrdSlSubTypeName"]));
			// getPrdSlabs returns Q2 before Q1, which follows PrintOrder ascending (5 before 10),
			// not insertion order.
			Assert.Equal(new[] { "Q2", "Q1" }, Rows(slab.getPrdSlabs(id)).Select(r => (string)r["Name"]));
			Assert.Equal(type, slab.getentityproperty(id).Tables[0].Rows[0]["PrdSlabTypeId"]);

			// SetAdded turns the loaded row back into an insert of an id that already exists. The
			// post is expected to fail with "Updataion failure" and to leave both slab lines in
			// place.
			ds.Tables["PrdSlabTr"].Rows[0].SetAdded();
			Assert.Equal("Updataion failure", Assert.Throws<DALException>(() => slab.post(ds, EntryEnum.New)).Message);
			Assert.Equal(2, slab.getPrdSlabs(id).Tables[0].Rows.Count);
		}

		[Fact]
		public void TheSlabTableInForceAndItsPeriodAndAmountSlabsAreFound()
		{
			// The first table has three period slabs: Old (0 to 0 amounts), Now (0 to 999.999) and
			// Later (from 1000, with null TDt and TLimit, so open-ended).
			string april = PostSlab(Day1, "Old", new DateTime(2026, 1, 1), new DateTime(2026, 3, 31), 0m, 0m,
				"Now", new DateTime(2026, 4, 1), new DateTime(2026, 6, 30), 0m, 999.999m, "Later", new DateTime(2026, 7, 1), null, 1000m, null);
			// The second table has a later date and no lines, which is enough to change the table
			// in force.
			string may = PostSlab(new DateTime(2026, 5, 1));

			// getTopPrdSlabTrID returns the table with the latest date on or before the given day.
			Assert.Equal(april, slab.getTopPrdSlabTrID(type, "15/04/2026"));
			Assert.Equal(may, slab.getTopPrdSlabTrID(type, "15/05/2026"));
			// Before the first table's date it returns an empty string rather than null.
			Assert.Equal("", slab.getTopPrdSlabTrID(type, "15/03/2026"));

			// Only the slab whose dates overlap the requested month is returned.
			Assert.Equal(new[] { "Now" }, Rows(slab.getPeriodSlab(april, "01/04/2026", "30/04/2026")).Select(r => (string)r["Name"]));
			// A span across all three periods returns all three, including Later with its open end
			// date.
			Assert.Equal(3, slab.getPeriodSlab(april, "15/03/2026", "15/07/2026").Tables[0].Rows.Count);
			// 500 falls in Now's 0 to 999.999 range. Old's 0 to 0 range does not hold it.
			Assert.Equal("Now", Rows(slab.getAmountSlab(april, 500m)).Single()["Name"]);
			// 25000 matches Later because its null TLimit leaves no upper limit.
			Assert.Equal("Later", Rows(slab.getAmountSlab(april, 25000m)).Single()["Name"]);
		}
	}

	/// <summary>Stock transfers (StockTrDB).</summary>
	public class StockTrTests : StockDbTest
	{
		readonly StockTrDB tr = new StockTrDB();

		/// <summary>
		/// Posts one detail line per sub-account id. Every line uses the same AcHeadID and
		/// AcMastID.
		/// </summary>
		string PostTransfer(string loc, params string[] subs)
		{
			StockTrDS ds = new StockTrDS();
			string id = NewId("#TR");
			AddRow(ds.Tables["StockTrMast"], "StockTrMastID", id, "Dt", Day1, "LocId", loc, "mid", "#MI105", "TNo", TranDB.getTranNo());
			foreach (string s in subs)
				AddRow(ds.Tables["StockTrDet"], "StockTrDetId", NewId("#TD"), "StockTrMastID", id, "AcHeadID", "#AH1", "AcMastID", "#AC1", "AcSubID", s);
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			Assert.True(tr.post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void AStockTransferIsSavedEditedAndListed()
		{
			string a = NewId("#AS"), b = NewId("#AS");
			Insert("AcSub", "AcMastId", a, "Account", "A-1", "Name", "Depot A");
			Insert("AcSub", "AcMastId", b, "Account", "B-1", "Name", "Depot B");
			string id = PostTransfer("#L1", a, b);

			// getStockTranList reports the transfer's LocId under the column Location.
			Assert.Contains(Rows(tr.getStockTranList(0)), r => (string)r["StockTrMastID"] == id && (string)r["Location"] == "#L1");
			Assert.Equal("#MI105", tr.getentityproperty(id).Tables[0].Rows[0]["mid"]);
			Assert.Equal(new[] { "Depot A", "Depot B" }, Rows(tr.getSubNoValuelistByStockTrMastId(id)).Select(r => (string)r["Name"]).OrderBy(s => s));

			StockTrDS ds = new StockTrDS();
			tr.fillByID(ds, id);
			// Deleting a loaded detail row and posting an Update is expected to remove that line
			// from the database.
			ds.Tables["StockTrDet"].Select("AcSubID = '" + b + "'")[0].Delete();
			ds.Tables["StockTrMast"].Rows[0]["LocId"] = "#L2";
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			Assert.True(tr.post(ds, EntryEnum.Update));
			StockTrDS loaded = new StockTrDS();
			tr.fillByID(loaded, id);
			// After the reload only the line for a remains, and the master shows the new location.
			Assert.Equal(a, loaded.Tables["StockTrDet"].Rows.Cast<DataRow>().Single()["AcSubID"]);
			Assert.Equal("#L2", loaded.Tables["StockTrMast"].Rows[0]["LocId"]);
		}

		[Fact]
		public void ATransferWithoutItsLogRowIsNotSaved()
		{
			StockTrDS ds = new StockTrDS();
			string id = NewId("#TR");
			// No LogMast row is added here, so the post must fail.
			AddRow(ds.Tables["StockTrMast"], "StockTrMastID", id, "Dt", Day1, "LocId", "#L1", "TNo", TranDB.getTranNo());
			Assert.Contains("[Updatefailure]", Assert.Throws<DALException>(() => tr.post(ds, EntryEnum.New)).Message);
			// getentityproperty finds no row for the id, so the master was not kept either.
			Assert.Empty(tr.getentityproperty(id).Tables[0].Rows);
		}
	}
}
