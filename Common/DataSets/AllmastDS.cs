/*
 * Builds a DataSet with an Allmast table and a LogMast table through TableDef, unrelated, each
 * keyed on its own id column.
 */
using System.Data;

namespace Common
{
	public class AllmastDS : DataSet
	{
		public AllmastDS()
		{
			DataSetName = "AllmastDS";
			TableDef.Add(this, "Allmast", "AllMastId", "AllMastId AllActId AllGrpCode AllParentId AllSuperId edt:t EntityId Name NoMastId Pname TNo type:i R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
		}
	}
}
