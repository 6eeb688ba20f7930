/*
 * Checks CompanyDB: saving, editing and hiding a company, refusing an id already taken, and
 * reading version, sync and licence fields both locally and from the head-office database. Further
 * tests cover opening a financial year and stamping a software id. Tests that change #C1 or every
 * company act on rows that other tests also read.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class CompanyTests : DbTest
	{
		private readonly CompanyDB companyDB = new CompanyDB();

		private CompanyDS load(string id)
		{
			CompanyDS ds = new CompanyDS();
			companyDB.fillByID(ds, id);
			return ds;
		}

		[Fact]
		public void CompanyIsSavedEditedAndRemoved()
		{
			string id = NewId("#CO"), cond = "CompanyId = '" + id + "'";
			CompanyDS ds = new CompanyDS();
			AddRow(ds.Tables["Company"], "CompanyId", id, "CompanyName", "Branch Co", "ActivePhid", "#L1", "EditLockDt", new DateTime(2026, 3, 31));
			Assert.True(companyDB.post(ds, EntryEnum.New));
			Assert.Contains(Rows(companyDB.getCompanyInfo()), r => (string)r["CompanyId"] == id);
			Assert.Equal(new DateTime(2026, 3, 31), companyDB.getCompanyListByCondi(cond).Tables[0].Rows[0]["EditLockDt"]);

			CompanyDS loaded = load(id);
			loaded.Tables["Company"].Rows[0]["CompanyName"] = "Branch Company";
			Assert.True(companyDB.post(loaded, EntryEnum.Update));
			Assert.Equal("Branch Company", load(id).Tables["Company"].Rows[0]["CompanyName"]);
			// One update leaves exactly one BackLog row for the company.
			Assert.Single(Query("SELECT * FROM ERP_P.dbo.BackLog WHERE FactId = '" + id + "'").Rows);

			loaded = load(id);
			// Setting R to 1 and posting hides the company from getCompanyListByCondi, though the
			// post itself still returns true.
			loaded.Tables["Company"].Rows[0]["R"] = 1;
			Assert.True(companyDB.post(loaded, EntryEnum.Update));
			Assert.Empty(companyDB.getCompanyListByCondi(cond).Tables[0].Rows);
		}

		[Fact]
		public void ACompanyIdTakenTwiceIsRefused()
		{
			CompanyDS ds = new CompanyDS();
			AddRow(ds.Tables["Company"], "CompanyId", "#C1", "CompanyName", "Copy");
			// #C1 already exists, so the insert throws with [Updatefailure] and the stored name
			// stays Company.
			Assert.Contains("[Updatefailure]", Assert.Throws<DALException>(() => companyDB.post(ds, EntryEnum.New)).Message);
			Assert.Equal("Company", load("#C1").Tables["Company"].Rows[0]["CompanyName"]);
		}

		[Fact]
		public void VersionSyncAndLicenceValuesAreReadHereAndFromTheHeadOffice()
		{
			CompanyDS ds = load("#C1");
			DataRow c = ds.Tables["Company"].Rows[0];
			c["MajorVer"] = "5.2";
			c["ScriptVer"] = "5.2.17";
			c["VersionDt"] = new DateTime(2026, 11, 30);
			c["AuthorisedPC"] = "00-1A-2B-3C-4D-5E";
			c["sendTno"] = "T000450";
			c["LastSendTNo"] = "T000440";
			Assert.True(companyDB.post(ds, EntryEnum.Update));

			Assert.Equal("5.2", companyDB.getMajorVer("CompanyId = '#C1'"));
			Assert.Equal("5.2.17", companyDB.getScriptVer("CompanyId = '#C1'"));
			Assert.Equal(new DateTime(2026, 11, 30).ToString(), companyDB.getVersionDt());
			Assert.Equal("#L1", companyDB.getActivePhID());
			Assert.Equal("00-1A-2B-3C-4D-5E", companyDB.getMAC_Address());
			Assert.Equal("T000450", companyDB.getSendTno());
			Assert.Equal("T000440", companyDB.getLastSendTNo(""));
			// Same server with the ERP_HO catalog in place of ERP; the expected value is the one
			// held there, not the local one.
			string ho = ConfigurationManager.AppSettings["ConnectionString"].Replace("Initial Catalog=ERP", "Initial Catalog=ERP_HO");
			Assert.Equal("HO000120", companyDB.getLastSendTNo(ho));
		}

		[Fact]
		public void OpeningTheYearSetsTheLocationsDatesAndAddsItsPeriodOnce()
		{
			string loc = LocTests.PostLoc("#BRDIV", 1, null);
			Settings.locationInfo.locationID = loc;
			// The dates are dd/MM/yyyy strings, read under the en-GB culture that DbTest sets.
			Settings.locationInfo.yearStartDt = "01/04/2031";
			Settings.locationInfo.yearEndDt = "31/03/2032";
			Assert.True(companyDB.post());
			// Posting twice must still leave a single FinPeriod row for the year.
			Assert.True(companyDB.post());
			LocDB locDB = new LocDB();
			Assert.Equal(new DateTime(2031, 4, 1).ToString(), locDB.getYearStartDate(loc));
			Assert.Equal(new DateTime(2032, 3, 31).ToString(), locDB.getYearEndDate(loc));
			DataTable period = Query("SELECT LocId, YearStartDt FROM FinPeriod WHERE FinPeriodId = '#F3132'");
			Assert.Equal(new object[] { loc, new DateTime(2031, 4, 1) }, period.Rows.Cast<DataRow>().Single().ItemArray);
		}

		[Fact]
		public void SoftwareIdIsStampedOnEveryCompany()
		{
			// The id contains a single quote; every company row must hold it exactly as given.
			string sw = NewId("#S'W");
			companyDB.updateSoftwareID(sw);
			Assert.All(Rows(companyDB.getCompanyInfo()), r => Assert.Equal(sw, r["softwareid"]));
		}
	}
}
