/*
 * Checks ItmastDB and ItemClassDB against a live database. itemDs builds one item row with
 * optional units, extra column values and a LogMast row, and postItem posts it as New and returns
 * the new id. Tests then check loading and editing, refusal of taken codes, lookups by name, code,
 * group and condition, and attribute lookups through units, racks and pipe products. They also
 * cover trading accounts chosen by voucher type, accounting and inventory registers, ConsItem
 * lookups, and classification trees built from items. ids and set turn id lists into sorted
 * comma-joined strings, so results compare without depending on row order.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Common.Model;
using Xunit;

namespace DataAccess.Tests
{
	public class ItemTests : ItemsDbTest
	{
		private readonly ItmastDB itmastDB = new ItmastDB();

		private static ItmastDS itemDs(string id, string code, string name, string[] units, object[] more)
		{
			ItmastDS ds = new ItmastDS();
			// Every item defaults to Type 2 and LOCID "#L1". The more pairs can override Type, as
			// the group items do.
			DataRow row = AddRow(ds.Tables["ItMast"], "ItMastID", id, "CitCode", code, "ItName", name, "Type", 2, "LOCID", "#L1");
			// more holds column-name and value pairs. An odd count reads past the end and throws
			// IndexOutOfRangeException.
			for (int i = 0; i < more.Length; i += 2)
				row[(string)more[i]] = more[i + 1];
			// Null units means the item gets no ItUnit rows.
			foreach (string unit in units ?? new string[0])
				AddRow(ds.Tables["ItUnit"], "ItUnitId", NewId("#IU"), "ItMastId", id, "UnitId", unit);
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			return ds;
		}

		private string postItem(string code, string name, string[] units, params object[] more)
		{
			string id = NewId("#IT");
			Assert.True(itmastDB.post(itemDs(id, code, name, units, more), EntryEnum.New));
			return id;
		}

		private static string ids(DataSet ds, string column)
		{
			return set(Col(ds, column));
		}

		private static string set(params string[] values)
		{
			// Ordinal sorting keeps the joined string independent of culture and of row order:
			// set("#b", "#a") gives "#a,#b".
			return string.Join(",", values.OrderBy(v => v, StringComparer.Ordinal));
		}

		[Fact]
		public void NewItemIsSavedWithItsUnitsAndEditedAfterLoading()
		{
			string code = NewId("C"), name = NewId("Pipe");
			string id = postItem(code, name, new[] { "#U1", "#U2" }, "HasMultiUnit", 1);

			ItmastDS ds = new ItmastDS();
			itmastDB.fillByID(ds, id);
			Assert.Equal(code, ds.Tables["ItMast"].Rows[0]["CitCode"]);
			Assert.NotEqual("", ds.Tables["ItMast"].Rows[0]["TNo"].ToString());
			Assert.Equal(2, ds.Tables["ItUnit"].Rows.Count);

			ds.Tables["ItMast"].Rows[0]["ItName"] = name + " 2in";
			// The deleted unit row is removed by the Update post, so the reload finds one unit.
			ds.Tables["ItUnit"].Rows[0].Delete();
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			Assert.True(itmastDB.post(ds, EntryEnum.Update));
			Assert.Equal(name + " 2in", itmastDB.getItNameByItmastId(id));
			ItmastDS again = new ItmastDS();
			itmastDB.fillByID(again, id);
			Assert.Single(again.Tables["ItUnit"].Rows);
		}

		[Fact]
		public void AnItemWhoseCodeIsTakenIsRefusedOnAdd()
		{
			string code = NewId("C");
			string first = postItem(code, NewId("Valve"), null);
			// A taken code makes the post return false rather than throw, unlike the receipt and
			// report duplicates.
			Assert.False(itmastDB.post(itemDs(NewId("#IT"), code, NewId("Valve"), null, new object[0]), EntryEnum.New));
			Assert.Equal(first, itmastDB.getItCodeByCitCode(code));
			Assert.Single(itmastDB.getByCitCode(code).Tables[0].Rows);
			string quoted = NewId("O'RING-");
			postItem(quoted, NewId("Ring"), null);
			// A code containing an apostrophe is still detected as taken.
			Assert.False(itmastDB.post(itemDs(NewId("#IT"), quoted, NewId("Ring"), null, new object[0]), EntryEnum.New));
		}

		[Fact]
		public void ItemsAreFoundByNameCodeGroupAndCondition()
		{
			string unit = NewId("#UN"), gName = NewId("Fittings"), name = NewId("Fit"), code = NewId("K");
			Insert("Unit", "UnitId", unit, "UnitName", "Nos");
			// The group is an item with Type 1, and the two children point at it through
			// ItParentId.
			string grp = postItem(NewId("G"), gName, null, "Type", 1);
			string a = postItem(code + "1", name + " elbow", null, "ItParentId", grp, "UnitId", unit);
			string b = postItem(code + "2", name + " tee", null, "ItParentId", grp, "UnitId", unit);
			string lot = NewId("#RM");
			Insert("ItRefMast", "ItRefMastId", lot, "ItmastId", a, "TrackNo", "L-7");

			string kind;
			// A name fragment matches by name and sets kind to "ITNAME". A code prefix sets
			// "CITCODE".
			Assert.Equal(set(a, b), ids(itmastDB.getListByCodeOrItName(name, out kind), "ItMastId"));
			Assert.Equal("ITNAME", kind);
			Assert.Equal(set(a, b), ids(itmastDB.getListByCodeOrItName(code, out kind), "ItMastId"));
			Assert.Equal("CITCODE", kind);
			// With no match, kind is "" and the full list is returned, which still contains item
			// a.
			Assert.Single(Col(itmastDB.getListByCodeOrItName(NewId("none"), out kind), "ItMastId", "ItName", a));
			Assert.Equal("", kind);
			Assert.Equal(b, itmastDB.getIdItemNameByCodeORItname(name + " tee").Tables[0].Rows[0]["ItMastID"]);
			Assert.Equal(a, itmastDB.getIdItemNameByCodeORItname(code + "1").Tables[0].Rows[0]["ItMastID"]);
			Assert.Equal(b, itmastDB.getByName(name + " tee").Tables[0].Rows[0]["ItMastID"]);
			Assert.Equal(a, itmastDB.getItCodeByItName(name + " elbow"));
			// The group item's name gives "" here.
			Assert.Equal("", itmastDB.getItCodeByItName(gName));
			Assert.Single(Col(itmastDB.getItemNameList(), "ItMastId", "ItName", b));
			Assert.Equal(new[] { gName }, Col(itmastDB.getItemListWithGroupName(), "ItMastID", "ItParentName", a));
			// The group list holds the group under its name but not the child a.
			Assert.Equal(new[] { gName }, Col(itmastDB.getItemGroup(), "ItMastId", "ItName", grp, a));
			Assert.Equal(set(a, b), ids(itmastDB.getByCondi("ItMast.ItParentId = '" + grp + "'"), "ItMastID"));
			Assert.Equal("Nos,Nos", ids(itmastDB.getItAllListByCondi("ItAll.ItParentId = '" + grp + "'"), "UnitName"));
			// Item a's ItRefMast row supplies TrackNo "L-7". Item b has no lot row but still gets
			// exactly one row.
			Assert.Equal("L-7", itmastDB.GetAllByCondi("ItAll.ItMastID = '" + a + "'").Tables[0].Rows[0]["TrackNo"]);
			Assert.Single(itmastDB.GetAllByCondi("ItAll.ItMastID = '" + b + "'").Tables[0].Rows);
		}

		[Fact]
		public void ItemAttributesComeFromItsUnitsRackAndProduct()
		{
			string u1 = NewId("#UN"), u2 = NewId("#UN"), u3 = NewId("#UN"), rack = NewId("#RK"), prod = NewId("#PP");
			Insert("Unit", "UnitId", u1, "UnitName", "Nos");
			Insert("Unit", "UnitId", u2, "UnitName", "Box");
			Insert("Unit", "UnitId", u3, "UnitName", "Carton");
			Insert("Rack", "RackId", rack, "Name", "R-12");
			Insert("PipeProduct", "PipeProductId", prod, "Name", "GI pipe", "StockCount", "M", "Type", 2);
			string id = postItem(NewId("C"), NewId("GI"), new[] { u2, u3 }, "UnitId", u1, "BasicUnitId", u1, "StockUnitId", u2, "rackid", rack,
				"IsBatch", 1, "HasMultiUnit", 1, "HasItSub", 0, "ItVatGrpId", "#VG5", "pipeProductId", prod, "pipemtr", 6m, "pipekg", 1500m);
			string plain = postItem(NewId("C"), NewId("Plain"), null, "IsBatch", 0);

			DataRow all = itmastDB.getByItMastID(id).Tables[0].Rows[0];
			// UnitName comes from UnitId u1, StockCount "M" from the pipe product, and pipeton is
			// 1.5.
			Assert.Equal(new object[] { "Nos", "M", 1.5m }, new[] { all["UnitName"], all["StockCount"], all["pipeton"] });
			Assert.Equal(u2, itmastDB.getentityproperty(id).Tables[0].Rows[0]["StockUnitId"]);
			Assert.Equal(1, itmastDB.getItemFeature(id).Tables[0].Rows[0]["HasMultiUnit"]);
			Assert.Equal("M", itmastDB.getStockCount(id));
			Assert.Equal(new[] { 1, 0 }, new[] { itmastDB.getIsBatch(id), itmastDB.getIsBatch(plain) });
			Assert.Equal("#VG5", itmastDB.getItVatGrpID(id));
			Assert.Equal("R-12", itmastDB.getRackByItmastID(id).Tables[0].Rows[0]["Name"]);
			// An item with no rack gives "" rather than null.
			Assert.Equal(new[] { "R-12", "" }, new[] { itmastDB.getRackName(id), itmastDB.getRackName(plain) });
			Assert.Equal("Nos", itmastDB.getSingleUnit(id).Tables[0].Rows[0]["UnitName"]);
			// The multi-unit list comes from the ItUnit rows, Box and Carton, and not from UnitId
			// Nos.
			Assert.Equal("Box,Carton", ids(itmastDB.getMultiUnit(id), "UnitName"));
		}

		[Fact]
		public void TradingAccountsFollowTheVoucherType()
		{
			string vatGrp = NewId("#VG");
			string id = postItem(NewId("C"), NewId("Tube"), null, "sAcmastid", "#SALES", "pAcmastid", "#PURCH", "ItVatGrpId", vatGrp);
			Insert("TradeItConfig", "TradeItConfigID", NewId("#TC"), "ItvatGrpId", vatGrp, "VcTypeId", "#3", "VcTypeSubId", "#31", "AcmastId", "#VATSALE", "AcSubId", "#VAT5");

			// Type "#3" gives the sales account, "#4" and "#41" give the purchase account, and
			// "#5" gives "".
			Assert.Equal(new[] { "#SALES", "#PURCH", "#PURCH", "" }, new[] { "#3", "#4", "#41", "#5" }.Select(t => itmastDB.getTradeHead(id, t)));
			BillItem item = itmastDB.getItemAcmastId(id, "#3", "#31");
			Assert.Equal(new[] { "#VATSALE", "#VAT5" }, new[] { item.acmastID, item.acsubID });
			// With no TradeItConfig row for that voucher type, acmastID is null rather than "".
			Assert.Null(itmastDB.getItemAcmastId(id, "#4", "#31").acmastID);
		}

		[Fact]
		public void RegistersListTheVouchersAndLinesOfABill()
		{
			string sales = NewId("#AC"), party = NewId("#AC"), bill = NewId("#BM"), grp = postItem(NewId("G"), NewId("Pipes"), null, "Type", 1);
			string a = postItem(NewId("C"), NewId("Pipe A"), null, "ItParentId", grp), b = postItem(NewId("C"), NewId("Pipe B"), null, "ItParentId", grp);
			Insert("Account", "AcMastId", sales, "Account", "Sales", "AcParentId", "#INCOME");
			Insert("Account", "AcMastId", party, "Account", "Debtors", "AcParentId", "#ASSETS");
			Insert("Billmast", "BillmastId", bill, "BillNo", "S/7", "Vcno", 7, "VcTypeId", "#3", "Dt", new DateTime(2027, 1, 5));
			Insert("voucher", "VoucherId", NewId("#VC"), "BillMastId", bill, "AcmastId", sales, "Cr", 250m, "Dr", 0m, "Dt", new DateTime(2027, 1, 5));
			Insert("voucher", "VoucherId", NewId("#VC"), "BillMastId", bill, "AcmastId", party, "Cr", 0m, "Dr", 250m, "Dt", new DateTime(2027, 1, 5));
			Insert("BillAdd", "BillAddId", NewId("#BA"), "BillMastId", bill, "Name", "Ravi Traders");
			Insert("BillDet", "BillDetId", NewId("#BD"), "BillMastId", bill, "ItmastId", a, "Qty", 2m, "Amount", 100m, "td", 5m);
			Insert("BillDet", "BillDetId", NewId("#BD"), "BillMastId", bill, "ItmastId", b, "Qty", 3m, "Amount", 150m, "td", 7.5m);

			DataTable acc = itmastDB.getAccountingRegister("voucher.BillMastId = '" + bill + "'", null).Tables[0];
			// drcr is Cr minus Dr: Sales 250 − 0 = 250 and Debtors 0 − 250 = −250.
			Assert.Equal(new[] { "Debtors:-250", "Sales:250" }, acc.Rows.Cast<DataRow>().Select(r => r["heads"] + ":" + ((decimal)r["drcr"]).ToString("0.##")).OrderBy(s => s));
			// Every row takes the party name from BillAdd.
			Assert.All(acc.Rows.Cast<DataRow>(), r => Assert.Equal("Ravi Traders", r["name"]));
			DataSet inv = itmastDB.getInvRegister("billmast.BillMastId = '" + bill + "'", null);
			Assert.Equal(2, inv.Tables[0].Rows.Count);
			// Both lines satisfy Qty < Amount (2 < 100 and 3 < 150), so the extra condition still
			// leaves 2.
			Assert.Equal(2, itmastDB.getInvRegister("billmast.BillMastId = '" + bill + "' AND billdet.Qty < billdet.Amount", null).Tables[0].Rows.Count);
			Assert.All(Rows(inv), r => Assert.Equal("S/7", r["billno"]));
			// The tax values of the two lines add up to 5 + 7.5 = 12.5.
			Assert.Equal("12.5", Rows(inv).Sum(r => (decimal)r["tax"]).ToString("0.##"));
			// groupname is the parent item's ItName.
			Assert.Equal(new[] { itmastDB.getItNameByItmastId(grp) }, Col(inv, "groupname").Distinct());
		}

		[Fact]
		public void ConfiguredItemsAreFoundByNameOrCode()
		{
			string name = NewId("Kit"), code = NewId("CK"), k1 = NewId("#CI"), k2 = NewId("#CI");
			Insert("ConsItem", "ConsItemID", k1, "CitCode", code + "1", "ItName", name + " pump set", "Type", 2);
			Insert("ConsItem", "ConsItemID", k2, "CitCode", code + "2", "ItName", name + " motor set", "Type", 2);

			string kind;
			Assert.Equal(set(k1, k2), ids(itmastDB.getCNItemListByCodeOrItName(name, out kind), "ConsItemID"));
			Assert.Equal("ITNAME", kind);
			Assert.Equal(set(k1, k2), ids(itmastDB.getCNItemListByCodeOrItName(code, out kind), "ConsItemID"));
			Assert.Equal("CITCODE", kind);
			// As for items, a miss sets kind to "" and returns the full list, which contains k2.
			Assert.Single(Col(itmastDB.getCNItemListByCodeOrItName(NewId("none"), out kind), "ConsItemID", "ItName", k2));
			Assert.Equal("", kind);
			Assert.Equal(k1, itmastDB.getCNIdItemNameByCodeORItname(code + "1").Tables[0].Rows[0]["ConsItemID"]);
			Assert.Equal(k2, itmastDB.getCNIdItemNameByCodeORItname(name + " motor set").Tables[0].Rows[0]["ConsItemID"]);
			Assert.Equal(name + " pump set", itmastDB.getByConsItemID(k1).Tables[0].Rows[0]["ItName"]);
		}

		[Fact]
		public void ClassificationMastersListByConditionAndTreesHoldOnlyClassesOfLiveItems()
		{
			ItemClassDB classDB = new ItemClassDB();
			string p = NewId("#PP"), d1 = NewId("#PD"), d2 = NewId("#PD"), s = NewId("#PS"), g = NewId("#PG"), m = NewId("#MM");
			Insert("PipeProduct", "PipeProductId", p, "Code", "GI", "Name", "GI pipe", "StockCount", "T", "Type", 2);
			Insert("PipeDim", "PipeDimId", d1, "Code", "A", "Name", "15 mm", "Type", 2);
			Insert("PipeDim", "PipeDimId", d2, "Code", "B", "Name", "25 mm", "Type", 2);
			Insert("PipeSize", "PipeSizeId", s, "Code", "S", "Name", "Medium", "PipeDimId", d1, "SizePara", 2.5m, "Type", 2);
			Insert("Pipegauge", "PipeGaugeId", g, "Code", "G", "Name", "Heavy", "gaugePara", 4m, "Type", 2);
			Insert("MakeMast", "MakeMastId", m, "Code", "M", "Name", "Tata", "Type", 2);
			string item = postItem(NewId("C"), NewId("GI 15"), null, "pipeProductId", p, "pipeDimId", d1, "pipesizeid", s, "pipegaugeid", g, "MakeMastId", m, "pipemtr", 6.25m);
			// This item has T = 1, so its dimension d2 stays out of the dim tree, which holds
			// exactly the live item's d1.
			postItem(NewId("C"), NewId("GI 25"), null, "pipeDimId", d2, "T", 1);

			Assert.Equal("T", classDB.getProductByCondi("PipeProductId = '" + p + "'", "Name").Tables[0].Rows[0]["StockCount"]);
			// Sorting by Code DESC puts d2 (code B) ahead of d1 (code A).
			Assert.Equal(new[] { d2, d1 }, Col(classDB.getDimByCondi("PipeDimId IN ('" + d1 + "', '" + d2 + "')", "Code DESC"), "PipeDimId"));
			Assert.Equal(d1, classDB.getSizeByCondi("PipeSizeId = '" + s + "'", "Name").Tables[0].Rows[0]["dimId"]);
			Assert.Equal("Heavy", classDB.getGaugeByCondi("PipeGaugeId = '" + g + "'", "Name").Tables[0].Rows[0]["Name"]);
			Assert.Equal("Tata", classDB.getMakeByCondi("MakeMastId = '" + m + "'", "Code").Tables[0].Rows[0]["Name"]);
			Assert.Equal(6.25m, classDB.getLengthByCondi("ItMastID = '" + item + "'", "pipemtr").Tables[0].Rows[0]["pipemtr"]);
			Assert.Single(Col(itmastDB.getProductList(), "PipeProductId", "Name", p));

			DataRow dim = Rows(classDB.getDimTree()).Single(r => r["PipeDimId"].ToString() == d1 || r["PipeDimId"].ToString() == d2);
			// The dim-tree row carries the make, product, gauge and size ids of the live item that
			// uses d1.
			Assert.Equal(new object[] { d1, m, p, g, s }, new[] { dim["PipeDimId"], dim["makeId"], dim["productId"], dim["gaugeId"], dim["sizeId"] });
			Assert.Equal(new[] { d1 }, Col(classDB.getSizeTree(), "PipeSizeId", "dimId", s));
			Assert.Equal(new[] { s }, Col(classDB.getGaugeTree(), "PipeGaugeId", "sizeId", g));
			Assert.Equal(new[] { p }, Col(classDB.getMakeTree(), "MakeMastId", "productId", m));
			// The length tree lists the live item's pipemtr of 6.25.
			Assert.Contains(Rows(classDB.getLengthTree()), r => (decimal)r["pipemtr"] == 6.25m);
		}
	}
}
