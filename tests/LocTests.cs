/*
 * Integration tests for LocDB, which saves locations and sections together with their language
 * names, rights and log rows. PostLoc builds a LocDS the way the location form does and posts it
 * as new. The tests then read the data back through the fill, get and list methods, and also check
 * the financial period and back-log rows that posting leaves. The rights test also sets Settings
 * to a home location before it queries user rights, because the results for a user without rights
 * of their own depend on that setting.
 */
using System;
using System.Data;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class LocTests : DbTest
	{
		private readonly LocDB locDB = new LocDB();

		/// <summary>Posts a location or section as the location form does (year 2040-41); more = LocSec column, value pairs.</summary>
		internal static string PostLoc(string acActId, int isLoc, Action<LocDS, string> extra, params object[] more)
		{
			LocDS ds = new LocDS();
			string id = NewId("#LS");
			// BrPfix is the six characters of the id from index 3, which is what the prefix tests
			// compare against. IsLoc and IsSec are complementary, so isLoc 1 makes a location and
			// 0 makes a section. The year is fixed to 2040-04-01..2041-03-31, which is why the
			// tests look for period #F4041.
			DataRow r = AddRow(ds.Tables["LocSec"], "LocSecId", id, "Name", "N" + id, "BrPfix", id.Substring(3, 6), "AcActId", acActId,
				"IsLoc", isLoc, "IsSec", 1 - isLoc, "YearStartDt", new DateTime(2040, 4, 1), "YearEndDt", new DateTime(2041, 3, 31));
			// more is read as column/value pairs, so an odd length throws at more[i + 1]. A pair
			// overwrites the default set above; for example "Name", "Aluva" replaces "N" + id.
			for (int i = 0; i < more.Length; i += 2) r[(string)more[i]] = more[i + 1];
			// extra receives the dataset and the new id, so it can add child rows keyed to this
			// location before the post.
			if (extra != null) extra(ds, id);
			// Each post carries one LogMast row whose FactTableId is the new location.
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			Assert.True(new LocDB().post(ds, EntryEnum.New));
			return id;
		}

		/// <summary>
		/// Adds a row giving the location's name in the given language code.
		/// </summary>
		private static void addK(LocDS ds, string id, string lang, string name)
		{
			AddRow(ds.Tables["locsecK"], "LocSecKId", NewId("#LK"), "LocSecID", id, "Lang", lang, "Namek", name);
		}

		/// <summary>
		/// Adds a LocRight row that grants the location the section sec.
		/// </summary>
		private static void addRight(LocDS ds, string id, string sec)
		{
			AddRow(ds.Tables["LocRight"], "LocRightId", NewId("#LR"), "LocSecID", id, "SecId", sec);
		}

		[Fact]
		public void LocationIsSavedWithItsLanguageNamesAndRightsThenEdited()
		{
			string village = NewId("#VI");
			Exec("INSERT INTO Village (villageId, PlaceName, DistrictName) VALUES ('" + village + "', 'Aluva', 'Ernakulam')");
			string sec = PostLoc("#BRDIV", 0, null);
			// The location gets rights to itself and to the section, which gives the LocRight
			// count of 2 below.
			string id = PostLoc("#BRDIV", 1, (ds, me) => { addK(ds, me, "MAL", "ആലുവ"); addRight(ds, me, me); addRight(ds, me, sec); },
				"Name", "Aluva", "BrPfix", "AL", "VillageId", village);

			LocDS loaded = new LocDS();
			locDB.fillByID(loaded, id);
			Assert.Equal(2, loaded.Tables["LocRight"].Rows.Count);
			Assert.Equal("ആലുവ", loaded.Tables["locsecK"].Rows[0]["Namek"]);
			// getByID joins in the village, so DistrictName comes from the Village row inserted
			// above.
			DataRow byId = locDB.getByID(id).Tables[0].Rows[0];
			Assert.Equal("Ernakulam", byId["DistrictName"]);
			Assert.Equal("ആലുവ", byId["Namek"]);
			// getLocSecByID returns the name as prefix, hyphen and name, here "AL-Aluva".
			Assert.Equal("AL-Aluva", locDB.getLocSecByID(id).Tables[0].Rows[0]["Name"]);
			Assert.Single(locDB.getentityproperty(id).Tables[0].Rows);
			// Posting a location with the 2040–41 year dates leaves a FinPeriod row #F4041.
			Assert.Single(Query("SELECT * FROM FinPeriod WHERE FinPeriodId = '#F4041'").Rows);

			// The update carries a fresh LogMast row, as the first post did. Afterwards exactly
			// one BackLog row for this id is expected in ERP_P.
			AddRow(loaded.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			loaded.Tables["LocSec"].Rows[0]["Name"] = "Aluva Town";
			Assert.True(locDB.post(loaded, EntryEnum.Update));
			DataSet form = new DataSet();
			locDB.fillDSByID(id, form, "LocSec");
			Assert.Equal("Aluva Town", form.Tables["LocSec"].Rows[0]["Name"]);
			// Renaming leaves the prefix unchanged.
			Assert.Equal("AL", locDB.getLocSecListByCondi("LocSecId = '" + id + "'").Tables[0].Rows[0]["BrPfix"]);
			Assert.Single(Query("SELECT * FROM ERP_P.dbo.BackLog WHERE FactId = '" + id + "'").Rows);
		}

		[Fact]
		public void ASecondLocationOfTheSameYearAddsNoPeriodAndADuplicateIdIsRefused()
		{
			string id = PostLoc("#BRDIV", 1, null);
			// One period row is expected for the year 2040–41; the duplicate post below uses the
			// same year dates.
			Assert.Single(Query("SELECT * FROM FinPeriod WHERE FinPeriodId LIKE '#F40%'").Rows);
			LocDS ds = new LocDS();
			AddRow(ds.Tables["LocSec"], "LocSecId", id, "Name", "again", "YearStartDt", new DateTime(2040, 4, 1), "YearEndDt", new DateTime(2041, 3, 31));
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"));
			// Posting an existing id as New throws a DALException whose message holds
			// "[Updatefailure]", and the stored name stays "N" + id.
			Assert.Contains("[Updatefailure]", Assert.Throws<DALException>(() => locDB.post(ds, EntryEnum.New)).Message);
			Assert.Equal("N" + id, locDB.getNameByID(id));
		}

		[Fact]
		public void LocationAttributesAndDatesAreRead()
		{
			// The head office uses activity #HOAC, which is what isHeadOffice tests for; the
			// branch uses #BRDIV.
			string ho = PostLoc("#HOAC", 1, null, "MailName", "Head Office", "BookBeginDT", new DateTime(2020, 4, 1), "DayBeginDt", new DateTime(2040, 5, 2));
			string br = PostLoc("#BRDIV", 1, null);
			// The date string is day-first, so it reads as 15 June 2040.
			Exec("INSERT INTO LocAcBegin (LocAcBeginId, AcMastID, Dt, LocSecID) VALUES ('" + NewId("#AB") + "', '#AC1', '15/06/2040', '" + br + "')");

			Assert.Equal(ho.Substring(3, 6), locDB.getBrPfix(ho));
			Assert.Equal(ho.Substring(3, 6), locDB.getByPfix(ho.Substring(3, 6)));
			// An unknown id gives an empty string, not null.
			Assert.Equal("", locDB.getBrPfix(NewId("#none")));
			Assert.Equal("Head Office", locDB.getMailNameByID(ho));
			Assert.True(locDB.isHeadOffice(ho));
			Assert.False(locDB.isHeadOffice(br));
			// The date getters return strings, so the expected values are formatted with
			// DateTime.ToString in the current culture.
			Assert.Equal(new DateTime(2020, 4, 1).ToString(), locDB.getBookBeginingDateByLocID(ho));
			Assert.Equal(new DateTime(2040, 4, 1).ToString(), locDB.getYearStartDate(br));
			Assert.Equal(new DateTime(2041, 3, 31).ToString(), locDB.getYearEndDate(br));
			Assert.Equal(new DateTime(2040, 5, 2).ToString(), locDB.getDayBeginDate(ho));
			// No day-end date was posted, so the result is an empty string.
			Assert.Equal("", locDB.getDayEndDt(ho));
			Assert.Equal(new DateTime(2040, 6, 15).ToString(), locDB.getLocAcBeginDtByAcMastIdandLocId("#AC1", br));
			// The LocAcBegin row names only the branch, so the head office gives an empty string.
			Assert.Equal("", locDB.getLocAcBeginDtByAcMastIdandLocId("#AC1", ho));
		}

		[Fact]
		public void PickListsSortLocationsSectionsAndTheirAreas()
		{
			string zone = NewId("#ZO"), region = NewId("#RE"), kind = NewId("#KI");
			Exec("INSERT INTO zonal (zonalId, name, type) VALUES ('" + zone + "', 'North', 2)");
			Exec("INSERT INTO region (regionId, name, type) VALUES ('" + region + "', 'Kerala', 2)");
			Exec("INSERT INTO locKind (locKindId, Name, type) VALUES ('" + kind + "', 'Depot', 2)");
			string ho = PostLoc("#HOAC", 1, null);
			// Kind, zone and region are set only on the section. The area and state checks below
			// nonetheless expect this zone and region when the branch or the head office is read.
			string sec = PostLoc("#BRDIV", 0, null, "LocKindid", kind, "ZonalId", zone, "RegionId", region);
			string br = PostLoc("#BRDIV", 1, (ds, me) => { addK(ds, me, "ENG", "Branch K"); addRight(ds, me, sec); }, "Name", "Branch");
			// The pick lists show branch names as prefix-Name.
			string brName = br.Substring(3, 6) + "-Branch";
			Assert.True(Has(locDB.getLocations(), "LocSecId", br) && !Has(locDB.getLocations(), "LocSecId", sec));
			Assert.True(Has(locDB.getSections(), "LocSecId", sec) && !Has(locDB.getSections(), "LocSecId", br));
			Assert.True(Has(locDB.getLocationAndSections(), "Name", brName) && Has(locDB.getLocationAndSections(), "LocSecId", sec));
			Assert.True(Has(locDB.getHoLocations(), "LocSecId", ho) && !Has(locDB.getHoLocations(), "LocSecId", br));
			Assert.True(Has(locDB.getBranchLocations(), "Name", brName) && !Has(locDB.getBranchLocations(), "LocSecId", ho));
			Assert.True(Has(locDB.getLocationsList(), "NameK", "Branch K") && !Has(locDB.getLocationsList(), "LocSecId", ho));
			// getSecListbyKindId returns the section id in a column named ID.
			Assert.Equal(sec, locDB.getSecListbyKindId(kind).Tables[0].Rows[0]["ID"]);
			Assert.True(Has(locDB.getLocPfixList(), "Name", brName) && Has(locDB.getSecPfixList(), "BrPfix", sec.Substring(3, 6)));
			DataRow area = locDB.getArea(br).Tables[0].Rows[0], state = locDB.getState(br).Tables[0].Rows[0];
			Assert.Equal(new object[] { zone, "North", region, "Kerala" }, new[] { area["AreaId"], area["Name"], state["StateId"], state["Name"] });
			Assert.True(Has(locDB.getArea(ho), "AreaId", zone));
			Assert.True(Has(locDB.getZone(), "zonalId", zone) && Has(locDB.getRegion(), "name", "Kerala") && Has(locDB.getKind(), "lockindId", kind));
		}

		[Fact]
		public void AUsersLocationRightsComeFromTheUserOrFromTheHomeLocation()
		{
			string ho = PostLoc("#HOAC", 1, null), sec = PostLoc("#BRDIV", 0, null), sec2 = PostLoc("#BRDIV", 0, null);
			LocDS ds = new LocDS();
			locDB.fillByID(ds, ho);
			// The head office is reloaded and given a right to sec, and then posted as an update
			// with a new log row.
			addRight(ds, ho, sec);
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"));
			Assert.True(locDB.post(ds, EntryEnum.Update));
			// chosen is posted with rights of its own and plain without any. The assertions below
			// show that chosen's lists follow its own rights, while plain's lists follow the home
			// location.
			string chosen = UserTests.PostUser(NewId("u"), 1, 1, new[] { ho, sec2 }, new[] { sec2 });
			string plain = UserTests.PostUser(NewId("u"), 0, 0, new string[0], new string[0]);
			// Both settings point at the head office before the queries, because the results for
			// plain depend on them.
			Settings.userInfo.homeLocId = ho;
			Settings.locationInfo.locationID = ho;

			Assert.True(Has(locDB.getLocSecRight("LocSecID = '" + ho + "'"), "SecId", sec));
			// sec2 was never added to the head office's LocRight rows, yet getLocSecView below
			// still lists it for the head office.
			Assert.False(Has(locDB.getLocSecRight("LocSecID = '" + ho + "'"), "SecId", sec2));
			Assert.True(Has(locDB.getLocSecView("LocSecID = '" + ho + "'"), "SecId", sec2));
			// plain's only entry section is sec, the one right held by its home location.
			Assert.Equal(new[] { sec }, Col(locDB.getEntrySectionsByUserID(plain), "EntrySecID"));
			Assert.Empty(locDB.getEntryLocationsByUserID(plain).Tables[0].Rows);
			Assert.True(Has(locDB.getViewSectionsByUserID(plain), "ViewSecID", sec2) && Has(locDB.getViewLocationsByUserID(plain), "ViewLocID", ho));
			Assert.Equal(new[] { ho }, Col(locDB.getEntryLocationsByUserID(chosen), "EntryLocID"));
			Assert.Equal(new[] { sec2 }, Col(locDB.getEntrySectionsByUserID(chosen), "EntrySecID"));
			Assert.Equal(new[] { sec2 }, Col(locDB.getViewSectionsByUserID(chosen), "ViewSecID"));
			Assert.Empty(locDB.getViewLocationsByUserID(chosen).Tables[0].Rows);
			// isEntryLocSecRight returns 1 or 0: chosen may enter sec2 but not sec, and plain may
			// enter sec but not sec2.
			Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { locDB.isEntryLocSecRight(chosen, sec2), locDB.isEntryLocSecRight(chosen, sec),
				locDB.isEntryLocSecRight(plain, sec), locDB.isEntryLocSecRight(plain, sec2) });
		}
	}
}
