/*
 * Builds DataTables from compact spec strings and adds them and their relations to a DataSet. A
 * spec is a space-separated list of column names, each optionally followed by a colon and a
 * one-letter type code, so "Qty:d" gives a decimal column Qty and "Name" gives a string column.
 */
using System;
using System.Data;

namespace Common
{
	internal static class TableDef
	{
		internal static DataTable Add(DataSet ds, string name, string key, string columns)
		{
			return Add(ds, new DataTable(name), key, columns);
		}

		internal static DataTable Add(DataSet ds, DataTable table, string key, string columns)
		{
			foreach (string c in columns.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] p = c.Split(':');
				DataColumn col = table.Columns.Add(p[0], p.Length > 1 ? TypeOf(p[1]) : typeof(string));
				// R and T default to 0, so new rows carry zeros without the caller setting them.
				if (p[0] == "R" || p[0] == "T") col.DefaultValue = 0;
			}
			string[] keys = key.Split(',');
			DataColumn[] pk = new DataColumn[keys.Length];
			for (int i = 0; i < keys.Length; i++) pk[i] = table.Columns[keys[i].Trim()];
			table.PrimaryKey = pk;
			ds.Tables.Add(table);
			return table;
		}

		internal static void Relate(DataSet ds, string parent, string child, string column)
		{
			// Passing false creates no unique or foreign key constraint, so child rows whose
			// parent row is absent can still be loaded and saved.
			ds.Relations.Add(new DataRelation(parent + "_" + child, ds.Tables[parent].Columns[column], ds.Tables[child].Columns[column], false));
		}

		static Type TypeOf(string code)
		{
			switch (code)
			{
				case "i": return typeof(int);
				case "d": return typeof(decimal);
				case "f": return typeof(double);
				case "t": return typeof(DateTime);
				case "b": return typeof(bool);
				case "l": return typeof(long);
			}
			throw new ArgumentException("column type " + code);
		}
	}
}
