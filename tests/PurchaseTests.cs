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
			TradeDS ds = PostPurchase(EntryEnum.New, 0);
			string id = ds.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
			TradeDS loaded = new TradeDS();
			purchaseDB.fillByID(loaded, id);
			DataRow head = loaded.Tables["Billmast"].Rows[0];
			Assert.Equal(pfix + "1/S", head["BillNo"]);
			Assert.Equal(ds.Tables["Billmast"].Rows[0]["TNo"], head["TNo"]);
			Assert.NotEqual("", head["TNo"].ToString());
			Assert.Equal(2, loaded.Tables["BillDet"].Rows.Count);
			Assert.Equal("Street 1", loaded.Tables["BillAdd"].Rows[0]["Add1"]);
			Assert.Equal(90m, Row(purchaseDB.getByCondi("Billmast.BillmastId = '" + id + "'", 0))["TotCr"]);
			Assert.Empty(Rows(purchaseDB.getByCondi("Billmast.BillmastId = '" + id + "'", 1)));
			Assert.Equal(new[] { "C0", "C1" }, Rows(purchaseDB.getItemnNoValueListByBillmastId(id)).Select(r => r["CitCode"].ToString()).OrderBy(c => c));
		}

		[Fact]
		public void AManualNumberIsBuiltFromItsParts()
		{
			TradeDS ds = PostPurchase(EntryEnum.New, 9);
			Assert.Equal(ds.Tables["Billmast"].Rows[0]["BillmastId"], Row(purchaseDB.getByCondi("Billmast.BillNo = '" + pfix + "9'", 0))["BillmastId"]);
		}
	}
}
