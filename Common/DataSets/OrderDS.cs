/*
 * Builds a DataSet around an OrderMast header, with OrderDet rows and OrdtrackMast rows each
 * hanging under it by OrderMastId, plus an unrelated LogMast table.
 */
using System.Data;

namespace Common
{
	public class OrderDS : DataSet
	{
		public OrderDS()
		{
			DataSetName = "OrderDS";
			TableDef.Add(this, "OrderMast", "OrderMastId", "OrderMastId AcmastId AcSubId BillNo Dt:t LocId mid NoEntryType:i NoMastId PartyBillNo Pfix PrdTypeId SecId Sfix TNo Vcno:i VcTypeId VcTypeSubId EDT:t R:i T:i");
			TableDef.Add(this, "OrderDet", "OrderDetId", "OrderDetId ItmastId ItSubId OrdermastId UnitId EDT:t TNo R:i T:i");
			TableDef.Add(this, "OrdtrackMast", "OrdtrackMastId", "OrdtrackMastId acmastid AcSubId ItBatchMastId ItmastId PartyBillNo Qty:d TrackNo UnitId OrderMastId EDT:t TNo R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
			// OrderDet spells the column OrdermastId; the relation finds it through the
			// case-insensitive fallback of column lookup.
			TableDef.Relate(this, "OrderMast", "OrderDet", "OrderMastId");
			TableDef.Relate(this, "OrderMast", "OrdtrackMast", "OrderMastId");
		}
	}
}
