/*
 * Saves two units through UnitDB and prints the stored unit list. The static user and location
 * settings are set first. Each unit gets its own UnitDS with a Unit row and a LogMast row sharing
 * one id, and it is posted as a new entry.
 */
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
				DataRow unit = ds.Tables["Unit"].NewRow();
				unit["UnitId"] = id;
				unit["UnitName"] = name;
				unit["UnitTypeId"] = "#S1";
				unit["ConvQty"] = 1;
				ds.Tables["Unit"].Rows.Add(unit);
				DataRow log = ds.Tables["LogMast"].NewRow();
				log["LogMastId"] = id;
				ds.Tables["LogMast"].Rows.Add(log);
				unitDB.post(ds, EntryEnum.New);
			}
			foreach (DataRow row in unitDB.getUnitList().Tables[0].Rows)
				Console.WriteLine(row["UnitId"] + "\t" + row["UnitName"]);
		}
	}
}
