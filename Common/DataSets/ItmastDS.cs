/*
 * Builds a DataSet of an ItMast table and its ItUnit rows, related by ItMastId, plus an unrelated
 * LogMast table.
 */
using System.Data;

namespace Common
{
	public class ItmastDS : DataSet
	{
		public ItmastDS()
		{
			DataSetName = "ItmastDS";
			TableDef.Add(this, "ItMast", "ItMastID", "ItMastID BasicUnitId CitCode HasItSub:i HasMultiUnit:i IsBatch:i ItName ItParentId ItVatGrpId LOCID MakeMastId pAcmastid pipeDimId pipegaugeid pipekg:d pipemtr:d pipeProductId pipesizeid pRtnAcmastid rackid sAcmastid sRtnAcmastId StockUnitId TNo tpAcmastid tsAcmastid Type:i UnitId EDT:t R:i T:i");
			TableDef.Add(this, "ItUnit", "ItUnitId", "ItUnitId ItMastId UnitId EDT:t TNo R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
			// Column lookup by name in a DataTable falls back to a case-insensitive match, so
			// "ItMastId" finds the ItMastID column of ItMast.
			TableDef.Relate(this, "ItMast", "ItUnit", "ItMastId");
		}
	}
}
