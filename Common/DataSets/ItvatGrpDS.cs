/*
 * Builds a DataSet of an ItvatGrp table with a decimal TaxRate column and an unrelated LogMast
 * table.
 */
using System.Data;

namespace Common
{
	public class ItvatGrpDS : DataSet
	{
		public ItvatGrpDS()
		{
			DataSetName = "ItvatGrpDS";
			TableDef.Add(this, "ItvatGrp", "ItVatGrpId", "ItVatGrpId Name TaxRate:d VatItClassId EDT:t TNo R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
		}
	}
}
