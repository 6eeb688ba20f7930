/*
 * Checks element lookups and element-to-account links against a live database, using the ElementDB
 * and ElementAcDB data classes. ItemsDbTest adds Col, which reads one column from the rows whose
 * key is among given ids, so a test can pick out its own rows from shared tables; ItemTests also
 * uses it. The element helper inserts Element rows that the tests then link to accounts,
 * activities or super groups. The tests cover saving and editing links through a filled DataSet,
 * ordered element lists with type and exclude flags, and account resolution that falls back from
 * account to activity to super group.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	/// <summary>A DbTest that also reads a column by key ids.</summary>
	public abstract class ItemsDbTest : DbTest
	{
		/// <summary>The values of a column in the rows whose key column holds one of the ids, in row order.</summary>
		protected static string[] Col(DataSet ds, string keyColumn, string column, params string[] ids)
		{
			// Each row's key is compared as text through ToString, so a DBNull key reads as "" and
			// can match an empty id. Rows keep their table order. If no ids are passed, nothing
			// matches and the result is an empty array. Example: with ids {l2}, only the row whose
			// elementAcId is l2 gives its column value.
			return Rows(ds).Where(r => ids.Contains(r[keyColumn].ToString())).Select(r => r[column].ToString()).ToArray();
		}
	}

	/// <summary>
	/// Each test inserts its own elements under fresh ids, so the assertions filter by those ids
	/// rather than counting whole tables.
	/// </summary>
	public class ElementTests : ItemsDbTest
	{
		/// <summary>
		/// xUnit builds a new instance of the class for every test, so this field is never shared
		/// across tests.
		/// </summary>
		private readonly ElementDB elementDB = new ElementDB();

		/// <summary>
		/// The helper takes the sort order and the "+" or "-" type as given and returns the new
		/// ElementID for later links and lookups.
		/// </summary>
		private string element(string name, int ord, string type)
		{
			string id = NewId("#EL");
			Insert("Element", "ElementID", id, "ElementName", name, "ElementOrd", ord, "ElementType", type);
			return id;
		}

		[Fact]
		public void ElementLinksAreSavedAndEditedThroughTheFilledDataSet()
		{
			string e1 = element(NewId("Freight"), 1, "+"), e2 = element(NewId("Discount"), 2, "-");
			string super = NewId("#SU");
			ElementAcDB elementAcDB = new ElementAcDB();
			DataSet ds = new DataSet();
			// The super group is new, so the fill brings back no rows but gives the ElementAc
			// table its columns, and the new links are added to it. The argument is a ready-made
			// SQL list, so the caller writes the quotes itself.
			elementAcDB.fillByAcSuperIDList(ds, "'" + super + "'");
			string l1 = NewId("#EA"), l2 = NewId("#EA");
			AddRow(ds.Tables["ElementAc"], "elementAcId", l1, "ElementID", e1, "AcSuperID", super, "VoAcmastID", "#VO1", "R", 0, "T", 0);
			AddRow(ds.Tables["ElementAc"], "elementAcId", l2, "ElementID", e2, "AcSuperID", super, "VoAcmastID", "#VO2", "R", 0, "T", 0);
			// A single New post inserts both added link rows.
			Assert.True(elementAcDB.post(ds, EntryEnum.New));

			DataSet list = elementAcDB.getElementList();
			Assert.Equal(new[] { e1 }, Col(list, "elementAcId", "ElementID", l1));
			// The column name differs in case from VoAcmastID. ADO.NET falls back to a
			// case-insensitive match when no exact name exists.
			Assert.Equal(new[] { "#VO2" }, Col(list, "elementAcId", "VoAcMAstID", l2));

			ds = new DataSet();
			// '#none' matches nothing, so the count shows that extra ids in the list add no rows
			// and drop none.
			elementAcDB.fillByAcSuperIDList(ds, "'" + super + "', '#none'");
			Assert.Equal(2, ds.Tables["ElementAc"].Rows.Count);
			// DataTable.Select returns the matching rows. Changing the value in place marks the
			// row Modified, and the Update post then writes it.
			ds.Tables["ElementAc"].Select("elementAcId = '" + l2 + "'")[0]["VoAcmastID"] = "#VO3";
			Assert.True(elementAcDB.post(ds, EntryEnum.Update));
			Assert.Equal(new[] { "#VO3" }, Col(elementAcDB.getElementList(), "elementAcId", "VoAcMAstID", l2));
		}

		[Fact]
		public void ElementsListInOrderWithTheirTypeAndTheAccountsExcludeFlag()
		{
			// Only the ord-3 element is linked to account ac. The ord-7 element has no link, which
			// the exclude-flag check below relies on.
			string low = element(NewId("Packing"), 3, "+"), high = element(NewId("Octroi"), 7, "-");
			string ac = NewId("#AC"), vo = NewId("#VO");
			Insert("ElementAc", "elementAcId", NewId("#EA"), "ElementID", low, "AcMastID", ac, "VoAcmastID", vo);
			string inList = "ElementID IN ('" + low + "', '" + high + "')";

			// The expected order puts the ord-7 element ahead of the ord-3 one.
			Assert.Equal(new[] { high, low }, Col(elementDB.getElementList(inList), "ElementID"));
			DataTable acList = elementDB.getAcElementList(ac, null, inList).Tables[0];
			// The unlinked ord-7 element comes back with IsExclude 1 and the linked one with 0.
			// Convert.ToInt32 lets the check work whatever integer type the column has.
			Assert.Equal(new[] { 1, 0 }, acList.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["IsExclude"])));
			Assert.Single(elementDB.getAcElementList(ac, low, inList).Tables[0].Rows);
			Assert.Equal("-", elementDB.getElementType(high));
			// An unknown id gives "" for the type and 0 for the order below, not null.
			Assert.Equal("", elementDB.getElementType(NewId("#none")));
			Assert.Equal(7, elementDB.getElementOrd(high));
			Assert.Equal(0, elementDB.getElementOrd(NewId("#none")));
			Assert.Equal(low, elementDB.getAcElementListByVoAcmastID(vo).Tables[0].Rows[0]["ElementID"]);
			// A voucher account with no link still returns a row, with ElementID "#OTHER-CH".
			Assert.Equal("#OTHER-CH", elementDB.getAcElementListByVoAcmastID(NewId("#none")).Tables[0].Rows[0]["ElementID"]);
		}

		[Fact]
		public void ElementAccountResolvesByAccountThenActivityThenSuperGroup()
		{
			string el = element(NewId("Cartage"), 1, "+");
			string act = NewId("#AA"), super = NewId("#SU");
			string own = NewId("#AC"), byAct = NewId("#AC"), bySuper = NewId("#AC");
			Insert("AcSub", "AcMastId", own, "AcActID", act, "AcSuperID", super, "Name", "Own");
			Insert("AcSub", "AcMastId", byAct, "AcActID", act, "AcSuperID", super, "Name", "Act");
			// own and byAct share activity act, while bySuper has a fresh activity. All three
			// accounts sit in the same super group.
			Insert("AcSub", "AcMastId", bySuper, "AcActID", NewId("#AA"), "AcSuperID", super, "Name", "Super");
			Insert("ElementAc", "elementAcId", NewId("#EA"), "ElementID", el, "AcMastID", own, "VoAcmastID", "#VOOWN");
			Insert("ElementAc", "elementAcId", NewId("#EA"), "ElementID", el, "AcActId", act, "VoAcmastID", "#VOACT");
			Insert("ElementAc", "elementAcId", NewId("#EA"), "ElementID", el, "AcSuperID", super, "VoAcmastID", "#VOSUP");

			// own has a direct link, and it wins over the activity and super group links that also
			// match it. byAct has no direct link, so its activity link is used. bySuper reaches
			// only the super group link. An account with no AcSub row resolves to "".
			Assert.Equal("#VOOWN", elementDB.getElementAccount(own, el));
			Assert.Equal("#VOACT", elementDB.getElementAccount(byAct, el));
			Assert.Equal("#VOSUP", elementDB.getElementAccount(bySuper, el));
			Assert.Equal("", elementDB.getElementAccount(NewId("#AC"), el));
			string cond = "ElementID = '" + el + "'";
			Assert.Equal(0, Convert.ToInt32(elementDB.getAcElementList(bySuper, null, cond).Tables[0].Rows[0]["IsExclude"]));
			// An account that no link reaches is flagged IsExclude 1, while one reached through
			// its super group is flagged 0.
			Assert.Equal(1, Convert.ToInt32(elementDB.getAcElementList(NewId("#AC"), null, cond).Tables[0].Rows[0]["IsExclude"]));
		}
	}
}
