/*
 * Integration tests that post provision transactions through ProvTranDB, read them back through
 * its fill and list methods, and check linked-account balances and sub-account opening balances
 * against rows inserted with raw SQL. Every test posts before it reads, because the fill and list
 * calls only see what post has written. The constructor adds the income account that each
 * provision detail row points at, and xUnit builds a new instance for each test, so each test gets
 * its own income account.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class LedgerTests : DocTest
	{
		private readonly ProvTranDB provDB = new ProvTranDB();
		private readonly string income = NewId("#AC");

		public LedgerTests()
		{
			// The Account column is "I" followed by the id, which is the value ProvisionLists
			// expects among the sub-number values.
			Exec("INSERT INTO AcMast (AcMastId, Account, Name) VALUES ('{0}', 'I{0}', 'Interest')", income);
		}

		/// <summary>
		/// With a null billId only the ProvTrMast row and its two detail rows are built, and
		/// BillMastID stays null. With a bill id the method also adds a bill header, one voucher of
		/// Dr 40 against party, and the narration "interest due", all keyed to that id.
		/// </summary>
		private ProvTrDS provision(string vcType, string billId)
		{
			ProvTrDS ds = new ProvTrDS();
			string id = NewId("#PV");
			if (billId != null)
			{
				AddRow(ds.Tables["Billmast"], "BillmastId", billId, "Dt", DateTime.Today, "LocId", loc, "SecId", sec, "NoEntryType", 0, "NoMastId", noMast, "VcTypeId", vcType);
				AddRow(ds.Tables["voucher"], "VoucherId", billId + "v", "BillMastId", billId, "AcmastId", party, "Dr", 40m, "Cr", 0m);
				AddRow(ds.Tables["Narration"], "NarrationId", billId + "n", "BillmastId", billId, "Narration", "interest due");
			}
			AddRow(ds.Tables["ProvTrMast"], "ProvTrMastId", id, "BillMastID", billId, "FromDt", new DateTime(2026, 4, 1), "ToDt", new DateTime(2026, 9, 30), "VcTypeId", vcType);
			// Two detail rows per provision, which is why each load below expects a count of 2;
			// each row pairs party as the balance-sheet side with income as the income/expense
			// side.
			for (int i = 1; i <= 2; i++)
				AddRow(ds.Tables["ProvTrDet"], "ProvTrDetId", id + i, "ProvTrMastId", id, "BalsheetAcMastID", party, "BalsheetAcSubID", party,
					"IncomeExpAcMastID", income, "IncomeExpAcSubID", income);
			return ds;
		}

		[Fact]
		public void ProvisionIsSavedAloneOrWithItsNumberedBill()
		{
			ProvTrDS plain = provision("#401", null), withBill = provision("#403", NewId("#BM"));
			Assert.True(provDB.post(plain, EntryEnum.New));
			Assert.True(provDB.post(withBill, EntryEnum.New));
			ProvTrDS loaded = new ProvTrDS();
			provDB.fillByID(loaded, Id(plain));
			Assert.Equal(2, loaded.Tables["ProvTrDet"].Rows.Count);

			string billId = withBill.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
			// The provision is loaded through its bill id on the BillMastId column. provision
			// never sets BillNo, so the asserted pfx + "1/A" is a value that post assigned.
			provDB.fillByID(loaded = new ProvTrDS(), billId, "BillMastId");
			Assert.Equal(pfx + "1/A", loaded.Tables["Billmast"].Rows[0]["BillNo"]);
			Assert.Equal(Id(withBill), loaded.Tables["ProvTrMast"].Rows[0]["ProvTrMastId"]);
			Assert.Equal(2, loaded.Tables["ProvTrDet"].Rows.Count);
		}

		[Fact]
		public void ProvisionLists()
		{
			ProvTrDS plain = provision("#401", null), withBill = provision("#403", NewId("#BM"));
			provDB.post(plain, EntryEnum.New);
			provDB.post(withBill, EntryEnum.New);
			string id = Id(plain), billId = withBill.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
			Assert.Equal("#403", Rows(provDB.getentityproperty(billId)).Single()["VcTypeId"]);
			// With voucher type "#401" the call returns the master row, and with "#402" and a bill
			// condition it returns the narration. Without a type it returns the detail rows.
			Assert.Equal(new DateTime(2026, 4, 1), Rows(provDB.getByCondi("ProvTrMast.ProvTrMastId = '" + id + "'", "#401")).Single()["FromDt"]);
			Assert.Equal("interest due", Rows(provDB.getByCondi("BillMast.BillMastId = '" + billId + "'", "#402")).Single()["Narration"]);
			Assert.Equal(2, Rows(provDB.getByCondi("ProvTrDet.ProvTrMastId = '" + id + "'")).Length);
			Assert.Equal(new DateTime(2026, 9, 30), Rows(provDB.getProvisionMastList("ProvTrMast.ProvTrMastId = '" + id + "'")).Single()["ToDt"]);
			DataRow[] accounts = Rows(provDB.getSubNoValuelistByProvTrMastId(id));
			// The two detail rows give four account values, two of each side. Sorting makes the
			// comparison independent of the row order.
			Assert.Equal(new[] { "I" + income, "I" + income, "P" + party, "P" + party }, accounts.Select(r => r["Account"].ToString()).OrderBy(a => a));
		}

		[Fact]
		public void LinkedAccountBalancesOfASubAccount()
		{
			string linked = NewId("#AC"), plain = NewId("#AC"), head = NewId("#AC");
			// Only the account flagged linksub 1 should appear in the linked list; the Misc
			// account has linksub 0.
			Exec("INSERT INTO Account (AcMastId, Account, linksub) VALUES ('{0}', 'Loan {0}', 1), ('{1}', 'Misc', 0); INSERT INTO AcMast (AcMastId, Account) VALUES ('{0}', 'Loan'), ('{1}', 'Misc')", linked, plain);
			// Worked figures for the linked account: 15/03/2026 Cr 100 falls before 01/04/2026 and
			// becomes the opening balance of 100. The 10/05/2026 row adds Dr 30 and Cr 50, and the
			// 10/10/2026 Cr 7 falls after 30/09/2026 and is left out. That gives ClBal 100 + 50 −
			// 30 = 120, and the Misc row's Dr 5 is not counted.
			Exec("INSERT INTO voucher (VoucherId, AcmastId, AcHeadId, AcSubId, Dr, Cr, Dt, LocID, SecId) VALUES ('{0}1', '{0}', '{2}', '{3}', 0, 100, '15/03/2026', '{4}', '{5}'), "
				+ "('{0}2', '{0}', '{2}', '{3}', 30, 50, '10/05/2026', '{4}', '{5}'), ('{0}3', '{1}', '{2}', '{3}', 5, 0, '10/05/2026', '{4}', '{5}'), "
				+ "('{0}4', '{0}', '{2}', '{3}', 0, 7, '10/10/2026', '{4}', '{5}')", linked, plain, head, party, loc, sec);
			DataRow row = Rows(new LinkListDB().getLinkedListByAcMastID(party, "01/04/2026", "30/09/2026", "01/04/2026", loc, sec)).Single();
			Assert.Equal(new object[] { "Loan " + linked, linked, 120m, 50m, 30m, 100m }, new[] { row["Account"], row["AcMastId"], row["ClBal"], row["Cr"], row["Dr"], row["OpBal"] });
		}

		[Fact]
		public void OpeningBalancesTakeTheirSideFromTheAccountKind()
		{
			string dep = NewId("#AC"), inv = NewId("#AC"), other = NewId("#AC");
			// The three sub-accounts sit under deposit liabilities, investment in shares and cash,
			// so each one takes a different rule for the side of its opening balance.
			Exec("INSERT INTO AcSub (AcMastId, Account, Name, AcSuperID) VALUES ('{0}', 'D1', 'Deposit', '#ACMASDEPOSITLIABILITIES'), ('{1}', 'D2', 'Shares', '#ACMASINVINSHARES'), ('{2}', 'D3', 'Cash', '#ACMASCASH')", dep, inv, other);
			Exec("INSERT INTO AcOp (AcOpId, AcmastId, OpIntDt) VALUES ('{0}', '{0}', '31/03/2026'), ('{1}', '{1}', NULL), ('{2}', '{2}', NULL)", dep, inv, other);
			SubAccountOPBalDB db = new SubAccountOPBalDB();
			string cond = "AcSub.AcMastId IN ('" + dep + "','" + inv + "','" + other + "')";
			DataSet ds = db.getAcSubOpBalList(cond, "AcSub.Account");
			DataRow[] r = Rows(ds);
			// Rows come back in AcSub.Account order, so r[0] is the deposit, r[1] the shares and
			// r[2] the cash account.
			r[0]["OpAmt"] = 250m;
			r[1]["OpAmt"] = 40m;
			r[2]["OpDr"] = 30m;
			r[2]["OpCr"] = 45m;
			Assert.True(db.updateOpBal(ds));
			r = Rows(db.getAcSubOpBalList(cond, "AcSub.Account"));
			// The deposit's OpAmt of 250 is saved as a credit with DpAmt 250, and its OpIntDt is
			// kept. The shares' 40 is saved as a debit with DpAmt null. For cash, OpDr 30 and OpCr
			// 45 come back as an OpAmt of 15, the difference between them.
			Assert.Equal(new object[] { 250m, 0m, 250m, new DateTime(2026, 3, 31) }, new[] { r[0]["OpCr"], r[0]["OpDr"], r[0]["DpAmt"], r[0]["OpIntDt"] });
			Assert.Equal(new object[] { 40m, 0m, DBNull.Value }, new[] { r[1]["OpDr"], r[1]["OpCr"], r[1]["DpAmt"] });
			Assert.Equal(15m, r[2]["OpAmt"]);
		}
	}
}
