/*
 * Integration tests for master-data database classes: each test saves rows through that class's
 * post method, then reads them back through its lookup and list methods. The private post helpers
 * build a typed dataset, add the master row, and assert that post returns true. Helpers that call
 * Master also add the log row that posts of that entity need. Filter conditions are raw SQL
 * fragments built by string concatenation, with literals wrapped in single quotes. Some tests set
 * the shared static Settings.generalSetting.lang before a lookup, because the translation lookup
 * reads it.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class MasterTests : DbTest
	{
		/// <summary>The first row of the master table, and the log row the post describes, as a form adds them.</summary>
		private static DataRow Master(DataSet ds, string table, params object[] namesAndValues)
		{
			DataRow row = AddRow(ds.Tables[table], namesAndValues);
			// The log row is added only when the dataset has a LogMast table. FactTableId takes
			// namesAndValues[1], the value after the first column name, so callers must pass the
			// master id as the first pair; for example Master(ds, "ItvatGrp", "ItVatGrpId", id,
			// ...) links the log row to id.
			if (ds.Tables.Contains("LogMast"))
				AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", namesAndValues[1]);
			return row;
		}

		/// <summary>
		/// Every group posted here gets the class "#VC1", which the test later reads back through
		/// getentityproperty.
		/// </summary>
		private static string postVatGrp(string name, decimal rate)
		{
			ItvatGrpDS ds = new ItvatGrpDS();
			string id = NewId("#VG");
			Master(ds, "ItvatGrp", "ItVatGrpId", id, "Name", name, "TaxRate", rate, "VatItClassId", "#VC1");
			Assert.True(new ItVatGrpDB().post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void TaxGroupsAreSavedLookedUpAndEdited()
		{
			ItVatGrpDB db = new ItVatGrpDB();
			// Two groups are posted, at rates 5 and 12.5, so the lookups below can be checked
			// against a row that is not the one being asked for.
			string name = NewId("VAT"), id = postVatGrp(name, 5m), other = postVatGrp(NewId("VAT"), 12.5m);

			Assert.Equal(id, db.getByName(name));
			Assert.Equal(12.5, db.getTaxRate(other));
			// An id that was never posted is expected to give a rate of 0 rather than throw.
			Assert.Equal(0, db.getTaxRate(NewId("#VG")));
			Assert.True(Col(db.getItVatGroupList(), "ItVatGrpId").Contains(id) && Col(db.getItVatGroups(), "ItVatGrpId").Contains(other));
			// Because of the name condition, exactly one id is expected back.
			Assert.Equal(new[] { id }, Col(db.getItVatGroupListByCondi("ItvatGrp.Name = '" + name + "'"), "ItVatGrpId"));
			Assert.Equal("#VC1", db.getentityproperty(id).Tables[0].Rows[0]["VatItClassId"]);

			ItvatGrpDS ds = new ItvatGrpDS();
			db.fillByID(ds, id);
			// fillByID loads only the saved data, so a fresh log row pointing at the group is
			// added before the update, just as Master does for new entries.
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			ds.Tables["ItvatGrp"].Rows[0]["TaxRate"] = 18m;
			Assert.True(db.post(ds, EntryEnum.Update));
			Assert.Equal(18, db.getTaxRate(id));
		}

		/// <summary>
		/// No log row is added here, and the dictionary post is still expected to succeed without
		/// one.
		/// </summary>
		private static string postWord(string english, string lang, string word)
		{
			LangDictDS ds = new LangDictDS();
			string id = NewId("#LD");
			AddRow(ds.Tables["LangDict"], "LangDictId", id, "EngWord", english, "Lang", lang, "LangWord", word);
			Assert.True(new LangDictDB().post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void DictionaryRejectsADuplicateEnglishWordButAllowsEditingItsOwn()
		{
			LangDictDB db = new LangDictDB();
			string word = NewId("hello"), id = postWord(word, "TAM", "vanakkam");
			postWord(NewId("bye"), "TAM", "poitu varen");
			// A second entry with the same English word and language must throw, with "DUPLICATE"
			// in the message.
			Exception e = Assert.ThrowsAny<Exception>(() => postWord(word, "TAM", "vanakkam"));
			Assert.Contains("DUPLICATE", e.Message);
			// The apostrophe checks that the duplicate check still works when the text contains a
			// single quote.
			string quoted = NewId("Don't save ");
			postWord(quoted, "TAM", "semikka vendam");
			Assert.Contains("DUPLICATE", Assert.ThrowsAny<Exception>(() => postWord(quoted, "TAM", "semikka vendam")).Message);
			// The same English word in another language ("HIN") is accepted, so the rule is per
			// word and language.
			postWord(word, "HIN", "namaste");

			LangDictDS ds = new LangDictDS();
			db.fillByID(ds, id);
			Assert.Equal(word, ds.Tables["LangDict"].Rows[0]["EngWord"]);
			ds.Tables["LangDict"].Rows[0]["LangWord"] = "vanakkam!";
			Assert.True(db.post(ds, EntryEnum.Update));
			// getWordByEnglisth reads the global language setting, so it must be set before the
			// lookup.
			Settings.generalSetting.lang = "TAM";
			Assert.Equal("vanakkam!", db.getWordByEnglisth(word));
		}

		[Fact]
		public void AWordIsTranslatedIntoTheUsersLanguageOnly()
		{
			string word = NewId("thanks");
			postWord(word, "TAM", "நன்றி");
			LangDictDB db = new LangDictDB();
			Settings.generalSetting.lang = "TAM";
			Assert.Equal("நன்றி", db.getWordByEnglisth(word));
			Settings.generalSetting.lang = "HIN";
			// There is no HIN entry for this word, so the lookup is expected to return an empty
			// string, not null.
			Assert.Equal("", db.getWordByEnglisth(word));
		}

		[Fact]
		public void LocationKindsAreSavedAndListed()
		{
			LocKindDB db = new LocKindDB();
			string name = NewId("Depot"), id = NewId("#LK"), other = NewId("#LK");
			// Both kinds go through Master, so each gets the log row its post needs; "MId" is
			// fixed so getentityproperty can be checked on the second kind.
			foreach (string[] k in new[] { new[] { id, name }, new[] { other, NewId("Shop") } })
			{
				KindDS ds = new KindDS();
				Master(ds, "locKind", "locKindId", k[0], "Name", k[1], "MId", "#MI7", "type", 2);
				Assert.True(db.post(ds, EntryEnum.New));
			}
			Assert.Equal(new[] { id }, Col(db.getKindListByCondi("Name = '" + name + "'"), "locKindId"));
			Assert.Equal("#MI7", db.getentityproperty(other).Tables[0].Rows[0]["MId"]);
			KindDS loaded = new KindDS();
			db.fillByID(loaded, id);
			Assert.Equal(name, loaded.Tables["locKind"].Rows[0]["Name"]);
		}

		private static string postMake(string name, int type, string parentId)
		{
			MakeMastDS ds = new MakeMastDS();
			string id = NewId("#MK");
			Master(ds, "MakeMast", "MakeMastId", id, "Name", name, "Type", type, "ParentId", parentId);
			Assert.True(new MakeMastDB().post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void MakesAreListedUnderTheirGroup()
		{
			MakeMastDB db = new MakeMastDB();
			// Groups are type 1 with no parent; makes are type 2 and refer to a group through
			// ParentId.
			string group = postMake(NewId("Tools"), 1, null), otherGroup = postMake(NewId("Paints"), 1, null);
			string name = NewId("Bosch"), a = postMake(name, 2, group), b = postMake(NewId("Akita"), 2, group), c = postMake(NewId("Asian"), 2, otherGroup);

			// getByParetnId has no fixed order, so OrderBy(x => x == b) sorts false before true
			// and puts a first whatever order the rows came in.
			Assert.Equal(new[] { a, b }, Col(db.getByParetnId(group), "MakeMastId").OrderBy(x => x == b));
			// The condition list is expected to return b before a in this exact order, unlike
			// getByParetnId.
			Assert.Equal(new[] { b, a }, Col(db.getMakeMastListByCondi("MakeMast.ParentId = '" + group + "'"), "MakeMastId"));
			string[] makes = Col(db.getMakeMastList(), "MakeMastId"), groups = Col(db.getMakeGroupList(), "MakeMastId");
			// The make list must contain type-2 rows and leave out groups, and the group list the
			// reverse.
			Assert.True(makes.Contains(c) && !makes.Contains(group) && groups.Contains(group) && !groups.Contains(a));
			Assert.Equal(a, db.getByName(name));
			DataRow prop = db.getentityproperty(a).Tables[0].Rows[0];
			Assert.Equal(group, prop["ParentId"]);
			// The lookup uses "type" while the row was posted with "Type"; DataRow name lookup
			// falls back to a case-insensitive match.
			Assert.Equal(2, prop["type"]);
			MakeMastDS loaded = new MakeMastDS();
			db.fillByID(loaded, c);
			Assert.Equal(otherGroup, loaded.Tables["MakeMast"].Rows[0]["ParentId"]);
		}

		/// <summary>
		/// The transaction number comes from TranDB.getTranNo(), so each narration carries its own
		/// TNO.
		/// </summary>
		private static string postNarration(string loc, string text, string vcTypeId)
		{
			NarrationMastDS ds = new NarrationMastDS();
			string id = NewId("#NR");
			AddRow(ds.Tables["NarrationMast"], "NarrationMastID", id, "LocId", loc, "NarrationU", text, "VcTypeId", vcTypeId, "TNO", TranDB.getTranNo(), "MID", "#MI1", "UN", "#U1");
			Assert.True(new NarrationMastDB().post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void NarrationsAreUniquePerLocationAndListedWithTheirVoucherGroup()
		{
			NarrationMastDB db = new NarrationMastDB();
			string grp = NewId("#VB"), loc = NewId("#L"), text = NewId("Being cash paid");
			// The Allmast row gives the voucher group grp the name "Payments", which the narration
			// list is expected to show.
			Insert("Allmast", "AllMastId", grp, "Name", "Payments", "type", 1);
			string a = postNarration(loc, text, grp), b = postNarration(loc, NewId("Being cash received"), "#ALL");
			// The same text at the same location must be rejected with "DUPLICATE".
			Exception e = Assert.ThrowsAny<Exception>(() => postNarration(loc, text, grp));
			Assert.Contains("DUPLICATE", e.Message);
			// The same text at a different location is accepted, so uniqueness is per location.
			string elsewhere = postNarration(NewId("#L"), text, "#ALL");

			DataSet list = db.getNarrationMastList("NarrationMast.LocId = '" + loc + "'");
			Assert.Equal(new[] { b, a }, Col(list, "NarrationMastID"));
			// "#ALL" has no Allmast row here, yet it is expected to list as "ALL".
			Assert.Equal(new[] { "ALL", "Payments" }, Col(list, "VctypeName"));
			// getNarration is expected to return the same two rows in the opposite order to
			// getNarrationMastList.
			Assert.Equal(new[] { a, b }, Col(db.getNarration("LocId = '" + loc + "'"), "NarrationMastID"));
			Assert.Equal(text, db.getentityproperty(elsewhere).Tables[0].Rows[0]["NarrationU"]);
			NarrationMastDS loaded = new NarrationMastDS();
			db.fillByID(loaded, a);
			loaded.Tables["NarrationMast"].Rows[0]["VcTypeId"] = "#ALL";
			Assert.True(db.post(loaded, EntryEnum.Update));
			Assert.Equal("#ALL", db.getentityproperty(a).Tables[0].Rows[0]["VcTypeId"]);
		}

		private static string postMask(string name, params string[] series)
		{
			NoMaskDS ds = new NoMaskDS();
			string id = NewId("#NK");
			// NoWidth 6 is read back after fillByID.
			Master(ds, "NoMask", "NoMaskId", id, "Name", name, "NoWidth", 6);
			foreach (string s in series)
				AddRow(ds.Tables["nomaskDet"], "NoMaskDetId", NewId("#ND"), "NomaskID", id, "NoMastId", s);
			Assert.True(new NoMaskDB().post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void NumberMasksAreSavedWithTheirLines()
		{
			NoMaskDB db = new NoMaskDB();
			// The first mask gets two lines and the second gets none.
			string id = postMask(NewId("Mask"), NewId("#NM"), NewId("#NM")), other = postMask(NewId("Mask"));
			NoMaskDS loaded = new NoMaskDS();
			db.fillByID(loaded, id);
			Assert.Equal(2, loaded.Tables["nomaskDet"].Rows.Count);
			Assert.Equal(6, loaded.Tables["NoMask"].Rows[0]["NoWidth"]);
			Assert.Equal(2, db.GetNoMaskDetByNoMaskID(id).Tables[0].Rows.Count);
			string[] masks = Col(db.getNoMaskList(), "NoMaskId");
			Assert.True(masks.Contains(id) && masks.Contains(other));
		}

		[Fact]
		public void NumberSeriesMapToTheirMask()
		{
			NoMaskDB db = new NoMaskDB();
			string s1 = NewId("#NM"), s2 = NewId("#NM");
			// The NoMast rows give each series an abbreviation, which NoMaskDependency is expected
			// to return in its Name column.
			Insert("NoMast", "NoMastId", s1, "Abrv", "SAL");
			Insert("NoMast", "NoMastId", s2, "Abrv", "PUR");
			string mask = postMask(NewId("Mask"), s1, s2);

			DataSet dep = db.NoMaskDependency(mask);
			// Joining id and name checks both columns together; OrderBy(x => x.StartsWith(s2))
			// puts s1 first, e.g. s1 + "SAL" before s2 + "PUR".
			Assert.Equal(new[] { s1 + "SAL", s2 + "PUR" }, Rows(dep).Select(r => r["NoMastId"] + "" + r["Name"]).OrderBy(x => x.StartsWith(s2)));
			Assert.Equal(mask, db.getNoMaskIDByNoMastID(s1));
			Assert.Equal(mask, db.getNoMaskIdByNoMastID(s2));
			// For an unknown series this method returns "", while its near-twin
			// getNoMaskIdByNoMastID returns "#NOMASK1"; the two methods differ only in that
			// fallback.
			Assert.Equal("", db.getNoMaskIDByNoMastID(NewId("#NM")));
			Assert.Equal("#NOMASK1", db.getNoMaskIdByNoMastID(NewId("#NM")));
		}

		private static string postPl(string name, int type, string entity, string parent, int intCode, string strCode, string nameK)
		{
			PlCodeMastDS ds = new PlCodeMastDS();
			string id = NewId("#PL");
			// IsAllow is always 1 here; the other columns come from the caller.
			Master(ds, "PLCodeMast", "PLCodeMastId", id, "PLCodeName", name, "Type", type, "PLEntityId", entity, "PLParentId", parent,
				"IntCode", intCode, "StrCode", strCode, "NameK", nameK, "IsAllow", 1);
			Assert.True(new PLCodeMastDB().post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void PickListCodesRejectADuplicateNameAndListByEntity()
		{
			PLCodeMastDB db = new PLCodeMastDB();
			string entity = NewId("#PE"), name = NewId("Widow");
			// The parent is type 1 with no parent of its own; the codes a and b are type 2 under
			// it.
			string parent = postPl(NewId("Status"), 1, entity, null, 0, null, null);
			string a = postPl(name, 2, entity, parent, 1, "W", null), b = postPl(NewId("Married"), 2, entity, parent, 2, "M", null);
			// Same name, entity and parent but a different IntCode and StrCode is still rejected,
			// with "DUPLICATE NAME".
			Exception e = Assert.ThrowsAny<Exception>(() => postPl(name, 2, entity, parent, 3, "X", null));
			Assert.Contains("DUPLICATE NAME", e.Message);

			string cond = "PLEntityId = '" + entity + "'";
			// Of the three rows for this entity, only the type-1 parent is expected from
			// getPLEntityList and getPlParentListByPlEntityID.
			Assert.Equal(new[] { parent }, Col(db.getPLEntityList(cond), "PLCodeMastId"));
			Assert.Equal(new[] { parent }, Col(db.getPlParentListByPlEntityID(entity), "PLCodeMastId"));
			// All three rows come back, in the exact order b, parent, a.
			Assert.Equal(new[] { b, parent, a }, Col(db.getPLCodeMastListByCondi(cond), "PLCodeMastId"));
			Assert.Equal(parent, db.getentityproperty(a).Tables[0].Rows[0]["PLParentId"]);
			PlCodeMastDS loaded = new PlCodeMastDS();
			db.fillByID(loaded, b);
			Assert.Equal("M", loaded.Tables["PLCodeMast"].Rows[0]["StrCode"]);
		}

		[Fact]
		public void PickListCodeValuesAreReadByEntityIdAndSalute()
		{
			PLCodeMastDB db = new PLCodeMastDB();
			string entity = NewId("#PE"), title = NewId("Shri");
			// Only a has a NameK value, so b tests the empty result of getNameKByCondi.
			string a = postPl(NewId("Low"), 2, entity, null, 1, "L", "குறைவு"), b = postPl(NewId("High"), 2, entity, null, 2, "H", null);
			// The salute row uses its own title as StrCode, under the entity "#SALUTE".
			postPl(title, 2, "#SALUTE", null, 0, title, null);

			DataTable codes = db.getPLCodeList("PLEntityId = '" + entity + "'", "IntCode").Tables["PLCode"];
			// With "IntCode" passed, b (code 2) is expected before a (code 1).
			Assert.Equal(new[] { "2", "1" }, codes.Rows.Cast<DataRow>().Select(r => r["IntCode"].ToString()));
			// Row 1 is therefore a; its name must match what getPlCodeNameByID returns for a.
			Assert.Equal(db.getPlCodeNameByID(a), codes.Rows[1]["PLCodeName"]);
			Assert.Equal("", db.getPlCodeNameByID(NewId("#PL")));
			Assert.Equal("குறைவு", db.getNameKByCondi("PLCodeMastId = '" + a + "'"));
			Assert.Equal("", db.getNameKByCondi("PLCodeMastId = '" + b + "'"));
			Assert.Equal(new[] { title }, Col(db.getSaluteByPLGrpCode("PLCodeMast.StrCode = '" + title + "' "), "PLCodeName"));
		}

		private static string postPin(string pin, string post, string district)
		{
			PinMastDS ds = new PinMastDS();
			string id = NewId("#PN");
			// Every pin gets the same PostK, which getEntityProperty is checked against.
			AddRow(ds.Tables["PinMast"], "PinMastId", id, "PinCode", pin, "Post", post, "PostK", "அஞ்சல்", "DistrictId", district, "TNo", TranDB.getTranNo());
			Assert.True(new PinMastDB().post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void PinCodesRejectADuplicatePostAndAreListed()
		{
			PinMastDB db = new PinMastDB();
			string post = NewId("Adyar"), a = postPin("600020", post, "#DI1"), b = postPin("600041", NewId("Thiruvanmiyur"), "#DI2");
			// A different pin code with the same post and district is rejected. The text
			// "DUPLICATE POST" is on the inner exception of DALException, not on the wrapper.
			DALException e = Assert.Throws<DALException>(() => postPin("600021", post, "#DI1"));
			Assert.Contains("DUPLICATE POST", e.InnerException.Message);

			// Both ids are asked for, and the expected order is b then a.
			Assert.Equal(new[] { b, a }, Col(db.getPinMastList("PinMastID IN ('" + a + "', '" + b + "')"), "PinMastID"));
			Assert.Contains(a, Col(db.getPinAndPostList(), "PinMastID"));
			Assert.Equal("600041", db.getByPinMastID(b).Tables[0].Rows[0]["PinCode"]);
			Assert.Equal("அஞ்சல்", db.getEntityProperty(a).Tables[0].Rows[0]["PostK"]);
			Assert.Equal("#DI2", db.getDistrictIDByPinMastID(b));
			// An unknown pin id gives "" for the district.
			Assert.Equal("", db.getDistrictIDByPinMastID(NewId("#PN")));
			PinMastDS loaded = new PinMastDS();
			db.fillByID(loaded, a);
			Assert.Equal(post, loaded.Tables["PinMast"].Rows[0]["Post"]);
		}

		[Fact]
		public void RacksAreSavedAndFoundByName()
		{
			RackDB db = new RackDB();
			string name = NewId("A1"), id = NewId("#RK"), other = NewId("#RK");
			foreach (string[] r in new[] { new[] { id, name }, new[] { other, NewId("B2") } })
			{
				RackDS ds = new RackDS();
				Master(ds, "Rack", "RackId", r[0], "Name", r[1], "MId", "#MI9", "Type", 2);
				Assert.True(db.post(ds, EntryEnum.New));
			}
			// An unknown rack name is expected to give "", not null.
			Assert.Equal(id, db.getRackIDByRackName(name));
			Assert.Equal("", db.getRackIDByRackName(NewId("Z")));
			// The condition uses lowercase "rackid"; the result is expected in posting order.
			Assert.Equal(new[] { id, other }, Col(db.getRackListByCondi("rackid IN ('" + id + "', '" + other + "')"), "rackid"));
			Assert.Equal("#MI9", db.getentityproperty(other).Tables[0].Rows[0]["MId"]);
			RackDS loaded = new RackDS();
			db.fillByID(loaded, other);
			Assert.Equal(1, loaded.Tables["Rack"].Rows.Count);
		}

		[Fact]
		public void TemplePartiesAreSavedWithAddressesAndFoundByNumber()
		{
			TemplePartyMastDB db = new TemplePartyMastDB();
			string v1 = NewId("#PM"), v2 = NewId("#PM");
			// Each Village row maps a PlaceMastId to a place name, which getPlaceByPartyId is
			// expected to return.
			Insert("Village", "villageId", NewId("#VI"), "PlaceMastId", v1, "PlaceName", "Mylapore");
			Insert("Village", "villageId", NewId("#VI"), "PlaceMastId", v2, "PlaceName", "Triplicane");
			string no = NewId("P"), id = NewId("#PT");
			foreach (string[] p in new[] { new[] { id, no }, new[] { NewId("#PT"), NewId("P") } })
			{
				TemplePartyMastDS ds = new TemplePartyMastDS();
				// The party row goes into the typed PartyMastTemple table, followed by two address
				// rows linking it to both places.
				AddRow(ds.PartyMastTemple, "PartyMastTempleId", p[0], "PartyNo", p[1], "Name", "Devotee " + p[1]);
				AddRow(ds.Tables["addresstemple"], "AddressTempleId", NewId("#AT"), "PartyMastId", p[0], "PlaceMastId", v1);
				AddRow(ds.Tables["addresstemple"], "AddressTempleId", NewId("#AT"), "PartyMastId", p[0], "PlaceMastId", v2);
				Assert.True(db.post(ds, EntryEnum.New));
			}
			Assert.Equal(new[] { id }, Col(db.partyListByCondi("PartyNo = '" + no + "'"), "PartyMastTempleId"));
			Assert.Equal(id, db.getByPartyNo(no));
			// The place order is not fixed, so the names are sorted before they are compared.
			Assert.Equal(new[] { "Mylapore", "Triplicane" }, Col(db.getPlaceByPartyId(id), "PlaceName").OrderBy(x => x));
			TemplePartyMastDS loaded = new TemplePartyMastDS();
			db.fillByID(loaded, id);
			// No TranNo was set when posting, so a non-empty value after loading shows that the
			// post fills it in.
			Assert.NotEqual("", loaded.PartyMastTemple.Rows[0]["TranNo"].ToString());
			Assert.Equal(2, loaded.Tables["addresstemple"].Rows.Count);
		}

		[Fact]
		public void MasterPostsWithoutALogRowFailAndSaveNothing()
		{
			// One id serves as both key and name for every entity, so each lookup below can search
			// for it.
			string id = NewId("#X");
			ItvatGrpDS vat = new ItvatGrpDS();
			// Rows are added with AddRow rather than Master, so none of these datasets gets a log
			// row.
			AddRow(vat.Tables["ItvatGrp"], "ItVatGrpId", id, "Name", id);
			KindDS kind = new KindDS();
			AddRow(kind.Tables["locKind"], "locKindId", id, "Name", id);
			MakeMastDS make = new MakeMastDS();
			AddRow(make.Tables["MakeMast"], "MakeMastId", id, "Name", id, "Type", 2);
			RackDS rack = new RackDS();
			AddRow(rack.Tables["Rack"], "RackId", id, "Name", id, "Type", 2);
			NoMaskDS mask = new NoMaskDS();
			AddRow(mask.Tables["NoMask"], "NoMaskId", id, "Name", id);
			Action[] posts = { () => new ItVatGrpDB().post(vat, EntryEnum.New), () => new LocKindDB().post(kind, EntryEnum.New),
				() => new MakeMastDB().post(make, EntryEnum.New), () => new RackDB().post(rack, EntryEnum.New), () => new NoMaskDB().post(mask, EntryEnum.New) };
			foreach (Action post in posts)
				Assert.Contains("[Updatefailure]", Assert.Throws<DALException>(post).Message);
			// For VAT groups and makes, a name that is not found is expected to give null, while
			// racks give "".
			Assert.Null(new ItVatGrpDB().getByName(id));
			Assert.Empty(new LocKindDB().getKindListByCondi("Name = '" + id + "'").Tables[0].Rows);
			Assert.Null(new MakeMastDB().getByName(id));
			Assert.Equal("", new RackDB().getRackIDByRackName(id));
			Assert.DoesNotContain(id, Col(new NoMaskDB().getNoMaskList(), "NoMaskId"));
		}
	}
}
