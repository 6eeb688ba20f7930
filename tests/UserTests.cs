/*
 * Integration tests for UserDB against a live database, each inserting its own users, menus, roles
 * and masters and then checking what the data layer reads back. PostUser builds a UserDS the way
 * the user form does and saves it as new, and editable reloads a saved user so it can be posted
 * again as an update. Permission reads depend on Settings.userInfo.userId, so that test sets the
 * current user before each group of checks.
 */
using System;
using System.Data;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class UserTests : DbTest
	{
		/// <summary>
		/// Every posted user gets this password, and the login test authenticates with it.
		/// </summary>
		private const string Pwd = "S3cret";
		/// <summary>
		/// Empty location list for users posted with no entry or view locations.
		/// </summary>
		private static readonly string[] None = new string[0];
		private readonly UserDB userDB = new UserDB();

		/// <summary>Posts a user as the user form does: all locations, not all sections, a secure password.</summary>
		internal static string PostUser(string name, int selectedEntry, int selectedView, string[] entryLocs, string[] viewLocs, params string[] roles)
		{
			UserDS ds = new UserDS();
			string id = NewId("#AU");
			// These flags and mid are read back elsewhere: mid by getentityproperty, SecurePwd by
			// getIsSecurePwd, and the four scope flags by ScopeFlagsAreReadAsNumbers.
			AddRow(ds.Tables["AppUser"], "AppUserId", id, "AppUserName", name, "PassWord", Pwd, "IsAllLoc", 1, "IsAllSec", 0, "IsInActive", 0,
				"IsSelectedEntry", selectedEntry, "IsSelectedView", selectedView, "SecurePwd", 1, "mid", "#B1");
			foreach (string l in entryLocs) AddRow(ds.Tables["UserLS"], "UserLSId", NewId("#UL"), "AppUserID", id, "LocSecID", l);
			foreach (string l in viewLocs) AddRow(ds.Tables["UserLSView"], "UserLSViewId", NewId("#UV"), "AppUserID", id, "LocSecID", l);
			foreach (string r in roles) AddRow(ds.Tables["UserRole"], "UserRoleID", NewId("#UR"), "AppUserID", id, "RolemastID", r);
			// Every post in these tests, new or update, carries a LogMast row whose FactTableId is
			// the user id.
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			Assert.True(new UserDB().post(ds, EntryEnum.New));
			return id;
		}

		/// <summary>
		/// Reloads the saved user and adds a fresh LogMast row so the set can be posted with
		/// EntryEnum.Update.
		/// </summary>
		private static UserDS editable(string id)
		{
			UserDS ds = new UserDS();
			new UserDB().fillByID(ds, id);
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			return ds;
		}

		[Fact]
		public void UserIsSavedWithRightsAndRolesThenEditedUnderItsOwnName()
		{
			string name = NewId("Anu");
			string id = PostUser(name, 1, 0, new[] { "#L1", "#L2" }, None, "#ADMINROLE");
			UserDS ds = editable(id);
			Assert.Equal(name, ds.Tables["AppUser"].Rows[0]["AppUserName"]);
			Assert.Equal(2, ds.Tables["UserLS"].Rows.Count);
			Assert.Single(ds.Tables["UserRole"].Rows);
			Assert.Equal(id, userDB.getByUserName(name));
			Assert.Equal("#B1", userDB.getentityproperty(id).Tables[0].Rows[0]["mid"]);
			// getUserList takes a raw SQL condition on the AppUser columns.
			Assert.Single(userDB.getUserList("AppUser.AppUserId = '" + id + "'").Tables[0].Rows);

			ds.Tables["AppUser"].Rows[0]["PassWord"] = "changed";
			Assert.True(userDB.post(ds, EntryEnum.Update));
			// The third argument is an extra condition; "1=1" adds no restriction, so only name
			// and the new password decide the match.
			Assert.Single(userDB.authenticateUser(name, "changed", "1=1").Tables[0].Rows);
		}

		[Fact]
		public void ADuplicateUserNameIsRefusedOnNewAndOnEdit()
		{
			string name = NewId("Bina");
			PostUser(name, 0, 0, None, None);
			Assert.Contains("DUPLICATE USER NAME", Assert.Throws<DALException>(() => PostUser(name, 0, 0, None, None)).Message);
			string other = PostUser(NewId("Cyril"), 0, 0, None, None);
			UserDS ds = editable(other);
			ds.Tables["AppUser"].Rows[0]["AppUserName"] = name;
			Assert.Throws<DALException>(() => userDB.post(ds, EntryEnum.Update));
			// Only one user still holds the name, so the refused edit saved nothing.
			Assert.Single(userDB.getUserList("AppUser.AppUserName = '" + name + "'").Tables[0].Rows);
		}

		[Fact]
		public void LoginChecksThePasswordAndKeepsTheLoginState()
		{
			string name = NewId("Ravi");
			string id = PostUser(name, 0, 0, None, None);
			Assert.Equal(id, userDB.authenticateUser(name, Pwd, "AppUser.IsInActive = 0").Tables[0].Rows[0]["AppUserId"]);
			Assert.Empty(userDB.authenticateUser(name, "wrong", "1=1").Tables[0].Rows);
			// A password made of quote characters and an always-true clause still matches no row.
			Assert.Empty(userDB.authenticateUser(name, "' OR '1'='1", "1=1").Tables[0].Rows);

			userDB.updateLastLogDt(id, "14/12/2026");
			Assert.True(userDB.updateHomeLocSecID("UPDATE AppUser SET HomeLocId = '#L2', HOmeSecId = '#S2' WHERE AppUserId = '" + id + "'"));
			// A statement naming an unknown column makes updateHomeLocSecID return false rather
			// than throw.
			Assert.False(userDB.updateHomeLocSecID("UPDATE AppUser SET NoSuchColumn = 1"));
			DataRow row = userDB.authenticateUser(name, Pwd, "1=1").Tables[0].Rows[0];
			// The day/month/year string given to updateLastLogDt comes back as the matching
			// DateTime.
			Assert.Equal(new DateTime(2026, 12, 14), row["LastLogDt"]);
			Assert.Equal("#L2", row["HomeLocId"]);
			Assert.Equal(1, userDB.getIsSecurePwd(id));
			// An id with no user reads as 0, not as an error.
			Assert.Equal(0, userDB.getIsSecurePwd(NewId("#none")));

			userDB.updateIsInActive(id);
			// After updateIsInActive the user no longer passes the IsInActive = 0 condition.
			Assert.Empty(userDB.authenticateUser(name, Pwd, "AppUser.IsInActive = 0").Tables[0].Rows);
		}

		[Fact]
		public void RolesRuleSetsAndAdministrators()
		{
			string role = NewId("#RO"), rule = NewId("#RS");
			Exec("INSERT INTO Rolemast (RolemastID, RoleName) VALUES ('" + role + "', 'Clerk')");
			Exec("INSERT INTO RuleSet (RuleSetId, RuleSetName) VALUES ('" + rule + "', 'Strict')");
			string admin = PostUser(NewId("adm"), 0, 0, None, None, "#ADMINROLE", role);
			string clerk = PostUser(NewId("clk"), 0, 0, None, None, role);
			Assert.True(Has(userDB.getAllRolemast(), "RolemastID", role) && Has(userDB.getAllRolemast(), "RoleName", "Administrator"));
			// The admin was posted with two roles, so two role rows come back.
			Assert.Equal(2, userDB.getUserRolemast(admin).Tables[0].Rows.Count);
			Assert.True(Has(userDB.getRuleSet(), "RuleSetId", rule));
			// Both the "#ADMIN" id and a user holding "#ADMINROLE" count as administrators; a user
			// with only a custom role does not.
			Assert.True(userDB.hasAdminRole("#ADMIN") && userDB.hasAdminRole(admin));
			Assert.False(userDB.hasAdminRole(clerk));
		}

		[Fact]
		public void PermissionsAreTheUsersMenuRightsAndEveryRightForAnAdministrator()
		{
			string menu = NewId("#MI"), head = NewId("#MH"), ac = NewId("#AC"), all = NewId("#AM");
			string clerk = PostUser(NewId("clk"), 0, 0, None, None), other = PostUser(NewId("oth"), 0, 0, None, None);
			string admin = PostUser(NewId("adm"), 0, 0, None, None, "#ADMINROLE");
			string ins = "INSERT INTO MenuItem (MenuItemID, MenuName, MenuHeadId, ParentID, AppUserID, MISelect, MIInsert, PrintOrder) VALUES ";
			// The parent menu has no AppUserID; child a belongs to the clerk and child b to the
			// other user.
			Exec(ins + "('" + menu + "', 'Sales', '" + head + "', NULL, NULL, 1, 0, 1)");
			Exec(ins + "('" + menu + "a', 'Sales bill', '" + head + "', '" + menu + "', '" + clerk + "', 1, 1, 2)");
			Exec(ins + "('" + menu + "b', 'Sales return', '" + head + "', '" + menu + "', '" + other + "', 1, 1, 3)");
			Exec("INSERT INTO AcMast (AcMastId, Name) VALUES ('" + ac + "', 'Cash')");
			Exec("INSERT INTO Allmast (AllMastId, Name, type) VALUES ('" + all + "', 'Retail', 2)");

			// getPermission reads the current user from this shared setting, so it must be set
			// before each group of calls.
			Settings.userInfo.userId = clerk;
			DataSet mine = userDB.getPermission();
			Assert.True(Has(mine, "MenuItemID", menu) && Has(mine, "MenuItemID", menu + "a") && !Has(mine, "MenuItemID", menu + "b"));
			DataRow p = userDB.getPermission(menu).Tables[0].Rows[0];
			Assert.Equal(new object[] { 1, 0 }, new[] { p["MISelect"], p["MIInsert"] });
			Assert.Equal("Cash", userDB.getPermission(menu, ac).Tables[0].Rows[0]["Name"]);
			Assert.Equal("Retail", userDB.getPermission(menu, ac, all).Tables[0].Rows[0]["Name"]);
			Assert.Empty(userDB.getPermission(menu + "b", ac).Tables[0].Rows);
			// An empty account id with a null third argument returns null instead of an empty set.
			Assert.Null(userDB.getPermission(menu, "", null));
			// Sub-permission lookups list children of every user, so both a and b appear for the
			// clerk.
			Assert.Equal(new[] { menu + "a", menu + "b" }, Col(userDB.getSubPermission(menu), "MenuItemID"));
			Assert.Equal(new[] { menu, menu + "a", menu + "b" }, Col(userDB.getSubPremissionByMenuHeadId(head), "MenuItemID"));

			Settings.userInfo.userId = admin;
			// The stored MIInsert is 0, yet an administrator reads 1 and also sees the other
			// user's menu.
			Assert.Equal(1, userDB.getPermission(menu).Tables[0].Rows[0]["MIInsert"]);
			Assert.Single(userDB.getPermission(menu + "b").Tables[0].Rows);
			Settings.userInfo.userId = "#admin";
			// The "#admin" user id reads MIDelete as 1 on a row owned by someone else.
			Assert.Equal(1, userDB.getPermission(menu + "b").Tables[0].Rows[0]["MIDelete"]);
		}

		[Fact]
		public void ScopeFlagsAreReadAsNumbers()
		{
			string id = PostUser(NewId("Flag"), 1, 0, None, None);
			// With selectedEntry 1 and selectedView 0, the flags read back as 1, 0, 1, 0 in the
			// order IsAllLoc, IsAllSec, IsSelectedEntry, IsSelectedView.
			Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { userDB.getIsAllLoc(id), userDB.getIsAllSec(id), userDB.getIsSelectedEntry(id), userDB.getIsSelectedView(id) });
		}

		[Fact]
		public void SoftwareListHoldsTheLiveSoftware()
		{
			string live = NewId("#SW"), gone = NewId("#SW");
			Exec("INSERT INTO Software (SoftwareId, SoftwareName, R, T) VALUES ('" + live + "', 'Accounts', 0, 0), ('" + gone + "', 'Old', 1, 0)");
			DataSet list = userDB.getSoftwareList();
			// The row with R = 1 is left out of the list, while the row with R = 0 and T = 0 is
			// listed.
			Assert.True(Has(list, "SoftwareName", "Accounts") && Has(list, "SoftwareId", live) && !Has(list, "SoftwareId", gone));
		}
	}
}
