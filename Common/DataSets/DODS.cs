/*
 * Builds a DataSet of a DOMast header table, its DODet lines and a LogMast table, all through
 * TableDef. DODet hangs under DOMast by DOMastId, and LogMast stands alone.
 */
using System.Data;

namespace Common
{
	public class DODS : DataSet
	{
		public DODS()
		{
			DataSetName = "DODS";
			TableDef.Add(this, "DOMast", "DOMastId", "DOMastId BillNo Dt:t LocId mid NoEntryType:i NoMastId Pfix SecId Sfix TNo Vcno:i VcTypeId VcTypeSubId EDT:t R:i T:i");
			TableDef.Add(this, "DODet", "DODetId", "DODetId AcHeadId AcSubId amount:d discount:d disrate:d DOMastId ItmastId ItsubId qty:d rate:d slno:i Tax:d TaxRate:d UnitId EDT:t TNo R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
			TableDef.Relate(this, "DOMast", "DODet", "DOMastId");
		}
	}
}
