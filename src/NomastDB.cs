/*
 * Hands out document numbers from counters in NoSeries (one row per NoMastId, location and
 * section) and checks manual numbers against other rows. newBillNo runs every statement in the
 * caller's transaction. It inserts a missing series row at 0, increments it and reads it back
 * between the prefixes. newAcNoByManual only joins a prefix to the number it is given.
 */
using System;
using System.Data;
using Common.Model;

namespace DataAccess
{
	/// <summary>
	/// Numbering series of the documents (NoMast).
	/// </summary>
	public class NomastDB
	{
		/// <summary>Takes the next number of the series inside the caller's transaction.</summary>
		public Number newBillNo(string noMastId, string locId, string secId, string locPfix, string secPfix, DateTime dt, IDbTransaction tran, DataBase dataBase)
		{
			// A null location or section is stored and searched as an empty string, so both kinds
			// of call reach the same series row.
			object[] key = { noMastId, locId ?? "", secId ?? "" };
			if (dataBase.ExecuteScalar(null, tran, "SELECT LastNo FROM NoSeries WHERE NoMastId = @p0 AND LocId = @p1 AND SecId = @p2", key) == null)
				dataBase.ExecuteScalar(null, tran, "INSERT INTO NoSeries (NoMastId, LocId, SecId, LastNo) VALUES (@p0, @p1, @p2, 0)", key);
			dataBase.ExecuteScalar(null, tran, "UPDATE NoSeries SET LastNo = LastNo + 1 WHERE NoMastId = @p0 AND LocId = @p1 AND SecId = @p2", key);
			Number number = new Number();
			number.pPfix = locPfix ?? "";
			number.sPfix = secPfix ?? "";
			// The value is read after the increment, so a new series yields 1: the row is inserted
			// at 0, raised to 1 and read as "1".
			number.vcNo = Convert.ToString(dataBase.ExecuteScalar(null, tran, "SELECT LastNo FROM NoSeries WHERE NoMastId = @p0 AND LocId = @p1 AND SecId = @p2", key));
			// Example: locPfix "A/", LastNo 7 and secPfix "/X" give no "A/7/X".
			number.no = number.pPfix + number.vcNo + number.sPfix;
			return number;
		}

		/// <summary>False when another live document of the series holds the row's number.</summary>
		public bool validateMannualNo(DataRow row, DataTable table, string noColumn, string dateColumn, IDbTransaction tran, DataBase dataBase)
		{
			// Without a primary key, the id column is taken as the table name plus Id; for
			// example, Bill gives BillId.
			string idColumn = table.PrimaryKey.Length > 0 ? table.PrimaryKey[0].ColumnName : table.TableName + "Id";
			string sql = "SELECT COUNT(*) FROM " + table.TableName + " WHERE " + noColumn + " = @p0 AND " + idColumn + " <> @p1 AND R = 0";
			if (table.Columns.Contains("NoMastId"))
				sql += " AND NoMastId = @p2";
			object count = dataBase.ExecuteScalar(null, tran, sql, row[noColumn], row[idColumn], table.Columns.Contains("NoMastId") ? row["NoMastId"] : null);
			return Convert.ToInt32(count) == 0;
		}

		public Number newAcNoByManual(string vcTypeId, string vcTypeSubId, string brPfix, string acNoAuto, string error, int n, string s)
		{
			Number number = new Number();
			number.pPfix = brPfix ?? "";
			number.vcNo = acNoAuto ?? "";
			number.no = number.pPfix + number.vcNo;
			return number;
		}
	}
}
