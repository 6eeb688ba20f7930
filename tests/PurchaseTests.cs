/*
 * Tests PurchaseDB on bills posted through the fixture's PostPurchase. They check series and
 * manual numbering, reload by id, and lookups by condition.
 */
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class PurchaseTests : PurchaseFixture
	{
		private readonly PurchaseDB purchaseDB = new PurchaseDB();

		[Fact]
		public void NewPurchaseIsNumberedAndLoadsById()
		{
			TradeDS ds = PostPurchase(0), loaded = new TradeDS();
			string id = Id(ds, "Billmast");
			purchaseDB.fillByID(loaded, id);
			Assert.Equal(pfix + "1/S", V(loaded, "Billmast", "BillNo"));
			Assert.Equal(V(ds, "Billmast", "TNo"), V(loaded, "Billmast", "TNo"));
			// The builder leaves TNo unset, so a non-empty value here shows the post assigned it.
			Assert.NotEqual("", V(ds, "Billmast", "TNo").ToString());
			Assert.Equal(2, loaded.Tables["BillDet"].Rows.Count);
			Assert.Equal("Street 1", V(loaded, "BillAdd", "Add1"));
			Assert.Equal(90m, Row(purchaseDB.getByCondi("Billmast.BillmastId = '" + id + "'", 0))["TotCr"]);
			// The same bill is found when the second argument is 0 and not found when it is 1.
			Assert.Empty(Rows(purchaseDB.getByCondi("Billmast.BillmastId = '" + id + "'", 1)));
			Assert.Equal(new[] { "C0", "C1" }, Col(purchaseDB.getItemnNoValueListByBillmastId(id), "CitCode").OrderBy(c => c));
		}

		[Fact]
		public void AManualNumberIsBuiltFromItsParts()
		{
			// Manual number 9 is stored as pfix + "9", without the section suffix that series
			// numbers get.
			Assert.Equal(Id(PostPurchase(9), "Billmast"), Row(purchaseDB.getByCondi("Billmast.BillNo = '" + pfix + "9'", 0))["BillmastId"]);
		}
	}
}
