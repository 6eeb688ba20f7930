/*
 * Builds a DataSet holding one NarrationMast table, keyed on NarrationMastID, with no LogMast
 * table.
 */
using System.Data;

namespace Common
{
	public class NarrationMastDS : DataSet
	{
		public NarrationMastDS()
		{
			DataSetName = "NarrationMastDS";
			TableDef.Add(this, "NarrationMast", "NarrationMastID", "NarrationMastID LocId MID NarrationU TNO UN VcTypeId EDT:t R:i T:i");
		}
	}
}
