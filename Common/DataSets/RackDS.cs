/*
 * Builds a DataSet of a Rack table keyed on RackId plus an unrelated LogMast table.
 */
using System.Data;

namespace Common
{
	public class RackDS : DataSet
	{
		public RackDS()
		{
			DataSetName = "RackDS";
			TableDef.Add(this, "Rack", "RackId", "RackId MId Name TNo Type:i EDT:t R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
		}
	}
}
