using System;
using System.Data;
using Common;
using DataAccess;

namespace Example
{
	/// <summary>
	/// Saves two units as a form does and lists the units.
	/// </summary>
	class Program
	{
		static void Main()
		{
			Settings.userInfo.userId = "#U1";
			Settings.locationInfo.locationID = "#L1";
			UnitDB unitDB = new UnitDB();
			foreach (string name in new[] { "Kilogram", "Litre" })
			{
				UnitDS ds = new UnitDS();
				string id = "#" + name.ToUpper();
				ds.Tables["Unit"].Rows.Add(ds.Tables["Unit"].NewRow());
				ds.Tables["Unit"].Rows[0]["UnitId"] = id;
				ds.Tables["Unit"].Rows[0]["UnitName"] = name;
				ds.Tables["Unit"].Rows[0]["UnitTypeId"] = "#S1";
				ds.Tables["Unit"].Rows[0]["ConvQty"] = 1;
				ds.Tables["LogMast"].Rows.Add(ds.Tables["LogMast"].NewRow());
				ds.Tables["LogMast"].Rows[0]["LogMastId"] = id;
				unitDB.post(ds, EntryEnum.New);
			}
			foreach (DataRow row in unitDB.getUnitList().Tables[0].Rows)
				Console.WriteLine(row["UnitId"] + "\t" + row["UnitName"]);
		}
	}
}
