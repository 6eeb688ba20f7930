/*
 * Base class for the purchase test classes. Its constructor seeds a fresh set of masters per test
 * instance: location, section, control and party accounts, voucher types, a numbering master, a
 * unit, a VAT group, two items and a batch of the first item. The builders turn these into
 * goods-receipt and purchase DataSets shaped as their forms shape them. Every document then takes
 * one path: goodsDB.replanceTranNo where the builder does not set TNo, then Post, which calls
 * prepareDsForUpdation, runs the given post delegate inside a ReadCommitted transaction, and
 * commits only when that delegate returns true.
 */
using System;
using System.Data;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	/// <summary>The masters of purchase documents (own ids per test), the documents as their forms build them, the outer caller's post.</summary>
	public abstract class PurchaseFixture : DbTest
	{
		protected readonly DataBase db = new DataBase();
		/// <summary>
		/// pfix is readonly but assigned in the constructor, because it is derived from loc.
		/// </summary>
		protected readonly string loc = NewId("#LS"), sec = NewId("#LS"), ctl = NewId("#AC"), party = NewId("#AC"), vcType = NewId("#VT"),
			vcSub = NewId("#VS"), noMast = NewId("#NM"), unit = NewId("#UN"), vat = NewId("#VG"), batch = NewId("#IS"), pfix;
		protected readonly string[] items = { NewId("#IT"), NewId("#IT") };
		protected static readonly DateTime day = new DateTime(2026, 3, 10);
		protected readonly GoodsDB goodsDB = new GoodsDB();

		protected PurchaseFixture()
		{
			// Takes six characters of the location id from index 3, so loc must be at least nine
			// characters long or Substring throws. For example, an id "#LSabc123xyz" would give
			// the prefix "Labc123-".
			pfix = "L" + loc.Substring(3, 6) + "-";
			Insert("LocSec", "LocSecId", loc, "Name", "Loc" + loc, "BrPfix", pfix);
			// The section's BrPfix "/S" shows up at the end of series-numbered bill numbers, such
			// as pfix + "1/S".
			Insert("LocSec", "LocSecId", sec, "Name", "Sec" + sec, "BrPfix", "/S");
			Insert("Account", "AcMastId", ctl, "Account", "CR", "Pfix", "Creditors");
			Insert("AcSub", "AcMastId", party, "AcParentId", ctl, "Account", "P1", "Name", "Party" + party);
			// The party is seeded both as a sub-account under the control account and as an AcMast
			// row with the same id.
			Insert("AcMast", "AcMastId", party, "Account", "P1", "Name", "Party" + party, "CSTNO", "CST9");
			Insert("Allmast", "AllMastId", vcType, "Name", "Goods in", "Pname", "GRN", "type", 1);
			Insert("Allmast", "AllMastId", vcSub, "Name", "Goods in local", "Pname", "GL", "type", 2);
			Insert("NoMast", "NoMastId", noMast, "Abrv", "GN");
			Insert("Unit", "UnitId", unit, "UnitName", "Box");
			Insert("ItvatGrp", "ItVatGrpId", vat, "TaxRate", 5m);
			for (int i = 0; i < 2; i++)
				Insert("ItMast", "ItMastID", items[i], "ItName", "Item" + i, "CitCode", "C" + i, "BasicUnitId", unit, "UnitId", unit, "ItVatGrpId", vat, "Type", 2);
			Insert("ItSub", "ItSubId", batch, "ItMastID", items[0], "BatchNo", "B-1");
		}

		/// <summary>
		/// prepareDsForUpdation runs before the connection opens. The transaction is committed only
		/// after the delegate returns true. If the assert throws, the transaction is left
		/// uncommitted when the connection is disposed.
		/// </summary>
		protected void Post(DataSet ds, string master, EntryEnum entry, Func<IDbTransaction, bool> post)
		{
			db.prepareDsForUpdation(ds, master, entry);
			using (IDbConnection conn = db.GetConnection())
			{
				IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
				Assert.True(post(tran));
				tran.Commit();
			}
		}

		protected static DataRow Row(DataSet ds) { return ds.Tables[0].Rows[0]; }
		/// <summary>
		/// DataTable column lookup ignores case when the name is unique, so "PORefMastId" still
		/// finds a column that was added as "PoRefMastId".
		/// </summary>
		protected static object V(DataSet ds, string table, string column, int row = 0) { return ds.Tables[table].Rows[row][column]; }
		/// <summary>
		/// Assumes the key column is named after its table plus "Id".
		/// </summary>
		protected static string Id(DataSet ds, string table, int row = 0) { return V(ds, table, table + "Id", row).ToString(); }

		/// <summary>A receipt, a line and a reference per qty; numbered by the series unless vcNo is given.</summary>
		protected GoodsDS Grn(string vc, int vcNo, params decimal[] qty)
		{
			GoodsDS ds = new GoodsDS();
			string id = NewId("#GM");
			AddRow(ds.Tables["GoodsMast"], "GoodsMastId", id, "AcmastId", ctl, "AcSubId", party, "Dt", day, "LocId", loc, "SecId", sec, "mid", "#MI1",
				"NoEntryType", vcNo == 0 ? 0 : 1, "NoMastId", noMast, "Pfix", pfix, "Vcno", vcNo, "VcTypeId", vc ?? vcType, "VcTypeSubId", vcSub, "Remark", "grn");
			AddRow(ds.Tables["GoodsAdd"], "GoodsAddId", NewId("#GA"), "GoodsMastId", id, "Name", "Party", "PartyBillNo", "PB7", "StockAge", 0);
			// qty indexes items, so at most two quantities can be given. Only the first line
			// carries the batch, and each line gets discount i + 1.
			for (int i = 0; i < qty.Length; i++)
			{
				string det = NewId("#GD"), rf = NewId("#IR");
				AddRow(ds.Tables["GoodsDet"], "GoodsDetId", det, "GoodsmastId", id, "ItmastId", items[i], "ItSubId", i == 0 ? batch : null, "UnitId", unit,
					"Qty", qty[i], "Rate", 10m, "Discount", i + 1m, "slno", i + 1);
				AddRow(ds.Tables["ItRefMast"], "ItRefMastId", rf, "GoodsMastId", id, "ItmastId", items[i], "AcmastId", ctl, "Acsubid", party, "Dt", day,
					"LocId", loc, "RefType", 0, "VcTypeId", vc ?? vcType, "PartyBillNo", "PB7", "UnitId", unit, "ItBatchMastId", i == 0 ? batch : null);
				// The reference detail names its own reference master as both base and entry,
				// which makes each receipt line the origin of its own reference.
				AddRow(ds.Tables["ItRefDet"], "itRefDetId", NewId("#RD"), "ItRefMastId", rf, "ItRefBaseId", rf, "EntryRefId", rf, "GoodsMastId", id,
					"GoodsDetId", det, "ItmastId", items[i], "Qty", qty[i], "Rate", 10m, "Slno", i + 1);
			}
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			return ds;
		}

		protected GoodsDS PostGrn(params decimal[] qty) { return PostGrn(Grn(null, 0, qty)); }

		protected GoodsDS PostGrn(GoodsDS ds)
		{
			// Gives the receipt its transaction number before it is posted.
			goodsDB.replanceTranNo(ds);
			Post(ds, "GoodsMast", EntryEnum.New, t => goodsDB.post(ds, EntryEnum.New, t, db));
			return ds;
		}

		/// <summary>A purchase; with grnRef it bills qty of that receipt line.</summary>
		protected TradeDS PostPurchase(int vcNo, string grnRef = null, decimal qty = 0)
		{
			TradeDS ds = new TradeDS();
			string id = NewId("#BM");
			AddRow(ds.Tables["Billmast"], "BillmastId", id, "AcmastId", ctl, "AcSubId", party, "Dt", day, "LocId", loc, "SecId", sec, "NoEntryType", vcNo == 0 ? 0 : 1,
				"NoMastId", noMast, "Pfix", pfix, "Vcno", vcNo, "VcTypeId", vcType, "VcTypeSubId", vcSub, "TotCr", 90m);
			AddRow(ds.Tables["BillAdd"], "BillAddId", NewId("#BA"), "BillMastId", id, "Name", "Party", "Add1", "Street 1", "totNetAmt", 90m);
			for (int i = 0; i < 2; i++)
				AddRow(ds.Tables["BillDet"], "BillDetId", NewId("#BD"), "BillMastId", id, "ItmastId", items[i], "Qty", 4m, "Slno", i + 1);
			// With grnRef set, a RefType 1 reference bills qty of items[0] against that receipt
			// reference, through both EntryRefId and ItRefBaseId.
			if (grnRef != null)
			{
				string rf = NewId("#IR");
				AddRow(ds.Tables["ItRefMast"], "ItRefMastId", rf, "BillMastId", id, "ItmastId", items[0], "RefType", 1);
				AddRow(ds.Tables["ItRefDet"], "itRefDetId", NewId("#RD"), "ItRefMastId", rf, "EntryRefId", grnRef, "ItRefBaseId", grnRef, "BillMastId", id,
					"ItmastId", items[0], "Qty", qty);
			}
			Post(ds, "Billmast", EntryEnum.New, t => new PurchaseDB().post(ds, EntryEnum.New, t, db));
			return ds;
		}
	}
}
