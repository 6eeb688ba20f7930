/*
 * Builds a DataSet of a MakeMast table keyed on MakeMastId plus an unrelated LogMast table.
 */
using System.Data;

namespace Common
{
	public class MakeMastDS : DataSet
	{
		public MakeMastDS()
		{
			DataSetName = "MakeMastDS";
			TableDef.Add(this, "MakeMast", "MakeMastId", "MakeMastId Code Name ParentId Type:i EDT:t TNo R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
		}
	}
}
