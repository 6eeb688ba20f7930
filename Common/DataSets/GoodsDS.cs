/*
 * Builds a DataSet around a GoodsMast header: GoodsDet, GoodsAdd and ItRefMast rows are tied to it
 * by GoodsMastId, and ItRefDet rows are tied to each ItRefMast by ItRefMastId. LogMast stands
 * apart with no relation. All tables are added before any relation, because TableDef.Relate looks
 * both tables up by name.
 */
using System.Data;

namespace Common
{
	public class GoodsDS : DataSet
	{
		public GoodsDS()
		{
			DataSetName = "GoodsDS";
			TableDef.Add(this, "GoodsMast", "GoodsMastId", "GoodsMastId AcheadId AcmastId AcSubId BillmastId BillNo Dt:t LocId mid NoEntryType:i NoMastId Pfix RefNo Remark SecId Sfix TNo Totamt:d Vcno:i VcTypeId VcTypeSubId EDT:t R:i T:i");
			TableDef.Add(this, "GoodsDet", "GoodsDetId", "GoodsDetId Amount:d Discount:d disrate:d GoodsmastId ItmastId ItSubId MPurchQty:d MQty:d MSalesQty:d PurchQty:d Qty:d Rate:d SalesQty:d slno:i Tax:d TaxRate:d TPurchQty:d Tqty:d TSalesQty:d UnitId EDT:t TNo R:i T:i");
			TableDef.Add(this, "GoodsAdd", "GoodsAddId", "GoodsAddId Add1 add2 Add3 GoodsMastId Name PartyBillNo PartyDt:t PhoneCode PhoneNo PinCode post StockAge:i EDT:t TNo R:i T:i");
			TableDef.Add(this, "ItRefMast", "ItRefMastId", "ItRefMastId AcmastId Acsubid AgeDt:t BillMastId Dt:t ExpDt:t GoodsMastId ItBatchMastId ItmastId ItRefBaseId LocId MandiMastId PartyBillNo RefType:i SaleRate:d stockbookid TNo TrackNo UnitId VcTypeId VcTypeSubId EDT:t R:i T:i");
			TableDef.Add(this, "ItRefDet", "itRefDetId", "itRefDetId AcMastId Acsubid Amount:d BillDetId BillMastId Dt:t EntryRefId EntryTQty:d flag:i GoodsDetId GoodsMastId ItmastId ItRefBaseId ItRefMastId LocID MandiDetId MandiMastId MPurchQty:d MQty:d MSalesQty:d phyPurchQty:d PhySalesQty:d PurchQty:d Qty:d RackId Rate:d RefType:i SalesQty:d SecId Slno:i TNo TpurchQty:d Tqty:d TsalesQty:d TunitId VcTypeId WorkId EDT:t R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
			TableDef.Relate(this, "GoodsMast", "GoodsDet", "GoodsMastId");
			TableDef.Relate(this, "GoodsMast", "GoodsAdd", "GoodsMastId");
			// ItRefMast hangs under the header while ItRefDet hangs under ItRefMast, a two-level
			// chain that DataBase.orderedTables follows, so ItRefMast is written before ItRefDet.
			TableDef.Relate(this, "GoodsMast", "ItRefMast", "GoodsMastId");
			TableDef.Relate(this, "ItRefMast", "ItRefDet", "ItRefMastId");
		}
	}
}
