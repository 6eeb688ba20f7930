/*
 * Builds a DataSet whose PartyMastTemple table is a typed subclass exposing its id and TranNo
 * columns as properties, with addresstemple rows related to it.
 */
using System.Data;

namespace Common
{
	public class TemplePartyMastDS : DataSet
	{
		public PartyMastTempleDataTable PartyMastTemple { get { return (PartyMastTempleDataTable)Tables["PartyMastTemple"]; } }

		public TemplePartyMastDS()
		{
			DataSetName = "TemplePartyMastDS";
			TableDef.Add(this, new PartyMastTempleDataTable(), "PartyMastTempleId", "PartyMastTempleId Name PartyNo TranNo EDT:t TNo R:i T:i");
			TableDef.Add(this, "addresstemple", "AddressTempleId", "AddressTempleId PartyMastId PlaceMastId EDT:t TNo R:i T:i");
			// The relation is built directly because the child column PartyMastId differs in name
			// from the parent's PartyMastTempleId, which TableDef.Relate cannot express.
			Relations.Add(new DataRelation("PartyMastTemple_addresstemple", PartyMastTemple.PartyMastTempleIdColumn, Tables["addresstemple"].Columns["PartyMastId"], false));
		}

		public class PartyMastTempleDataTable : DataTable
		{
			public PartyMastTempleDataTable() : base("PartyMastTemple") { }
			public DataColumn PartyMastTempleIdColumn { get { return Columns["PartyMastTempleId"]; } }
			public DataColumn TranNoColumn { get { return Columns["TranNo"]; } }
		}
	}
}
