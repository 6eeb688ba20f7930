/*
 * Tests for master-data classes that share the MasterDbTest helpers: group posting, permission
 * targets, authorisation queues, the back log, config categories, favourites and report account
 * links. PostGroup posts an Allmast row together with a LogMast row, and that log row records the
 * user and menu. The authorisation and back-log tests then read those log entries back. NewUser
 * stores the user in Settings, and PostGroup copies it from there, so a test that checks the
 * logged user calls NewUser before posting. Each test makes its own ids with NewId, and its
 * conditions pick out only those rows.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	/// <summary>Menus, users and groups that the tests of masters build on.</summary>
	public abstract class MasterDbTest : DbTest
	{
		protected static string NewMenu(string softwareId = "#S1")
		{
			string id = NewId("#MI");
			// The "Menu " and "frm" forms of the id are what the authorisation and back-log lists
			// are expected to return as MenuName and FormId.
			Insert("MenuItem", "MenuItemID", id, "MenuName", "Menu " + id, "FormID", "frm" + id, "ParentID", "#MH1", "AuthenticationModule", "Masters", "SoftwareId", softwareId);
			return id;
		}

		/// <summary>A user who then logs in.</summary>
		protected static string NewUser()
		{
			string id = NewId("#AU");
			Insert("AppUser", "AppUserId", id, "AppUserName", "User " + id);
			// Later PostGroup calls copy this value into the log row's UN column.
			Settings.userInfo.userId = id;
			return id;
		}

		/// <summary>
		/// type 1 is an ordinary group; type 2 is also used below, for bill types and for
		/// permission targets.
		/// </summary>
		protected static string PostGroup(string name, string menu = null, int type = 1, string parent = null, string entity = null, string code = null)
		{
			AllmastDS ds = new AllmastDS();
			string id = NewId("#AM");
			AddRow(ds.Tables["Allmast"], "AllMastId", id, "Name", name, "type", type, "AllParentId", parent, "EntityId", entity, "AllGrpCode", code);
			// The log row ties the post to the current user and to the menu.
			// AGroupPostedWithoutItsLogRowFailsAndSavesNothing shows that a group posted without
			// it fails.
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id, "UN", Settings.userInfo.userId, "MID", menu);
			Assert.True(new AllmastGroupDB().post(ds, EntryEnum.New));
			return id;
		}
	}

	public class AllmastGroupTests : MasterDbTest
	{
		private readonly AllmastGroupDB groupDB = new AllmastGroupDB();

		[Fact]
		public void NewGroupsGetATranNoAndAreListedUnderTheirParentAndEntity()
		{
			// NewId with a name as prefix keeps the names unique while keeping "Alpha…" ahead of
			// "Beta…" in name order.
			string parent = NewId("#AP"), entity = NewId("#EN"), a = NewId("Beta"), b = NewId("Alpha");
			string idA = PostGroup(a, null, 1, parent, entity), idB = PostGroup(b, null, 1, parent, entity);

			AllmastDS loaded = new AllmastDS();
			groupDB.fillByID(loaded, idA);
			Assert.Equal(a, loaded.Tables["Allmast"].Rows[0]["Name"]);
			// TNo is never set on the row, so a non-empty value is one that post assigned.
			Assert.NotEqual("", loaded.Tables["Allmast"].Rows[0]["TNo"].ToString());
			Assert.Equal(new[] { b, a }, Col(groupDB.getByCondi("Allmast.AllParentId = '" + parent + "'"), "Name"));
			Assert.Equal(2, groupDB.getByParentID(parent).Tables[0].Rows.Count);
			Assert.Equal(2, groupDB.getByEntityID(entity).Tables[0].Rows.Count);
			Assert.Contains(idB, Col(groupDB.getAllGroupList(0), "AllMastId"));
			Assert.Equal(idA, groupDB.getByName(a, entity));
			// An empty entity still finds the group by its name alone.
			Assert.Equal(idA, groupDB.getByName(a, string.Empty));
			Assert.Equal(b, groupDB.getGroupNameByID(idB));
			DataRow prop = groupDB.getentityproperty(idB).Tables[0].Rows[0];
			Assert.Equal(parent, prop["AllParentId"]);
			Assert.Equal(entity, prop["EntityId"]);
		}

		[Fact]
		public void GroupListsLeaveOutBillTypesAndRemovedRows()
		{
			string parent = NewId("#AP"), name = NewId("Kept");
			string kept = PostGroup(name, null, 1, parent);
			PostGroup(NewId("BillType"), null, 2, parent);
			AllmastDS ds = new AllmastDS();
			string removed = NewId("#AM");
			// This row has the same name as the kept group but carries R 1, so the lookups below
			// must ignore it.
			AddRow(ds.Tables["Allmast"], "AllMastId", removed, "Name", name, "type", 1, "AllParentId", parent, "R", 1);
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", removed);
			// The result of this post is not checked; the test only needs the removed row to be
			// excluded.
			groupDB.post(ds, EntryEnum.New);

			// Only the type 1 group is listed; the type 2 group and the removed row are not.
			Assert.Equal(new[] { name }, Col(groupDB.getByParentID(parent), "Name"));
			Assert.Equal(kept, groupDB.getByName(name, string.Empty));
			// An unknown name gives null.
			Assert.Null(groupDB.getByName(NewId("none"), string.Empty));
		}

		[Fact]
		public void AGroupPostedWithoutItsLogRowFailsAndSavesNothing()
		{
			AllmastDS ds = new AllmastDS();
			string id = NewId("#AM");
			AddRow(ds.Tables["Allmast"], "AllMastId", id, "Name", "x", "type", 1);
			// Posting without a LogMast row throws a DALException with "[Updatefailure]", and
			// nothing is saved, so the name lookup then returns an empty string.
			DALException e = Assert.Throws<DALException>(() => groupDB.post(ds, EntryEnum.New));
			Assert.Contains("[Updatefailure]", e.Message);
			Assert.Equal(string.Empty, groupDB.getGroupNameByID(id));
		}

		[Fact]
		public void BillGroupsAreTheGroupsOfTheCodeByName()
		{
			string code = NewId("#GC"), a = NewId("Sales"), b = NewId("Purchase");
			string idA = PostGroup(a, null, 1, null, null, code), idB = PostGroup(b, null, 1, null, null, code);
			DataSet groups = groupDB.getBillGroups("Allgrpcode = '" + code + "'");
			// The groups of a code come back in name order, so "Purchase…" comes before "Sales…".
			Assert.Equal(new[] { idB, idA }, Col(groups, "AllMastId"));
			Assert.Equal(new[] { b, a }, Col(groups, "Name"));
		}
	}

	public class AllPermissionTests : MasterDbTest
	{
		private readonly AllPermissionDB permissionDB = new AllPermissionDB();

		[Fact]
		public void PermissionTargetsAreTheEntitiesOfLiveMastersAndTheirNames()
		{
			string entity = NewId("#EN"), entityName = NewId("Ent"), act = NewId("#AA"), a = NewId("Bank"), b = NewId("Cash");
			Insert("Entity", "EntityID", entity, "Name", entityName, "SoftwareIdList", "#S1,#S2");
			Insert("AllAct", "AllActId", act, "Name", "Act " + act);
			string idA = PostGroup(a, null, 2, null, entity), idB = PostGroup(b, null, 2, null, entity);

			// The third argument selects what is listed: "allact" returns the entity behind the
			// matching masters, and "allmast" returns the masters themselves. The entity id is
			// compared ignoring case.
			DataSet acts = permissionDB.getAllPermissionAct("AllMast", "EntityId = '" + entity + "'", "allact");
			Assert.Equal(new[] { entityName }, Col(acts, "Name"));
			Assert.Equal(entity, acts.Tables[0].Rows[0]["EntityId"].ToString(), true);
			// The condition can also name Entity columns such as SoftwareIdList.
			Assert.Single(permissionDB.getAllPermissionAct("AllMast", "Name = '" + entityName + "' and SoftwareIdList like '%#S2%'", "allact").Tables[0].Rows);
			Assert.Equal(new[] { idA, idB }, Col(permissionDB.getAllPermissionAct("AllMast", "EntityId = '" + entity + "'", "allmast"), "AllMastId"));
			Assert.Equal(new[] { idB }, Col(permissionDB.getAllPermissionAct("AllMast", "Name = '" + b + "'", "allmast"), "AllMastId"));
			Assert.Equal("Act " + act, permissionDB.getNameByAllActId(act));
			Assert.Equal(a, permissionDB.getNameByAllMastId(idA));
			// An unknown master id gives null.
			Assert.Null(permissionDB.getNameByAllMastId(NewId("#none")));
		}
	}

	public class AuthenticationTests : MasterDbTest
	{
		private readonly AuthenticationLstDB authenDB = new AuthenticationLstDB();

		[Fact]
		public void ASavedGroupWaitsForAuthorisationUntilItIsAnswered()
		{
			// NewUser comes first, so that the group's log row records this user.
			string user = NewUser(), menu = NewMenu(), name = NewId("Group");
			string id = PostGroup(name, menu);

			// A new group appears in the pending list with its name as LogDesc, along with the
			// menu name, the user and the form of its log row.
			DataRow row = Rows(authenDB.getAuthenMastlst("FactTableId = '" + id + "'")).Single();
			Assert.Equal(name, row["LogDesc"]);
			Assert.Equal("Menu " + menu, row["MenuName"]);
			Assert.Equal(user, row["un"]);
			Assert.Equal("frm" + menu, row["FormId"]);
			Assert.Equal(name, authenDB.getAuthenMastlstForAllMaster("AuthenMast.FactTableId = '" + id + "'").Tables[0].Rows[0]["Name"]);

			string answer = NewId("#LD");
			// Once an AuthenDet row answers the log entry, the group leaves the pending list and
			// the answer appears in the answer list.
			Insert("AuthenDet", "LogDetId", answer, "LogMastId", row["LogMastId"], "FactTableId", id, "Response", "OK", "Name", user);
			Assert.Empty(authenDB.getAuthenMastlst("FactTableId = '" + id + "'").Tables[0].Rows);
			Assert.Contains(answer, Col(authenDB.getAuthenDetlst(), "LogDetId"));
		}

		[Fact]
		public void EachQueueShowsTheChangesOfItsKindOfMaster()
		{
			string menu = NewMenu(), tNo = NewId("#T"), sub = NewId("#AS"), party = NewId("#PM");
			// The sub-account and party get their log rows inserted by hand below. The group and
			// the unit get theirs through their own posts.
			Insert("AcSub", "AcMastId", sub, "Name", "Sub " + sub, "AcParentId", "#AC1", "TNo", tNo, "vcno", 7);
			Insert("PartyMast", "PartyMastId", party, "Name", "Party " + party, "PartyNo", "P7", "TNo", tNo);
			foreach (string fact in new[] { sub, party })
				Insert("LogMast", "LogMastId", NewId("#LG"), "FactTableId", fact, "TNo", tNo, "MID", menu, "EDT", DateTime.Now);
			string group = PostGroup(NewId("Group"), menu);
			UnitDS unit = new UnitDS();
			string unitId = NewId("#UN");
			AddRow(unit.Tables["Unit"], "UnitId", unitId, "UnitName", NewId("Box"), "UnitTypeId", "#S1", "ConvQty", 1m);
			AddRow(unit.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", unitId, "MID", menu);
			Assert.True(new UnitDB().post(unit, EntryEnum.New));
			string all = "AuthenMast.FactTableId IN ('" + sub + "','" + party + "','" + group + "','" + unitId + "')";

			// Each queue picks only its own kind of master out of the four ids. The sub-account
			// queue shows vcno 7 as ShortNo, and the party queue shows PartyNo as ShortNo.
			DataRow s = Rows(authenDB.getAuthenMastlstByAcSuperId(all)).Single();
			Assert.Equal("Sub " + sub, s["Name"]);
			Assert.Equal(7, s["ShortNo"]);
			Assert.Equal(new[] { sub }, Col(authenDB.getAuthenMastlstForOtherSubMaster(all), "FactTableId"));
			Assert.Equal(new[] { "P7" }, Col(authenDB.getAuthenMastlstForPartyMaster(all), "ShortNo"));
			Assert.Equal(new[] { group }, Col(authenDB.getAuthenMastlstForAllMaster(all), "FactTableId"));
			Assert.Equal(new[] { unitId }, Col(authenDB.getAuthenMastlstForOtherMaster(all), "FactTableId"));
		}

		[Fact]
		public void BillsWaitForAuthorisationUntilAnAnswerGivesThemAUCID()
		{
			// The bill type is a type 2 group, and its name is expected back as VcTypeSubName.
			string menu = NewMenu(), user = NewUser(), loc = NewId("#L"), typeName = NewId("Receipt"), type = PostGroup(typeName, null, 2);
			string[] bills = { NewId("#BM"), NewId("#BM") };
			for (int i = 0; i < 2; i++)
			{
				// The second bill's EDT is one minute later, and the list puts it first.
				Insert("Billmast", "BillmastId", bills[i], "BillNo", "R" + i, "Dt", new DateTime(2026, 4, 1), "EDT", DateTime.Now.AddMinutes(i), "LocId", loc, "mid", menu, "TotCr", 100m + i, "VcTypeSubId", type);
				Insert("LogMast", "LogMastId", NewId("#LG"), "FactTableId", bills[i], "UN", user, "EDT", DateTime.Now);
			}

			DataSet list = authenDB.getAcAuthenMastlst("AuthenBillMast.LocId = '" + loc + "'");
			Assert.Equal(new[] { bills[1], bills[0] }, Col(list, "BillmastId"));
			// Rows[1] is therefore the first bill, with TotCr 100.
			DataRow first = list.Tables[0].Rows[1];
			Assert.Equal(100m, first["TotCr"]);
			Assert.Equal(user, first["un"]);
			Assert.Equal("Menu " + menu, first["MenuName"]);
			Assert.Equal(typeName, first["VcTypeSubName"]);
			Assert.Equal(2, authenDB.getTotAcAuthenMast("LocId = '" + loc + "'"));

			// Answering the first bill lowers the count for this location from 2 to 1; a fresh
			// location counts 0.
			Insert("AuthenDet", "LogDetId", NewId("#LD"), "FactTableId", bills[0], "Response", "OK");
			Assert.Equal(1, authenDB.getTotAcAuthenMast("LocId = '" + loc + "'"));
			Assert.Equal(0, authenDB.getTotAcAuthenMast("LocId = '" + NewId("#L") + "'"));
		}

		[Fact]
		public void TheUndoLogListsTheNewestFirstWithItsMenu()
		{
			string menu = NewMenu(), fact = NewId("#F");
			for (int i = 0; i < 2; i++)
				Insert("UndoRule", "UndoRuleId", NewId("#UR"), "FactID", fact, "edt", new DateTime(2026, 5, 1 + i), "mid", menu, "FactMid", menu, "Reason", "reason " + i, "UN", "#U1", "xmlDS", "<x/>");
			DataSet undo = authenDB.getUndoRulelst("UndoRule.FactID = '" + fact + "'");
			Assert.Equal(new[] { "reason 1", "reason 0" }, Col(undo, "Reason"));
			Assert.Equal("Menu " + menu, undo.Tables[0].Rows[0]["MenuName"]);
		}
	}

	public class BackLogTests : MasterDbTest
	{
		private readonly BackLogDB backLogDB = new BackLogDB();

		[Fact]
		public void AnEditedGroupLeavesItsOldStateInTheBackLog()
		{
			string user = NewUser(), menu = NewMenu(), name = NewId("Old");
			string id = PostGroup(name, menu);
			// A newly posted group has no back-log row yet; the first row appears with the update
			// below.
			Assert.Empty(backLogDB.getBackLogLstByCondi("BackLog.FactId = '" + id + "'").Tables[0].Rows);

			AllmastDS ds = new AllmastDS();
			new AllmastGroupDB().fillByID(ds, id);
			// A fresh LogMast row goes with the update, and the back log takes its user and menu
			// from it.
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id, "UN", user, "MID", menu);
			ds.Tables["Allmast"].Rows[0]["Name"] = NewId("New");
			Assert.True(new AllmastGroupDB().post(ds, EntryEnum.Update));

			DataRow log = Rows(backLogDB.getBackLogLstByCondi("BackLog.FactId = '" + id + "'")).Single();
			Assert.Equal("Menu " + menu, log["MenuName"]);
			Assert.Equal("User " + user, log["AppUserName"]);
			// IdLogDesc is the table name followed by the id.
			Assert.Equal("Allmast" + id, log["IdLogDesc"]);
			// xmlDs keeps the state before the edit, so it still contains the old name.
			Assert.Contains(name, log["xmlDs"].ToString());
			Assert.Contains(log["BackLogId"].ToString(), Col(backLogDB.getBackLogList(), "BackLogId"));
			// The condition works with both the qualified and the bare column name.
			foreach (string column in new[] { "BackLog.BackLogId", "BackLogId" })
				Assert.Equal(new[] { log["BackLogId"].ToString() }, Col(backLogDB.getBackLogLstByCondi(column + " = '" + log["BackLogId"] + "'"), "BackLogId"));
		}

		[Fact]
		public void AFaultyConditionGivesNull()
		{
			// A condition naming a column that does not exist gives null instead of an exception.
			Assert.Null(backLogDB.getBackLogLstByCondi("NoSuchColumn = 1"));
		}
	}

	public class ConfigCatTests : MasterDbTest
	{
		private readonly ConfigCatDB configCatDB = new ConfigCatDB();

		/// <summary>
		/// The optional id lets a test post a second category under an id that already exists.
		/// </summary>
		private string post(string name, string parent, string id = null)
		{
			ConfigCategoryDS ds = new ConfigCategoryDS();
			id = id ?? NewId("#CC");
			AddRow(ds.Tables["ConfigCategory"], "ConfigCategoryId", id, "Name", name, "ParentId", parent, "Type", 2);
			Assert.True(configCatDB.post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void NewCategoriesGetATranNoAndAreListedUnderTheirParent()
		{
			string parent = NewId("#CP"), a = NewId("Print"), b = NewId("Tax");
			string idA = post(a, parent), idB = post(b, parent);

			ConfigCategoryDS loaded = new ConfigCategoryDS();
			configCatDB.fillByID(loaded, idB);
			Assert.Equal(b, loaded.Tables["ConfigCategory"].Rows[0]["Name"]);
			// TNo is never set on the row, so a non-empty value is one that post assigned.
			Assert.NotEqual("", loaded.Tables["ConfigCategory"].Rows[0]["TNo"].ToString());
			Assert.Equal(new[] { idA, idB }, Col(configCatDB.getByParentID(parent), "ConfigCategoryId").OrderBy(x => x == idB));
			// The same parent with a second argument of 1 returns no rows here.
			Assert.Empty(configCatDB.getByParentID(parent, 1).Tables[0].Rows);
			Assert.Equal(new[] { idA }, Col(configCatDB.getListByCondi("ConfigCategory.Name = '" + a + "'"), "ConfigCategoryId"));
			// Posting again under an existing id throws a DALException.
			Assert.Throws<DALException>(() => post(a, parent, idA));
		}

		[Fact]
		public void AnEditedCategoryIsSavedAndItsOldStateKept()
		{
			string parent = NewId("#CP"), name = NewId("Old");
			string id = post(name, parent);
			ConfigCategoryDS ds = new ConfigCategoryDS();
			configCatDB.fillByID(ds, id);
			string renamed = NewId("New");
			ds.Tables["ConfigCategory"].Rows[0]["Name"] = renamed;
			Assert.True(configCatDB.post(ds, EntryEnum.Update));

			Assert.Equal(new[] { renamed }, Col(configCatDB.getByParentID(parent), "Name"));
			// This update carried no LogMast row, yet a BackLog row holding the old name is still
			// expected.
			DataSet kept = new DALHelper().excuteAnySqlCommandString("SELECT xmlDs FROM ERP_P.dbo.BackLog WHERE FactId = '" + id + "'");
			Assert.Contains(name, Col(kept, "xmlDs").Single());
		}
	}

	public class FavoriteTests : MasterDbTest
	{
		private readonly FavoriteDB favoriteDB = new FavoriteDB();

		[Fact]
		public void AUsersFavouritesAreSavedInOrderAndRemoved()
		{
			// Two menus belong to software #S8 and one to #S9, so the #S8 list must leave out
			// other.
			string user = NewUser(), first = NewMenu("#S8"), second = NewMenu("#S8"), other = NewMenu("#S9");
			// Filling a new DataSet for the user gives it the Favorite table that the new rows are
			// added to.
			DataSet ds = favoriteDB.fillByID(new DataSet(), user);
			string[] ids = { NewId("#FV"), NewId("#FV"), NewId("#FV") };
			AddRow(ds.Tables["Favorite"], "FavoriteId", ids[0], "AppUserId", user, "MenuItemId", second, "Printorder", 2, "R", 0, "T", 0);
			AddRow(ds.Tables["Favorite"], "FavoriteId", ids[1], "AppUserId", user, "MenuItemId", first, "Printorder", 1, "R", 0, "T", 0);
			AddRow(ds.Tables["Favorite"], "FavoriteId", ids[2], "AppUserId", user, "MenuItemId", other, "Printorder", 3, "R", 0, "T", 0);
			Assert.True(favoriteDB.post(ds, EntryEnum.New));

			// Printorder 1 comes before 2, even though the rows were added in the opposite order.
			Assert.Equal(new[] { first, second }, Col(favoriteDB.getFavoriteByappUserID(user, "#S8"), "MenuItemId"));
			Assert.Equal(ids[0], favoriteDB.getFavoriteMenuIsExist(second, user));
			Assert.Equal(ids[1], favoriteDB.getByMenuItemId(first));

			DataSet edit = favoriteDB.fillByID(new DataSet(), user);
			Assert.Equal(3, edit.Tables["Favorite"].Rows.Count);
			// A deleted row posted as an Update is removed. Afterwards the existence check gives
			// an empty string and the menu lookup gives null.
			edit.Tables["Favorite"].Rows.Cast<DataRow>().Single(r => (string)r["FavoriteId"] == ids[0]).Delete();
			Assert.True(favoriteDB.post(edit, EntryEnum.Update));
			Assert.Equal(string.Empty, favoriteDB.getFavoriteMenuIsExist(second, user));
			Assert.Null(favoriteDB.getByMenuItemId(second));

			// the first loaded row removed too
			DataSet rest = favoriteDB.fillByID(new DataSet(), user);
			// Only ids[2] remains afterwards, so the first row loaded here was ids[1].
			rest.Tables["Favorite"].Rows[0].Delete();
			Assert.True(favoriteDB.post(rest, EntryEnum.Update));
			Assert.Equal(new[] { ids[2] }, Col(favoriteDB.fillByID(new DataSet(), user), "FavoriteId"));
		}
	}

	public class RepAcLinkTests : MasterDbTest
	{
		private readonly RepAcLinkDB repAcLinkDB = new RepAcLinkDB();

		/// <summary>
		/// Posts one link with a detail row for each head given; a link may have no heads at all.
		/// </summary>
		private string post(string acMast, string name, int order, params string[] heads)
		{
			RepAcLinkDS ds = new RepAcLinkDS();
			string id = NewId("#RL");
			AddRow(ds.Tables["RepAcLink"], "RepAcLinkID", id, "AcMastID", acMast, "DispName", name, "PrintOrder", order);
			foreach (string head in heads)
				AddRow(ds.Tables["RepAcLinkDet"], "RepAcLinkDetID", NewId("#RD"), "RepAcLinkID", id, "AcMastID", acMast, "AcHeadID", head);
			Assert.True(repAcLinkDB.post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void LinksAreSavedWithTheirHeadsAndListedInPrintOrder()
		{
			string acMast = NewId("#AC"), head = NewId("#AH");
			// The link with PrintOrder 2 is posted before the one with PrintOrder 1, so the list
			// order below must come from PrintOrder.
			string second = post(acMast, "Capital", 2, head, NewId("#AH")), first = post(acMast, "Assets", 1);

			RepAcLinkDS loaded = new RepAcLinkDS();
			repAcLinkDB.fillByID(loaded, second);
			Assert.Equal("Capital", loaded.Tables["RepAcLink"].Rows[0]["DispName"]);
			Assert.Equal(2, loaded.Tables["RepAcLinkDet"].Rows.Count);
			Assert.Equal(new[] { first, second }, Col(repAcLinkDB.getRepAcLinkList(acMast), "RepAcLinkID"));
			Assert.Equal(new[] { "Assets", "Capital" }, Col(repAcLinkDB.getDispNameListByAcMastID(acMast), "DispName"));
			// The single-id lookup returns the PrintOrder 1 link. getFactTableIDbyAcMastID may
			// return either link.
			Assert.Equal(first, repAcLinkDB.getRepAcLinkIDByAcMastID(acMast));
			Assert.Contains(repAcLinkDB.getFactTableIDbyAcMastID(acMast), new[] { first, second });
			string det = loaded.Tables["RepAcLinkDet"].Rows.Cast<DataRow>().Single(r => (string)r["AcHeadID"] == head)["RepAcLinkDetID"].ToString();
			// The detail id is found by the pair of account and head; an unknown head or account
			// gives an empty string.
			Assert.Equal(det, repAcLinkDB.getIDbyAcMastID(acMast, head));
			Assert.Equal(string.Empty, repAcLinkDB.getIDbyAcMastID(acMast, NewId("#AH")));
			Assert.Equal(string.Empty, repAcLinkDB.getFactTableIDbyAcMastID(NewId("#AC")));
		}

		[Fact]
		public void ThePrintOrderIsSavedOnlyForAnEdit()
		{
			string acMast = NewId("#AC");
			string a = post(acMast, "A", 1), b = post(acMast, "B", 2);
			RepAcLinkDS ds = new RepAcLinkDS();
			repAcLinkDB.fillByID(ds, a);
			// Both links are loaded into one dataset, and Rows.Find locates a by its key.
			repAcLinkDB.fillByID(ds, b);
			ds.Tables["RepAcLink"].Rows.Find(a)["PrintOrder"] = 3;

			// postOrder with New leaves the saved order unchanged; only with Update does a's new
			// PrintOrder of 3 move it after b.
			repAcLinkDB.postOrder(ds, EntryEnum.New);
			Assert.Equal(new[] { a, b }, Col(repAcLinkDB.getRepAcLinkList(acMast), "RepAcLinkID"));
			repAcLinkDB.postOrder(ds, EntryEnum.Update);
			Assert.Equal(new[] { b, a }, Col(repAcLinkDB.getRepAcLinkList(acMast), "RepAcLinkID"));
		}
	}
}
