/*
 * Checks Form515DB through saving, numbering, loading, listing and pending-form lookups, with
 * values such as day, loc, sec and noMast taken from PurchaseFixture. PostForm adds one form515
 * row and its LogMast row, posts them as New and returns the id. The pending test posts a purchase
 * bill and a goods receipt linked to it. It then shows that the receipt stays pending until a form
 * names it through GOODSMASTID. The last part checks that only voucher types whose billtypeset row
 * sets form515 to 1 are offered.
 */
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class Form515Tests : PurchaseFixture
	{
		private readonly Form515DB formDB = new Form515DB();

		private string PostForm(string goodsId, string name)
		{
			Form515DS ds = new Form515DS();
			string id = NewId("#F5");
			AddRow(ds.Tables["form515"], "Form515Id", id, "DT", day, "LocId", loc, "Secid", sec, "NoMastId", noMast, "Name", name, "GOODSMASTID", goodsId,
				"DcNo", "DC1", "DcDate", day, "Net", 90m, "totqty", 8m, "VehicleNo", "KL-1", "GoodsDesc", "Pipes");
			// Every post, New or Update, gets a fresh LogMast row whose FactTableId is the form
			// id.
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			Assert.True(formDB.post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void NewFormsAreNumberedInTurnLoadByIdAndAnEditKeepsTheNumber()
		{
			string first = PostForm(null, "Alpha"), second = PostForm(null, "Beta");
			Form515DS ds = new Form515DS();
			formDB.fillByID(ds, first);
			// The forms posted first and second in this test get Form515No "1" and "2", in posting
			// order.
			Assert.Equal("1", V(ds, "form515", "Form515No"));
			Assert.Equal("2", Row(formDB.getentityproperty(second))["form515no"]);
			string cond = "form515.form515id IN ('" + first + "', '" + second + "')";
			// The names are sorted because the list order is not part of what is checked.
			Assert.Equal(new[] { "Alpha", "Beta" }, Col(formDB.getForm515ListByCondi(cond), "name").OrderBy(n => n));
			Assert.Equal(2, Rows(formDB.getForm515Reg(cond + " AND form515.Net = 90")).Count());

			// The Update post also needs its own LogMast row.
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", first);
			ds.Tables["form515"].Rows[0]["Name"] = "Gamma";
			Assert.True(formDB.post(ds, EntryEnum.Update));
			DataRow row = Row(formDB.getByForm515Id(first));
			Assert.Equal("Gamma", row["Name"]);
			// The edit changes the name but keeps the number issued at creation.
			Assert.Equal("1", row["Form515No"]);
		}

		[Fact]
		public void GoodsWithoutAFormArePendingUntilOneIsIssuedForAMarkedVoucherType()
		{
			TradeDS bill = PostPurchase(0);
			GoodsDS grn = Grn("#3", 0, 4);
			// The receipt is tied to the bill before it is posted, and the pending and fill
			// queries read party details through that bill.
			grn.Tables["GoodsMast"].Rows[0]["BillmastId"] = V(bill, "Billmast", "BillmastId");
			PostGrn(grn);
			string id = Id(grn, "GoodsMast"), cond = "goodsmast.goodsmastid = '" + id + "'";

			Assert.Equal("Sec" + sec, Row(formDB.getPendingList(cond))["Section"]);
			DataRow fill = Row(formDB.getByGoodsMastId(id));
			Assert.Equal("CST9", fill["CSTNO"]);
			Assert.Equal(90m, fill["TotAmount"]);
			// Posting a form whose GOODSMASTID is the receipt takes the receipt off the pending
			// list.
			PostForm(id, "Party");
			Assert.Empty(Rows(formDB.getPendingList(cond)));

			string marked = NewId("#VS"), unmarked = NewId("#VS");
			Insert("Allmast", "AllMastId", marked, "Name", "Transfer", "type", 2);
			Insert("billtypeset", "BillTypeSetId", NewId("#BT"), "allmastid", marked, "form515", 1);
			Insert("Allmast", "AllMastId", unmarked, "Name", "Sale", "type", 2);
			Insert("billtypeset", "BillTypeSetId", NewId("#BT"), "allmastid", unmarked, "form515", 0);
			// The Allmast row with form515 set to 1 is offered and the one set to 0 is not.
			string[] ids = Col(formDB.getF515Vctype(), "AllMastId");
			Assert.Contains(marked, ids);
			Assert.DoesNotContain(unmarked, ids);
		}
	}
}
