/*
 * Checks how UnitDB saves, edits and looks up units. postUnit posts a new UnitDS holding one Unit
 * row and the LogMast row that points at it. Simple units have no conversion unit and a ConvQty of
 * 1, while compound units name their simple unit and a factor.
 */
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class UnitTests : DbTest
	{
		private readonly UnitDB unitDB = new UnitDB();

		private string postUnit(string name, string typeId, string convUnitId, decimal convQty)
		{
			UnitDS ds = new UnitDS();
			string id = NewId("#UN");
			// The conversion unit is also set as the stock unit.
			AddRow(ds.Tables["Unit"], "UnitId", id, "UnitName", name, "UnitTypeId", typeId, "ConvUnitId", convUnitId, "StockUnitId", convUnitId, "ConvQty", convQty);
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", id);
			Assert.True(unitDB.post(ds, EntryEnum.New));
			return id;
		}

		[Fact]
		public void NewUnitIsSavedWithTranNoAndLoadsById()
		{
			string name = NewId("Box");
			string id = postUnit(name, "#S1", null, 1);

			UnitDS loaded = new UnitDS();
			unitDB.fillByID(loaded, id);
			DataRow row = loaded.Tables["Unit"].Rows[0];
			Assert.Equal(name, row["UnitName"]);
			Assert.NotEqual("", row["TNo"].ToString());
			// The name lookup is expected to ignore case.
			Assert.Equal(id, unitDB.getByName(name.ToUpper()));
			Assert.Equal(name, unitDB.getNameByUnitId(id));
			Assert.Contains(Rows(unitDB.getUnitList()), r => (string)r["UnitId"] == id);
			Assert.Single(unitDB.getUnit("Unit.UnitId = '" + id + "'").Tables[0].Rows);
		}

		[Fact]
		public void EditRenamesTheCompoundUnitsBuiltOnASimpleUnit()
		{
			string simple = NewId("Kg");
			string simpleId = postUnit(simple, "#S1", null, 1);
			string compId = postUnit("Bag of 50 " + simple, "#C1", simpleId, 50);

			UnitDS ds = new UnitDS();
			unitDB.fillByID(ds, simpleId);
			// An edit needs its own LogMast row, just as a new unit does.
			AddRow(ds.Tables["LogMast"], "LogMastId", NewId("#LG"), "FactTableId", simpleId);
			string renamed = NewId("Kilo");
			ds.Tables["Unit"].Rows[0]["UnitName"] = renamed;
			Assert.True(unitDB.post(ds, EntryEnum.Update));

			Assert.Equal(renamed, unitDB.getNameByUnitId(simpleId));
			// The compound unit's name contained the old simple name and shows the new one after
			// the edit.
			Assert.Equal("Bag of 50 " + renamed, unitDB.getNameByUnitId(compId));
		}

		[Fact]
		public void ConversionLookupsFollowTheCompoundUnits()
		{
			string simpleId = postUnit(NewId("Ltr"), "#S1", null, 1);
			string compId = postUnit(NewId("Can"), "#C1", simpleId, 20.5m);

			Assert.Equal(20.5m, unitDB.getConvQtyByUnitId(compId));
			// An unknown unit gives 0.
			Assert.Equal(0m, unitDB.getConvQtyByUnitId(NewId("#none")));
			Assert.Contains(Rows(unitDB.getSimpleUnit()), r => (string)r["unitid"] == simpleId);
			DataTable comp = unitDB.getCompUnitListbySimpID(simpleId).Tables[0];
			Assert.Contains(comp.Rows.Cast<DataRow>(), r => (string)r["UnitId"] == compId);
			Assert.Equal(2, Rows(unitDB.getByConvUnitId(simpleId)).Count(r => (string)r["unitid"] == compId || (string)r["unitid"] == simpleId));
			Assert.Equal(simpleId, unitDB.getListByUnitId(compId).Tables[0].Rows[0]["ConvUnitId"]);
		}

		[Fact]
		public void AFailedSaveRaisesDALExceptionWithTheDataSet()
		{
			UnitDS ds = new UnitDS();
			AddRow(ds.Tables["Unit"], "UnitId", NewId("#UN"), "UnitName", "x");
			// With no LogMast row, the post is refused with [Updatefailure].
			DALException e = Assert.Throws<DALException>(() => unitDB.post(ds, EntryEnum.New));
			Assert.Contains("[Updatefailure]", e.Message);
		}
	}
}
