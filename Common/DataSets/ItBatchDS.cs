/*
 * Builds a DataSet of an ItSub batch table keyed on ItSubId plus an unrelated LogMast table.
 */
using System.Data;

namespace Common
{
	public class ItBatchDS : DataSet
	{
		public ItBatchDS()
		{
			DataSetName = "ItBatchDS";
			TableDef.Add(this, "ItSub", "ItSubId", "ItSubId BatchNo ExpDt:t ItMastID ManufactDt:t TNo EDT:t R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
		}
	}
}
