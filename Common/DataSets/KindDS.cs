/*
 * Builds a DataSet of a locKind table keyed on locKindId plus an unrelated LogMast table.
 */
using System.Data;

namespace Common
{
	public class KindDS : DataSet
	{
		public KindDS()
		{
			DataSetName = "KindDS";
			TableDef.Add(this, "locKind", "locKindId", "locKindId MId Name TNo type:i EDT:t R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
		}
	}
}
