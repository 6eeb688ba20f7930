/*
 * Tests CheckAliasNameDB, a register of foreign-key alias fields and their original tables and
 * fields, together with VersionTestDB's catalogue queries, dry-run insert and software-module
 * list, and DataBase.FillDataset's mapping of result sets to table names. Some tests set static
 * Settings values. The branch-table test creates a real table with Exec and drops it in a finally
 * block.
 */
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class SchemaTests : DbTest
	{
		private readonly CheckAliasNameDB alias = new CheckAliasNameDB();
		private readonly VersionTestDB version = new VersionTestDB();

		// catalogue names, compared ignoring case as the server does
		private static string[] names(DataSet ds, string name)
		{
			return Col(ds, name).Select(s => s.ToLower()).ToArray();
		}

		[Fact]
		public void ForeignKeyAliasesAreRegisteredChangedAndLookedUp()
		{
			// A static setting that GetForignKeyTbl reports back as locid.
			Settings.companyInfo.hoLocID = "#HO1";
			string fk = NewId("PartyId"), id1 = NewId("#FK"), id2 = NewId("#FK");
			Assert.True(alias.insert(id1, "BillMast", fk, "AcMast", "AcMastId"));
			// Looking up the upper-cased alias still finds the original field.
			Assert.Equal("AcMastId", alias.getOriginalFieldName(fk.ToUpper()));
			Assert.True(alias.insert(id2, "OrderMast", fk, "AcSub", fk));
			// Inserting the first id again is expected to throw the server's SqlException.
			Assert.Throws<System.Data.SqlClient.SqlException>(() => alias.insert(id1, "BillMast", fk, "AcMast", "AcMastId"));

			Assert.Equal("AcMastId", alias.CheckAliasField(fk));
			Assert.Equal(new[] { "BillMast", "OrderMast" }, Col(alias.getAliasNameDepencency(fk), "TblName"));
			Assert.Equal(new[] { "AcMast", "AcSub" }, Col(alias.getGrpByAliasNameDep(fk), "OriginalTbl").OrderBy(s => s));
			Assert.Equal(new[] { id1 }, Col(alias.getFromFrnKeyRef(fk, fk), "frnkeyRefId"));
			Assert.Equal("#HO1", alias.GetForignKeyTbl("BillMast", fk, "AcMastId").Tables[0].Rows[0]["locid"]);
			// No row comes back when the original field passed does not match the registered one.
			Assert.Empty(alias.GetForignKeyTbl("BillMast", fk, fk).Tables[0].Rows);

			// update changes only the original field of the given alias row.
			Assert.True(alias.update(id1, "AcMastID2"));
			Assert.Equal("AcMastID2", alias.GetForignKey("billmast", fk).Tables[0].Rows[0]["Originalfield"]);
			Assert.True(alias.update(id1, fk));
			// Once the original field equals the alias name itself, CheckAliasField returns an
			// empty string.
			Assert.Equal("", alias.CheckAliasField(fk));
			// An unknown alias returns a single space, not an empty string.
			Assert.Equal(" ", alias.getOriginalFieldName(NewId("none")));
		}

		[Fact]
		public void FieldCatalogueListsTheColumnsOfTheTables()
		{
			Assert.Equal(new[] { "frnkeyref" }, names(alias.getByFieldName("FRNKEYREFID"), "TBLNAME"));
			Assert.Single(alias.GetFieldExist("GQTblMast", "alias").Tables[0].Rows);
			Assert.Empty(alias.GetFieldExist("GQTblMast", "QueryString").Tables[0].Rows);
			// Filtered to one table, because other tables may match as well.
			Assert.Single(Rows(alias.isforprimaryid("GQTblMast", "GQTblMastID")).Where(r => r["TBLNAME"].ToString().ToLower() == "gqtblmast"));
			Assert.Empty(alias.isforprimaryid("GQTblMast", "Alias").Tables[0].Rows);
			DataTable dep = alias.getSelfNameDep("GQTblMastID").Tables[0];
			Assert.Equal(new[] { "gqfield", "gqrpttbl", "gqtblmast" }, dep.Rows.Cast<DataRow>().Select(r => r["tblname"].ToString().ToLower()).OrderBy(s => s));
			Assert.All(dep.Rows.Cast<DataRow>(), r => Assert.Equal("U", r["tbltype"]));
		}

		[Fact]
		public void SchemaInspectionFindsTablesKeysAndBranchTables()
		{
			Assert.Contains("gqtblmast", names(version.getDBTableList(), "NAME"));
			// getDBTableList does not include gqoperator, while getTableList does.
			Assert.DoesNotContain("gqoperator", names(version.getDBTableList(), "NAME"));
			Assert.Contains("gqoperator", names(version.getTableList(), "TBLNAME"));
			Assert.Contains("gqtblmast", names(version.getInvalidEDTDescTableList(), "tblname"));
			Assert.Equal("gqtblmast_pkey", version.getPrimaryKeyCONSTRAINT_NAME("GQTblMast").ToLower());
			// Returns an empty string when no primary-key constraint name is found.
			Assert.Equal("", version.getPrimaryKeyCONSTRAINT_NAME("fieldlist"));

			string branch = NewId("Stock") + "ForBranch";
			// A table whose name ends in "ForBranch" is expected to show up in the branch-table
			// list.
			Exec("CREATE TABLE " + branch + " (" + branch + "Id varchar(50) NOT NULL PRIMARY KEY, Qty decimal(18,3), EDT datetime)");
			try
			{
				Assert.Contains(branch.ToLower(), names(version.getForBranchTableList(), "TBLNAME"));
				DataTable empty = version.getForBranchTable(branch).Tables[0];
				// getForBranchTable returns the table's columns with no rows.
				Assert.Empty(empty.Rows);
				Assert.Equal(new[] { branch.ToLower() + "id", "qty", "edt" }, empty.Columns.Cast<DataColumn>().Select(c => c.ColumnName.ToLower()));
				Assert.Equal(typeof(decimal), version.getForBranchSourceTable(branch).Tables[0].Columns["Qty"].DataType);
			}
			finally
			{
				Exec("DROP TABLE " + branch);
			}
			Assert.DoesNotContain(branch.ToLower(), names(version.getForBranchTableList(), "TBLNAME"));
		}

		[Fact]
		public void InsertDryRunKeepsNothingAndReportsAFailure()
		{
			TableReportDS ds = new TableReportDS();
			string name = NewId("Dry");
			AddRow(ds.Tables["GQTblMast"], "GQTblMastID", NewId("#GT"), "TableName", name);
			AddRow(ds.Tables["GQTblMast"], "GQTblMastID", NewId("#GT"), "TableName", name + "2");
			// Reports success for two valid rows, yet getByName finds nothing afterwards, so the
			// dry run keeps no rows.
			Assert.True(version.insertAndTestDataSet(ds));
			Assert.Null(new TableReportDB().getByName(name));

			TableReportDS saved = new TableReportDS();
			string id = NewId("#GT");
			AddRow(saved.Tables["GQTblMast"], "GQTblMastID", id, "TableName", name + "3");
			Assert.True(new TableReportDB().post(saved, EntryEnum.New));
			// A row whose id is already saved makes the dry run throw.
			AddRow(ds.Tables["GQTblMast"], "GQTblMastID", id, "TableName", name + "3");
			Assert.Throws<DALException>(() => version.insertAndTestDataSet(ds));
		}

		[Fact]
		public void EachResultSetOfABatchFillsTheTableNamedForIt()
		{
			DataBase db = new DataBase();
			DataSet ds = new DataSet();
			using (IDbConnection conn = db.GetConnection())
				db.FillDataset(conn, CommandType.Text, "SELECT 1 AS A; SELECT 2 AS B; SELECT 3 AS C; SELECT 4 AS D", ds, new[] { "Unit", "Item", "Rate", "Stock" });
			Assert.Equal(new[] { "Unit", "Item", "Rate", "Stock" }, ds.Tables.Cast<DataTable>().Select(t => t.TableName));
			Assert.Equal(new object[] { 1, 2, 3, 4 }, ds.Tables.Cast<DataTable>().Select(t => t.Rows[0][0]));
		}

		[Fact]
		public void DataSetModulesAreThoseOfThisSoftwareOrOfAll()
		{
			Settings.softwareInfo.softwareId = NewId("#SW");
			string mine = NewId("#SM"), all = NewId("#SM"), other = NewId("#SM"), gone = NewId("#SM");
			string ins = "INSERT INTO SOFTWAREMODULE (SOFTWAREMODULEID, RefDsClassName, SoftwareId, R) VALUES ('";
			// Rows with this softwareId or a NULL SoftwareId and R = 0 are expected in the list. A
			// row with another software id or with R = 1 is not.
			Exec(ins + mine + "', 'Common.UnitDS', '" + Settings.softwareInfo.softwareId + "', 0)");
			Exec(ins + all + "', 'Common.LocDS', NULL, 0)");
			Exec(ins + other + "', 'Common.PODS', '#SWother', 0)");
			Exec(ins + gone + "', 'Common.DODS', '" + Settings.softwareInfo.softwareId + "', 1)");
			string[] ids = Col(version.getSoftDsModulesAsPerSoftwareID(), "SOFTWAREMODULEID");
			Assert.Contains(mine, ids);
			Assert.Contains(all, ids);
			Assert.DoesNotContain(other, ids);
			Assert.DoesNotContain(gone, ids);
		}
	}
}
