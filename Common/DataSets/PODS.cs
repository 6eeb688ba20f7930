/*
 * Builds a DataSet around a POMast header, with PODet and POAdd rows under it by POMastId.
 * PORefDet has two parents, PORefMast by PoRefMastId and PODet by PODetId, so a parents-first save
 * must place it after both. LogMast stands apart.
 */
using System.Data;

namespace Common
{
	public class PODS : DataSet
	{
		public PODS()
		{
			DataSetName = "PODS";
			TableDef.Add(this, "POMast", "POMastId", "POMastId AcmastId AcSubId BillNo Dt:t LocId mid NoEntryType:i NoMastId Pfix Remark SecId Sfix TNo Totamt:d Vcno:i VcTypeId VcTypeSubId EDT:t R:i T:i");
			TableDef.Add(this, "PODet", "PODetId", "PODetId AcHeadId AcSubId amount:d discount:d disrate:d ItmastId ItSubId mqty:d POMastId Qty:d rate:d slno:i Tax:d TaxRate:d tqty:d UnitId EDT:t TNo R:i T:i");
			TableDef.Add(this, "POAdd", "POAddId", "POAddId Add1 add2 Add3 Name PartyBillNo PhoneCode PhoneNo PinCode POMastId post StockAge:i EDT:t TNo R:i T:i");
			TableDef.Add(this, "PORefMast", "PoRefMastId", "PoRefMastId Dt:t PartyBillNo RefType:i TNo TrackNo VcTypeId EDT:t R:i T:i");
			TableDef.Add(this, "PORefDet", "poRefDetId", "poRefDetId dt:t EntryRefId flag:i ItmastId PODetId PoRefBaseId PoRefMastId RackId EDT:t TNo R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
			TableDef.Relate(this, "POMast", "PODet", "POMastId");
			TableDef.Relate(this, "POMast", "POAdd", "POMastId");
			TableDef.Relate(this, "PORefMast", "PORefDet", "PoRefMastId");
			// A second parent relation for PORefDet; DataBase.orderedTables prefers a table whose
			// parent tables are all placed, so PORefDet comes after both PODet and PORefMast.
			TableDef.Relate(this, "PODet", "PORefDet", "PODetId");
		}
	}
}
