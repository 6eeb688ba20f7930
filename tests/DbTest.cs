using System;
using System.Data;
using System.Globalization;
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
	}
}
