/*
 * Checks the grid-query report setup. TableReportDB saves report tables. DACommand reads report
 * fields, saved query parts, operators and free SQL. QueryDB reads saved query strings, and
 * ReportDetDB saves report definitions. makeReport links two tables to a new report and gives them
 * three fields, two of which fill themselves. The saved-query test builds a WHERE clause and an
 * ORDER BY from the stored parts and runs the result, so the stored brackets and joins must
 * combine into valid SQL.
 */
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class GridQueryTests : DbTest
	{
		private readonly TableReportDB tableDB = new TableReportDB();

		private string postTable(string tableName, string alias)
		{
			TableReportDS ds = new TableReportDS();
			string id = NewId("#GT");
			AddRow(ds.Tables["GQTblMast"], "GQTblMastID", id, "TableName", tableName, "Alias", alias, "mid", "#M1");
			// A New post of a single GQTblMast row returns true, and the row gets a TNo on the
			// way.
			Assert.True(tableDB.post(ds, EntryEnum.New));
			return id;
		}

		// a report over two tables: an id field and a name field that fill themselves, a date field that does not
		private string makeReport(out string unitTbl)
		{
			string rpt = NewId("#RM");
			unitTbl = postTable("Unit", NewId("u"));
			string locTbl = postTable("LocSec", NewId("l"));
			// GQRptTbl rows are what tie each table to the report.
			Exec("INSERT INTO GQRptTbl (GQRptTblID, GQRptMastID, GQTblMastID) VALUES ('" + NewId("#RT") + "', '" + rpt + "', '" + unitTbl + "')");
			Exec("INSERT INTO GQRptTbl (GQRptTblID, GQRptMastID, GQTblMastID) VALUES ('" + NewId("#RT") + "', '" + rpt + "', '" + locTbl + "')");
			string ins = "INSERT INTO GQField (GQFieldId, GQTblMastID, FieldName, DisplayName, Type, ControlType, IsIdField, IsAutoFill, GQOperatorID, QueryString) VALUES ('";
			// Only the UnitId field has a QueryString, which the auto-fill list returns below.
			Exec(ins + NewId("#GF") + "', '" + unitTbl + "', 'UnitId', 'Unit', 'S', 'cb', 1, 1, '#Opt1', 'SELECT UnitId, UnitName FROM Unit')");
			Exec(ins + NewId("#GF") + "', '" + locTbl + "', 'Name', 'Location', 'S', ' ', 0, 1, '#Opt7', NULL)");
			Exec(ins + NewId("#GF") + "', '" + locTbl + "', 'YearStartDt', 'Year start', 'D', 'dtp', 0, 0, '#Opt3', NULL)");
			return rpt;
		}

		[Fact]
		public void ReportTableIsSavedWithTranNoAndEditedWithoutANewOne()
		{
			string name = NewId("Tbl");
			string id = postTable(name, "t1");
			TableReportDS ds = new TableReportDS();
			tableDB.fillByID(ds, id);
			DataRow row = ds.Tables["GQTblMast"].Rows[0];
			string tNo = row["TNo"].ToString();
			// Saving assigned the row a non-empty TNo.
			Assert.NotEqual("", tNo);
			Assert.Equal(id, tableDB.getByName(name.ToLower()));
			// An unknown name gives null, not "".
			Assert.Null(tableDB.getByName(NewId("none")));
			Assert.Equal("#M1", tableDB.getentityproperty(id).Tables[0].Rows[0]["mid"]);
			Assert.Contains(id, Col(tableDB.getTblMastList(), "GQTblMastID"));
			Assert.Contains(id, Col(tableDB.getTblMastList(0), "GQTblMastID"));
			// The list taken with argument 0 holds the new table, while the list taken with 1 does
			// not.
			Assert.DoesNotContain(id, Col(tableDB.getTblMastList(1), "GQTblMastID"));

			row["Alias"] = "t2";
			Assert.True(tableDB.post(ds, EntryEnum.Update));
			TableReportDS again = new TableReportDS();
			tableDB.fillByID(again, id);
			Assert.Equal("t2", again.Tables["GQTblMast"].Rows[0]["Alias"]);
			// Unlike report definitions further down, an edit here keeps the existing TNo.
			Assert.Equal(tNo, again.Tables["GQTblMast"].Rows[0]["TNo"]);

			TableReportDS dup = new TableReportDS();
			AddRow(dup.Tables["GQTblMast"], "GQTblMastID", id, "TableName", "x");
			// A New post of an id that already exists fails with a DALException whose message
			// contains "[Updatefailure]".
			Assert.Contains("[Updatefailure]", Assert.Throws<DALException>(() => tableDB.post(dup, EntryEnum.New)).Message);
		}

		[Fact]
		public void ReportFieldsComeFromTheProcedureAndTheAutoFillList()
		{
			string unitTbl;
			string rpt = makeReport(out unitTbl);
			DataSet fields = new DACommand().DSField(rpt);
			// The LocSec fields come ahead of the Unit field, even though the Unit table was
			// linked first.
			Assert.Equal(new[] { "Location", "Year start", "Unit" }, Col(fields, "DisplayName"));
			Assert.Equal(new[] { "LocSec", "LocSec", "Unit" }, Col(fields, "TableName"));
			// An unknown report gives an empty table, not null.
			Assert.Empty(new DACommand().DSField(NewId("#RM")).Tables[0].Rows);

			DataSet auto = tableDB.getGqFieldDefautDataList(rpt);
			// Only the two fields with IsAutoFill 1 are listed. They are sorted because their
			// order is not checked.
			Assert.Equal(new[] { "Name", "UnitId" }, Col(auto, "FieldName").OrderBy(s => s));
			DataRow unit = Rows(auto).Single(r => (string)r["FieldName"] == "UnitId");
			Assert.Equal(unitTbl, unit["GQTblMastID"]);
			Assert.Equal("SELECT UnitId, UnitName FROM Unit", unit["QueryString"]);
		}

		[Fact]
		public void SavedQueryIsReadAndTheQueryBuiltFromItRuns()
		{
			string rpt = NewId("#RM"), mast = NewId("#GM"), file = NewId("units") + ".qry", scripts = NewId("S");
			Exec("INSERT INTO GQMast (GQMastID, GQRptMastID, Queryfilename, QQueryString, QOrderString) VALUES ('" + mast + "', '" + rpt + "', '" + file
				+ "', 'ScriptName LIKE ''" + scripts + "%''', NULL)");
			// This second GQMast row has R = 1, and the list below leaves it out.
			Exec("INSERT INTO GQMast (GQMastID, GQRptMastID, Queryfilename, R) VALUES ('" + NewId("#GM") + "', '" + rpt + "', 'old.qry', 1)");
			string det = "INSERT INTO GQDet (GQDetID, GQMastID, SlNo, QJoin, QOpenBracket, QFields, QOperator, Qvalue, QCloseBracket) VALUES ('";
			Exec(det + NewId("#GD") + "', '" + mast + "', 2, 'OR', '', 'ScriptName', '=', '" + scripts + "b', ')')");
			// The detail rows are stored in reverse, but DSQuery returns them by SlNo. The opening
			// bracket comes first and gives " (ScriptName = 'Sa' OR ScriptName = 'Sb')".
			Exec(det + NewId("#GD") + "', '" + mast + "', 1, '', '(', 'ScriptName', '=', '" + scripts + "a', '')");
			Exec("INSERT INTO GQOrderDet (GQOrderDetID, GQMastID, GQFields, GQOrderBy) VALUES ('" + NewId("#GO") + "', '" + mast + "', 'ScriptName', 'DESC')");
			foreach (string s in new[] { "a", "b", "c" })
				Exec("INSERT INTO OneTimeScript (OneTimeScriptId, ScriptName) VALUES ('" + NewId("#OS") + "', '" + scripts + s + "')");

			QueryDB queries = new QueryDB();
			Assert.Equal(new[] { mast }, Col(queries.getQryMastList(rpt), "GQMastID"));
			Assert.Equal("ScriptName LIKE '" + scripts + "%'", queries.getQryStrByID(mast));
			Assert.Equal("", queries.getOrderStrByID(mast));
			Assert.Equal("", queries.getCryQryStrByID(mast));
			// A null order string, the two crystal strings and an unknown id all come back as "".
			Assert.Equal("", queries.getCryOrderStrByID(NewId("#GM")));

			DACommand command = new DACommand();
			DataSet parts = command.DSQuery(file, rpt);
			Assert.Equal(new[] { "(", "" }, Col(parts, "QOpenBracket"));
			string where = string.Concat(Rows(parts).Select(r =>
				" " + r["QJoin"] + " " + r["QOpenBracket"] + r["QFields"] + " " + r["QOperator"] + " '" + r["Qvalue"] + "'" + r["QCloseBracket"]));
			DataRow order = command.DSOrder(file, rpt).Tables[0].Rows[0];
			// The WHERE clause drops the "c" script, and ORDER BY ScriptName DESC puts "b" before
			// "a".
			string query = "SELECT ScriptName FROM OneTimeScript WHERE" + where + " ORDER BY " + order["GQFields"] + " " + order["GQOrderBy"];
			Assert.Equal(new[] { scripts + "b", scripts + "a" }, Col(command.DSReport(query), "ScriptName"));
			// The saved LIKE prefix matches all three scripts.
			Assert.Equal(3, command.DSType("SELECT ScriptName FROM OneTimeScript WHERE " + queries.getQryStrByID(mast)).Tables[0].Rows.Count);
			Assert.Empty(command.DSQuery(file, NewId("#RM")).Tables[0].Rows);
		}

		[Fact]
		public void OperatorsAndPickListsAreOffered()
		{
			DACommand command = new DACommand();
			Assert.Equal(new[] { "#Opt1", "#Opt2" }, Col(command.DSOperatorForId(), "GQOperatorId").OrderBy(s => s));
			try
			{
				// Setting R = 1 hides #Opt2 from the list. The finally block restores it so that
				// other tests see the same operators.
				Exec("UPDATE GQOperator SET R = 1 WHERE GQOperatorId = '#Opt2'");
				Assert.Equal(new[] { "#Opt1" }, Col(command.DSOperatorForId(), "GQOperatorId"));
			}
			finally
			{
				Exec("UPDATE GQOperator SET R = 0 WHERE GQOperatorId = '#Opt2'");
			}
			Assert.Contains("LIKE", Col(command.DSOperator(), "OperatorSymbol"));
			DataTable types = tableDB.getRptTypeList();
			Assert.Equal("rptType", types.TableName);
			// The type list is named rptType and comes in the fixed order N, S, D.
			Assert.Equal(new[] { "N", "S", "D" }, types.Rows.Cast<DataRow>().Select(r => (string)r["RptTypeID"]));
			Assert.Equal(new[] { "cb", "dtp", "cal", " " }, tableDB.getRptCrltTypeList().Rows.Cast<DataRow>().Select(r => (string)r["RptCrtlTypeID"]));
		}

		[Fact]
		public void AnyTableIsReadWithCallerCondition()
		{
			string name = NewId("Tbl");
			string id = postTable(name, "a1");
			postTable(name, "a2");
			// An empty table name gives null instead of running a query.
			Assert.Null(tableDB.getRecordByTableName("", "1=1", null, null));
			DataSet all = tableDB.getRecordByTableName("GQTblMast", "TableName = '" + name + "'", "Alias DESC", null);
			Assert.Equal(new[] { "a2", "a1" }, Col(all, "Alias"));
			// With no column list, all eight GQTblMast columns come back.
			Assert.Equal(8, all.Tables[0].Columns.Count);
			DataSet some = tableDB.getRecordByTableName("GQTblMast", null, "order by GQTblMastID", "GQTblMastID, Alias");
			// A column list narrows the result to just those two columns.
			Assert.Equal(2, some.Tables[0].Columns.Count);
			Assert.Contains(id, Col(some, "GQTblMastID"));
		}

		[Fact]
		public void ReportDefinitionIsSavedLoadedAndEdited()
		{
			ReportDetDB reports = new ReportDetDB();
			ReportDetDS ds = new ReportDetDS();
			string id1 = NewId("#RP"), id2 = NewId("#RP");
			AddRow(ds.Tables["Report"], "ReportId", id1, "FormID", "#F1", "Remark", "Sales register");
			AddRow(ds.Tables["Report"], "ReportId", id2, "Remark", "Stock ledger");
			// One New post saves both definitions. id2 has no FormID.
			Assert.True(reports.post(ds, EntryEnum.New));

			ReportDetDS loaded = new ReportDetDS();
			reports.fillByID(loaded, id1);
			DataRow row = loaded.Tables["Report"].Rows[0];
			Assert.Equal("Sales register", row["Remark"]);
			string tNo = row["TNo"].ToString();
			Assert.NotEqual("", tNo);
			// The ORDER BY rides inside the condition string. The ReportName column holds the
			// report ids, "Sales register" before "Stock ledger".
			Assert.Equal(new[] { id1, id2 }, Col(reports.getByCondi("Report.ReportId IN ('" + id1 + "', '" + id2 + "') ORDER BY Remark"), "ReportName"));
			Assert.Equal(id2, reports.getReportIDIsExist(id2));
			Assert.Equal("", reports.getReportIDIsExist(NewId("#RP")));
			Assert.Equal("#F1", reports.getFormID(id1));
			// A report without a FormID, like a missing report above, gives "".
			Assert.Equal("", reports.getFormID(id2));

			row["Remark"] = "Sales register (new)";
			Assert.True(reports.post(loaded, EntryEnum.Update));
			ReportDetDS edited = new ReportDetDS();
			reports.fillByID(edited, id1);
			Assert.Equal("Sales register (new)", edited.Tables["Report"].Rows[0]["Remark"]);
			// An edit gives the definition a new TNo, unlike report tables.
			Assert.NotEqual(tNo, edited.Tables["Report"].Rows[0]["TNo"]);

			ReportDetDS dup = new ReportDetDS();
			AddRow(dup.Tables["Report"], "ReportId", id2, "Remark", "again");
			Assert.Throws<DALException>(() => reports.post(dup, EntryEnum.New));
			// The failed duplicate post left the stored Remark unchanged.
			Assert.Equal("Stock ledger", reports.getByCondi("Report.ReportId = '" + id2 + "'").Tables[0].Rows[0]["Remark"]);
		}
	}
}
