/*
 * Builds a DataSet of a StockTrMast header and its StockTrDet rows plus an unrelated LogMast
 * table; the relation names StockTrMastId while the columns say StockTrMastID, matched by
 * case-insensitive lookup.
 */
using System.Data;

namespace Common
{
	public class StockTrDS : DataSet
	{
		public StockTrDS()
		{
			DataSetName = "StockTrDS";
			TableDef.Add(this, "StockTrMast", "StockTrMastID", "StockTrMastID Dt:t LocId mid EDT:t TNo R:i T:i");
			TableDef.Add(this, "StockTrDet", "StockTrDetId", "StockTrDetId AcHeadID AcMastID AcSubID StockTrMastID EDT:t TNo R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
			TableDef.Relate(this, "StockTrMast", "StockTrDet", "StockTrMastId");
		}
	}
}
