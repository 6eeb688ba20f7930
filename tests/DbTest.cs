using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Common;

namespace DataAccess.Tests
{
	/// <summary>
	/// Sets the logged-in session's values as the caller does, and makes ids unique to each test.
	/// </summary>
	public abstract class DbTest
	{
		protected DbTest()
		{
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
			Settings.userInfo.userId = "#U1";
			Settings.userInfo.homeLocId = "#L1";
			Settings.locationInfo.locationID = "#L1";
			Settings.companyInfo.ActivePHID = "#L1";
			Settings.generalSetting.lang = "ENG";
		}

		protected static string NewId(string prefix)
		{
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
		}

		/// <summary>Adds a row as a form does: the given values, the other columns left empty.</summary>
		protected static DataRow AddRow(DataTable table, params object[] namesAndValues)
		{
			DataRow row = table.NewRow();
			for (int i = 0; i < namesAndValues.Length; i += 2)
				row[(string)namesAndValues[i]] = namesAndValues[i + 1] ?? DBNull.Value;
			table.Rows.Add(row);
			return row;
		}

		/// <summary>Saves one row of a table through the project's save pipeline; R and T default to 0.</summary>
		protected static void Insert(string table, params object[] namesAndValues)
		{
			DataBase db = new DataBase();
			DataSet ds = new DataSet();
			using (IDbConnection conn = db.GetConnection())
			{
				db.FillDataset(conn, CommandType.Text, "SELECT * FROM " + table + " WHERE 1 = 0", ds, table);
				foreach (DataColumn c in ds.Tables[0].Columns)
					if (string.Equals(c.ColumnName, "R", StringComparison.OrdinalIgnoreCase) || string.Equals(c.ColumnName, "T", StringComparison.OrdinalIgnoreCase))
						c.DefaultValue = 0;
				AddRow(ds.Tables[0], namesAndValues);
				db.prepareDsForUpdationWithoutEDT(ds);
				IDbTransaction tran = conn.BeginTransaction();
				db.UpdateDataset(ds, EntryEnum.New, tran);
				tran.Commit();
			}
		}

		/// <summary>Runs a statement; with args, sql is a format string.</summary>
		protected static void Exec(string sql, params object[] args)
		{
			DataBase db = new DataBase();
			using (IDbConnection c = db.GetConnection())
				db.ExecuteNonQuery(c, CommandType.Text, args.Length == 0 ? sql : string.Format(sql, args));
		}

		protected static DataTable Query(string sql)
		{
			DataBase db = new DataBase();
			using (IDbConnection c = db.GetConnection())
				return db.ExecuteDataset(c, CommandType.Text, sql).Tables[0];
		}

		/// <summary>One column of the first table, as text, in the order returned.</summary>
		protected static string[] Col(DataSet ds, string column)
		{
			return Rows(ds).Select(r => r[column].ToString()).ToArray();
		}

		protected static DataRow[] Rows(DataSet ds)
		{
			return ds.Tables[0].Rows.Cast<DataRow>().ToArray();
		}

		protected static bool Has(DataSet ds, string column, object value)
		{
			return Rows(ds).Any(r => r[column].Equals(value));
		}
	}
}
