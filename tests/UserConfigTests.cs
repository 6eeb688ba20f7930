/*
 * Checks UserConfigDB's options (ConfigMast), their user values (UserConfig), sub-options
 * (ConfigSub) and SMS progress stamps. Options are read through the static
 * Settings.softwareInfo.softwareId. An option with no SoftwareIdList is shown to every software,
 * and one with a list only to the software ids it names, so each test sets that id before reading.
 * The fill methods also add their tables to a plain DataSet, which is how tests get tables to add
 * rows to before posting.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class UserConfigTests : DbTest
	{
		private readonly UserConfigDB configDB = new UserConfigDB();

		private static void addOption(DataSet ds, string id, string parent, int no, string softwareIds)
		{
			// CDT is day number no of January 2026, so option 1 is dated 1 January and option 2
			// the 2nd.
			AddRow(ds.Tables["ConfigMast"], "ConfigMastId", id, "ParentId", parent, "ConfigNo", no, "SoftwareIdList", softwareIds, "TYPE", 2, "CDT", new DateTime(2026, 1, no), "R", 0, "T", 0);
		}

		[Fact]
		public void OptionsAndUserValuesAreSavedThenEditedWithTheirBackLog()
		{
			Settings.softwareInfo.softwareId = "#SWA";
			string parent = NewId("#CP"), a = NewId("#CM"), b = NewId("#CM");
			DataSet ds = new DataSet();
			// Filling by ids that have no rows yet gives ds empty ConfigMast and UserConfig tables
			// to add rows to.
			configDB.fillConfigMast(ds, parent);
			configDB.fillUserConfigByID(ds, a);
			addOption(ds, b, parent, 2, null);
			addOption(ds, a, parent, 1, "#SWA,#SWB,");
			AddRow(ds.Tables["UserConfig"], "UserConfigId", NewId("#UC"), "ConfigMastID", a, "NumValue", 12.5m, "CharValue", "Yes", "DtValue", new DateTime(2026, 4, 1), "R", 0, "T", 0);
			AddRow(ds.Tables["UserConfig"], "UserConfigId", NewId("#UC"), "ConfigMastID", a, "AcMastID", "#AC1", "CharValue", "No", "R", 0, "T", 0);
			Assert.True(configDB.post(ds, EntryEnum.New));

			DataSet loaded = new DataSet();
			configDB.fillConfigMast(loaded, parent);
			// a comes first though it was added second, since it has ConfigNo 1 and the earlier
			// CDT. b has no software list and is still seen by #SWA.
			Assert.Equal(new[] { a, b }, Col(loaded, "ConfigMastId"));
			DataTable values = configDB.getUserConfigByConfigMastID(a).Tables[0];
			Assert.Equal(12.5m, values.Select("CharValue = 'Yes'")[0]["NumValue"]);
			Assert.Equal(2, values.Rows.Count);

			configDB.fillUserConfigByID(loaded, a);
			loaded.Tables["UserConfig"].Select("CharValue = 'No'")[0]["CharValue"] = "Maybe";
			Assert.True(configDB.post(loaded, EntryEnum.Update));
			Assert.True(Has(configDB.getUserConfigByConfigMastID(a), "CharValue", "Maybe"));
			// The update also writes a BackLog row in ERP_P keyed by the option id.
			DataRow log = Query("SELECT mid, uid, LocId FROM ERP_P.dbo.BackLog WHERE FactId = '" + a + "'").Rows[0];
			Assert.Equal(new object[] { "#B39", "#U1", "#L1" }, log.ItemArray);
		}

		[Fact]
		public void OptionsAreThoseOfThisSoftwareOrOfAll()
		{
			string parent = NewId("#CP"), mine = NewId("#CM"), shared = NewId("#CM"), foreign = NewId("#CM");
			Settings.softwareInfo.softwareId = "#SWA";
			DataSet ds = new DataSet();
			configDB.fillConfigMast(ds, parent);
			addOption(ds, mine, parent, 1, "#SWC,#SWA,");
			addOption(ds, shared, parent, 2, null);
			addOption(ds, foreign, parent, 3, "#SWB,");
			Assert.True(configDB.post(ds, EntryEnum.New));

			DataSet byParent = new DataSet(), byCondi = new DataSet(), all = new DataSet(), other = new DataSet();
			configDB.fillConfigMast(byParent, parent);
			configDB.fillConfigMastALL(byCondi, "ParentId = '" + parent + "'");
			configDB.fillConfigMast(all);
			// Under #SWA, mine (which lists #SWC and #SWA) and shared (no list) show, and foreign
			// (#SWB only) does not. fillConfigMastALL with a condition and fillConfigMast with no
			// parent filter the same way.
			Assert.Equal(new[] { mine, shared }, Col(byParent, "ConfigMastId"));
			Assert.Equal(new[] { mine, shared }, Col(byCondi, "ConfigMastId"));
			Assert.True(Has(all, "ConfigMastId", shared) && !Has(all, "ConfigMastId", foreign));
			Settings.softwareInfo.softwareId = "#SWB";
			configDB.fillConfigMast(other, parent);
			// Switching to #SWB swaps mine for foreign.
			Assert.Equal(new[] { shared, foreign }, Col(other, "ConfigMastId"));

			// software 1 is not software 11 or 21
			string eleven = NewId("#CM");
			DataSet more = new DataSet(), one = new DataSet(), oneByCondi = new DataSet(), oneAll = new DataSet(), elevenOnly = new DataSet();
			// The other parent id only gives more its table; the option itself is saved under
			// parent.
			configDB.fillConfigMast(more, NewId("#CP"));
			addOption(more, eleven, parent, 4, "11,21,");
			Assert.True(configDB.post(more, EntryEnum.New));
			Settings.softwareInfo.softwareId = "1";
			configDB.fillConfigMast(one, parent);
			configDB.fillConfigMastALL(oneByCondi, "ParentId = '" + parent + "'");
			configDB.fillConfigMast(oneAll);
			Assert.Equal(new[] { shared }, Col(one, "ConfigMastId"));
			Assert.Equal(new[] { shared }, Col(oneByCondi, "ConfigMastId"));
			Assert.True(Has(oneAll, "ConfigMastId", shared) && !Has(oneAll, "ConfigMastId", eleven));
			Settings.softwareInfo.softwareId = "11";
			configDB.fillConfigMast(elevenOnly, parent);
			// Software 11 does find the option listing "11,21,".
			Assert.Equal(new[] { shared, eleven }, Col(elevenOnly, "ConfigMastId"));
		}

		[Fact]
		public void SubOptionsAreSavedInPrintOrderAndADuplicateIsRefused()
		{
			string cm = NewId("#CM"), first = NewId("#CS");
			DataSet ds = new DataSet();
			configDB.fillConfigSub(ds, cm);
			AddRow(ds.Tables["ConfigSub"], "ConfigSubId", NewId("#CS"), "ConfigMastId", cm, "AnyValue", "Weekly", "PRINTORDER", 2, "R", 0, "T", 0);
			AddRow(ds.Tables["ConfigSub"], "ConfigSubId", first, "ConfigMastId", cm, "AnyValue", "Daily", "PRINTORDER", 1, "R", 0, "T", 0);
			// The rows are added out of print order.
			Assert.True(configDB.postConfigSub(ds, EntryEnum.New));

			DataSet loaded = new DataSet();
			configDB.fillConfigSub(loaded, cm);
			// When loaded in print order, Rows[1] is Weekly, which becomes Monthly.
			loaded.Tables["ConfigSub"].Rows[1]["AnyValue"] = "Monthly";
			Assert.True(configDB.postConfigSub(loaded, EntryEnum.Update));
			DataSet again = new DataSet();
			configDB.fillConfigSub(again, cm);
			Assert.Equal(new[] { "Daily", "Monthly" }, Col(again, "AnyValue"));

			DataSet dup = new DataSet();
			configDB.fillConfigSub(dup, NewId("#CM"));
			// dup reuses the id of a saved row, so the insert is expected to fail.
			AddRow(dup.Tables["ConfigSub"], "ConfigSubId", first, "ConfigMastId", cm, "AnyValue", "Hourly", "PRINTORDER", 3, "R", 0, "T", 0);
			Assert.ThrowsAny<Exception>(() => configDB.postConfigSub(dup, EntryEnum.New));
		}

		[Fact]
		public void SmsProgressIsStampedOnTheLiveRowsTheConditionPicks()
		{
			string a = NewId("#SM"), b = NewId("#SM"), gone = NewId("#SM");
			Exec("INSERT INTO SMSMast (SMSMastId, R) VALUES ('" + a + "', 0), ('" + b + "', 0), ('" + gone + "', 1)");
			// The condition picks a and gone. gone has R 1 and stays unstamped, and b is not
			// picked. The apostrophe in the number is stored as given.
			configDB.setSMSMailLastEdtTNo("T00'19", "SMSMastId IN ('" + a + "', '" + gone + "')");
			var rows = Query("SELECT SMSMastId, InnerLTNo, InnerLEDt FROM SMSMast WHERE SMSMastId IN ('" + a + "', '" + b + "', '" + gone + "')")
				.Rows.Cast<DataRow>().ToDictionary(r => (string)r[0]);
			Assert.Equal("T00'19", rows[a]["InnerLTNo"]);
			Assert.IsType<DateTime>(rows[a]["InnerLEDt"]);
			Assert.Equal(DBNull.Value, rows[b]["InnerLTNo"]);
			Assert.Equal(DBNull.Value, rows[gone]["InnerLTNo"]);
			// A condition that cannot run is raised as a DALException.
			Assert.Throws<DALException>(() => configDB.setSMSMailLastEdtTNo("T1", "NoSuchColumn = 1"));
		}
	}
}
