/*
 * Builds a DataSet of a Unit table keyed on UnitId plus an unrelated LogMast table, as the example
 * program fills.
 */
using System.Data;

namespace Common
{
	public class UnitDS : DataSet
	{
		public UnitDS()
		{
			DataSetName = "UnitDS";
			TableDef.Add(this, "Unit", "UnitId", "UnitId ConvQty:d ConvUnitId StockUnitId TNo UnitName UnitTypeId EDT:t R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
		}
	}
}
