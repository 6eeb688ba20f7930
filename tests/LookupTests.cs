/*
 * Tests of small lookup classes, each reading one master table through a condition or an id. Every
 * test inserts its own rows, and some rows carry T 1, R 1 or a Type/TYPE of 1. The assertions then
 * check that the T, R and TYPE 1 rows are left out of the lists, that Type 1 rows are left out
 * where shown, how the results are ordered, and what comes back for an unknown id.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class LookupTests : DbTest
	{
		[Fact]
		public void AccountActivitiesAreListedBySuperGroupConditionAndHoBranch()
		{
			string sup = NewId("#SP"), a = NewId("#AA"), b = NewId("#AA"), other = NewId("#AA"), closed = NewId("#AA");
			// The names "Zeta…" and "Alpha…" are chosen so that name order puts b ahead of a.
			Insert("AcAct", "AcActId", a, "AcSuperId", sup, "name", "Zeta " + a, "Type", 2);
			Insert("AcAct", "AcActId", b, "AcSuperId", sup, "name", "Alpha " + b, "Type", 1);
			Insert("AcAct", "AcActId", other, "AcSuperId", NewId("#SP"), "name", "Beta " + other, "Type", 2);
			// T 1 marks this activity as one the full list must leave out.
			Insert("AcAct", "AcActId", closed, "AcSuperId", sup, "name", "Closed", "Type", 2, "T", 1);
			AcActDB db = new AcActDB();

			DataSet bySuper = db.getAcActNameListByCondi("AcSuperId = '" + sup + "'");
			Assert.Equal(new[] { b, a }, Col(bySuper, "acactid"));
			// Type values come back as strings, "1" and "2".
			Assert.Equal(new[] { "1", "2" }, Col(bySuper, "Type"));
			// getBySuperId also returns #ACACTGENERAL, placed between b and a.
			Assert.Equal(new[] { b, "#ACACTGENERAL", a }, Col(db.getBySuperId(sup), "acactid"));
			string[] all = Col(db.getAcActNameList(), "acactid");
			Assert.True(all.Contains(other) && all.Contains(a) && !all.Contains(closed));
			// The head office/branch list holds exactly these two activities, in this order.
			Assert.Equal(new[] { "#BRDIV", "#HOAC" }, Col(db.getHoBranchAct(), "AcActId"));
		}

		[Fact]
		public void ClosedSubAccountsFollowTheLinkOrDefaultToNo()
		{
			string ac = NewId("#AC"), head = NewId("#AH");
			// The same account has two head links with opposite AllowClosedAc values, so the
			// lookup must match on both keys.
			Insert("AcLinkHasSub", "AcLinkHasSubId", NewId("#LS"), "AcmastId", ac, "AcHeadId", head, "AllowClosedAc", 1);
			Insert("AcLinkHasSub", "AcLinkHasSubId", NewId("#LS"), "AcmastId", ac, "AcHeadId", "#OTHER" + head, "AllowClosedAc", 0);
			AcLinkHasSubDB db = new AcLinkHasSubDB();
			Assert.Equal(1, db.getAllowClosedAc(ac, head));
			Assert.Equal(0, db.getAllowClosedAc(ac, "#OTHER" + head));
			// A head with no link row falls back to EnumAllowClosedAccount.No.
			Assert.Equal((int)EnumAllowClosedAccount.No, db.getAllowClosedAc(ac, NewId("#AH")));
		}

		[Fact]
		public void DocumentTransactionTypesByEntityIdAndSeries()
		{
			string entity = NewId("#DE"), t1 = NewId("#DT"), t2 = NewId("#DT"), grp = NewId("#DT");
			Insert("DocTrType", "DocTrTypeID", t1, "DocEntityId", entity, "Name", "Receipt", "NomastId", "#NM1", "Pfix", "RC", "Type", 2);
			Insert("DocTrType", "DocTrTypeID", t2, "DocEntityId", entity, "Name", "Issue", "NomastId", "#NM2", "Pfix", "IS", "Type", 2);
			// The Type 1 row has no number master or prefix. The series list leaves it out, but
			// getByCondi still returns it, giving 3 rows.
			Insert("DocTrType", "DocTrTypeID", grp, "DocEntityId", entity, "Name", "Stores", "Type", 1);
			DocTrTypeDB db = new DocTrTypeDB();

			string cond = "DocEntityId = '" + entity + "'";
			// OrderBy(x == t2) puts t1 first whatever order the rows come in, since false sorts
			// before true; this makes it a set comparison.
			Assert.Equal(new[] { t1, t2 }, Col(db.getByDocEntityIDCondiString(cond), "DocTrTypeID").OrderBy(x => x == t2));
			Assert.Equal(3, db.getByCondi(cond).Tables[0].Rows.Count);
			Assert.Equal("IS", db.getByID(t2).Tables[0].Rows[0]["Pfix"]);
			Assert.Equal("#NM1", db.getNoID(t1));
			// An unknown id gives an empty string.
			Assert.Equal("", db.getNoID(NewId("#DT")));
		}

		[Fact]
		public void GodownCategoriesListOnlyLiveRows()
		{
			string a = NewId("#GC"), b = NewId("#GC"), gone = NewId("#GC");
			Insert("GodCategory", "GodCategoryid", a, "name", "Cold store");
			Insert("GodCategory", "GodCategoryid", b, "name", "Dry store");
			// R 1 marks the row as removed, so the category list must not contain it.
			Insert("GodCategory", "GodCategoryid", gone, "name", "Old", "R", 1);
			string[] ids = Col(new GodDB().getGodCategory(), "GodCategoryid");
			Assert.True(ids.Contains(a) && ids.Contains(b) && !ids.Contains(gone));
		}

		[Fact]
		public void TradeAccountConfigurationOfATaxGroup()
		{
			string grp = NewId("#VG"), sub = NewId("#AS");
			Insert("AcSub", "AcMastId", sub, "Account", "S-" + sub, "Name", "Sales 5%");
			Insert("TradeItConfig", "TradeItConfigID", NewId("#TC"), "ItvatGrpId", grp, "VcTypeId", "#SALE", "AcmastId", "#AM1", "AcheadId", "#AH1", "AcSubId", sub);
			// The #PURCH row's sub-account has no AcSub row.
			Insert("TradeItConfig", "TradeItConfigID", NewId("#TC"), "ItvatGrpId", grp, "VcTypeId", "#PURCH", "AcmastId", "#AM2", "AcheadId", "#AH2", "AcSubId", NewId("#AS"));
			// T 1 keeps this row out of the config list, which is why only #PURCH and #SALE come
			// back.
			Insert("TradeItConfig", "TradeItConfigID", NewId("#TC"), "ItvatGrpId", grp, "VcTypeId", "#OLD", "AcSubId", NewId("#AS"), "T", 1);
			ItVatGrpDB db = new ItVatGrpDB();

			Assert.Equal(new[] { "#PURCH", "#SALE" }, Col(db.getTradeItConfigByCondi("ItvatGrpId = '" + grp + "'"), "VcTypeId").OrderBy(x => x));
			DataTable subs = db.getSubNoValuelistByItVatGrpId(grp).Tables[0];
			// Only the #SALE row, whose sub-account exists in AcSub, comes back. It carries the
			// account from AcSub and the AcmastId from the config row.
			Assert.Single(subs.Rows);
			Assert.Equal("S-" + sub, subs.Rows[0]["Account"]);
			Assert.Equal("#AM1", subs.Rows[0]["AcmastId"]);
		}

		[Fact]
		public void SourceFileNameOrNull()
		{
			string id = NewId("#SR");
			Insert("Source", "SourceId", id, "Fname", "ledger.rpt");
			Assert.Equal("ledger.rpt", new SourceDB().getFname(id));
			// An unknown id gives null.
			Assert.Null(new SourceDB().getFname(NewId("#SR")));
			string noName = NewId("#SR");
			Insert("Source", "SourceId", noName);
			// A row without Fname also gives null, the same result as an unknown id.
			Assert.Null(new SourceDB().getFname(noName));
		}

		[Fact]
		public void TdsNaturesOfAnEntity()
		{
			string entity = NewId("#TE"), a = NewId("#TN"), b = NewId("#TN");
			Insert("TDSNature", "TDSNatureID", a, "TDSNEntityId", entity, "TDSNname", "Contractors", "TYPE", 2);
			Insert("TDSNature", "TDSNatureID", b, "TDSNEntityId", entity, "TDSNname", "Rent", "TYPE", 2);
			// The TYPE 1 row is left out of the entity's natures.
			Insert("TDSNature", "TDSNatureID", NewId("#TN"), "TDSNEntityId", entity, "TDSNname", "Group", "TYPE", 1);
			DataSet ds = new TDSNatureDB().getByTDSNentityID(entity);
			// The same ordering trick as above turns this into a set comparison.
			Assert.Equal(new[] { a, b }, Col(ds, "TDSNatureID").OrderBy(x => x == b));
			Assert.Contains("Rent", Col(ds, "TDSNname"));
		}

		[Fact]
		public void TdsPartyClassesByConditionInNameOrder()
		{
			string code = NewId("C"), a = NewId("#PC"), b = NewId("#PC");
			Insert("TDSPartyClass", "TDSPartyClassID", a, "ClassName", "Company", "TDSPartyTypeCode", code, "TYPE", 2);
			Insert("TDSPartyClass", "TDSPartyClassID", b, "ClassName", "Body of persons", "TDSPartyTypeCode", code, "TYPE", 2);
			Insert("TDSPartyClass", "TDSPartyClassID", NewId("#PC"), "ClassName", "All", "TDSPartyTypeCode", code, "TYPE", 1);
			// "Body of persons" sorts before "Company". The TYPE 1 row "All" is left out, even
			// though it would sort first.
			Assert.Equal(new[] { b, a }, Col(new TDSPartyClassDB().getTDSPartyClassList("TDSPartyTypeCode = '" + code + "'"), "TDSPartyClassID"));
		}
	}
}
