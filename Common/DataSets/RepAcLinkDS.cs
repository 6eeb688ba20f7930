/*
 * Builds a DataSet of a RepAcLink table and its RepAcLinkDet rows, related by RepAcLinkID, with no
 * LogMast table.
 */
using System.Data;

namespace Common
{
	public class RepAcLinkDS : DataSet
	{
		public RepAcLinkDS()
		{
			DataSetName = "RepAcLinkDS";
			TableDef.Add(this, "RepAcLink", "RepAcLinkID", "RepAcLinkID AcMastID DispName PrintOrder:i EDT:t TNo R:i T:i");
			TableDef.Add(this, "RepAcLinkDet", "RepAcLinkDetID", "RepAcLinkDetID RepAcLinkID AcHeadID AcMastID EDT:t TNo R:i T:i");
			TableDef.Relate(this, "RepAcLink", "RepAcLinkDet", "RepAcLinkID");
		}
	}
}
