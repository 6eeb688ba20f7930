/*
 * Builds a DataSet of a QuotMast header and its QuotDet lines, related by QuotMastId, plus a
 * LogMast table with no relation; it has the same header-and-lines shape as DODS.
 */
using System.Data;

namespace Common
{
	public class QuotationDS : DataSet
	{
		public QuotationDS()
		{
			DataSetName = "QuotationDS";
			TableDef.Add(this, "QuotMast", "QuotMastId", "QuotMastId BillNo Dt:t LocId mid NoEntryType:i NoMastId Pfix SecId Sfix TNo Vcno:i VcTypeId VcTypeSubId EDT:t R:i T:i");
			TableDef.Add(this, "QuotDet", "QuotDetId", "QuotDetId AcHeadId AcSubId amount:d discount:d disrate:d ItmastId ItsubId qty:d QuotMastId rate:d slno:i Tax:d TaxRate:d UnitId EDT:t TNo R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
			TableDef.Relate(this, "QuotMast", "QuotDet", "QuotMastId");
		}
	}
}
