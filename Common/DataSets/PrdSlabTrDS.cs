/*
 * Builds a DataSet of a PrdSlabTr header and its PrdSlabTrDet rows, related by PrdSlabTrId; this
 * set has no LogMast table.
 */
using System.Data;

namespace Common
{
	public class PrdSlabTrDS : DataSet
	{
		public PrdSlabTrDS()
		{
			DataSetName = "PrdSlabTrDS";
			TableDef.Add(this, "PrdSlabTr", "PrdSlabTrId", "PrdSlabTrId Dt:t FLimit:d GQOperatorID IntwlPrd:i IntwlPrdtype Name PrdSlabTypeId TLimit:d TNO EDT:t R:i T:i");
			TableDef.Add(this, "PrdSlabTrDet", "PrdSlabTrDetID", "PrdSlabTrDetID Name PrdSlabTrId PrintOrder:i PrdSlSubType FDt:t TDt:t FLimit:d TLimit:d EDT:t TNo R:i T:i");
			TableDef.Relate(this, "PrdSlabTr", "PrdSlabTrDet", "PrdSlabTrId");
		}
	}
}
