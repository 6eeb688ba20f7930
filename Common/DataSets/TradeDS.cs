/*
 * Builds a DataSet around a Billmast header, typed as a subclass so it can be reached as a
 * property. Eight child tables hang under it by BillmastId, and AcRefDet and ItRefDet sit one
 * level lower, under AcRefMast and ItRefMast; LogMast has no relation. DataBase writes such a set
 * parents first, deletes children first, and loads it from a Billmast id by following these
 * relations.
 */
using System.Data;

namespace Common
{
	public class TradeDS : DataSet
	{
		/// <summary>
		/// The cast holds only because the constructor adds a BillmastDataTable instance under that
		/// name.
		/// </summary>
		public BillmastDataTable Billmast { get { return (BillmastDataTable)Tables["Billmast"]; } }

		public TradeDS()
		{
			DataSetName = "TradeDS";
			// Passing a constructed BillmastDataTable lets TableDef fill its columns while keeping
			// the subclass type.
			TableDef.Add(this, new BillmastDataTable(), "BillmastId", "BillmastId AcmastId AcSubId BillNo Dt:t FactTableId LocId mid NoEntryType:i NoMastId Pfix PrdTypeId RefNo SecId Sfix Tm:t TNo TotCr:d TotDr:d Vcno:i VcTypeId VcTypeSubId VoFormType:i VoTrTypeId EDT:t R:i T:i");
			TableDef.Add(this, "BillDet", "BillDetId", "BillDetId AcHeadId AcSubId Amount:d BillMastId CessAmt:d CessRate:d discount:d disrate:d Dt:t EdAmount:d EdRate:d ItmastId ItSubId MPurchQty:d MQty:d MSalesQty:d OtherAmt:d PurchQty:d Qty:d Rate:d remark SalesQty:d sd:d sdrate:d Slno:i StdRate:d Tax:d TaxRate:d td:d TPurchQty:d Tqty:d TSalesQty:d UnitId EDT:t TNo R:i T:i");
			TableDef.Add(this, "BillAdd", "BillAddId", "BillAddId Add1 Add2 Add3 BillMastId deliAdd1 deliAdd2 deliAdd3 deliName Name PartyBillNo PartyDt:t PinCode Post TinNo TotMQty:d totNetAmt:d TotQty:d TotTQty:d vehicleno EDT:t TNo R:i T:i");
			TableDef.Add(this, "BillExtra", "BillExtraId", "BillExtraId BillmastId DayBeginDt:t TotInt:d EDT:t TNo R:i T:i");
			TableDef.Add(this, "Narration", "NarrationId", "NarrationId BillmastId Narration EDT:t TNo R:i T:i");
			TableDef.Add(this, "voucher", "VoucherId", "VoucherId AcHeadId AcmastId AcSubId BillMastId CqLeafNo Cr:d Dr:d Dt:t LocID remark SecId slno:i EDT:t TNo R:i T:i");
			TableDef.Add(this, "AcRefMast", "AcRefMastId", "AcRefMastId AcMastId BillMastId RefNo voucherid EDT:t TNo R:i T:i");
			TableDef.Add(this, "AcRefDet", "AcRefDetId", "AcRefDetId AcRefMastid RefType:i EDT:t TNo R:i T:i");
			TableDef.Add(this, "ItRefMast", "ItRefMastId", "ItRefMastId AcmastId Acsubid AgeDt:t BillMastId Dt:t ExpDt:t GoodsMastId ItBatchMastId ItmastId ItRefBaseId LocId MandiMastId PartyBillNo RefType:i SaleRate:d stockbookid TNo TrackNo UnitId VcTypeId VcTypeSubId EDT:t R:i T:i");
			TableDef.Add(this, "ItRefDet", "itRefDetId", "itRefDetId AcMastId Acsubid Amount:d BillDetId BillMastId Dt:t EntryRefId EntryTQty:d flag:i GoodsDetId GoodsMastId ItmastId ItRefBaseId ItRefMastId LocID MandiDetId MandiMastId MPurchQty:d MQty:d MSalesQty:d phyPurchQty:d PhySalesQty:d PurchQty:d Qty:d RackId Rate:d RefType:i SalesQty:d SecId Slno:i TNo TpurchQty:d Tqty:d TsalesQty:d TunitId VcTypeId WorkId EDT:t R:i T:i");
			TableDef.Add(this, "GoodsMast", "GoodsMastId", "GoodsMastId AcheadId AcmastId AcSubId BillmastId BillNo Dt:t LocId mid NoEntryType:i NoMastId Pfix RefNo Remark SecId Sfix TNo Totamt:d Vcno:i VcTypeId VcTypeSubId EDT:t R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
			// Every relation here names BillmastId; child tables that spell it BillMastId are
			// matched by the case-insensitive fallback of column lookup.
			TableDef.Relate(this, "Billmast", "BillDet", "BillmastId");
			TableDef.Relate(this, "Billmast", "BillAdd", "BillmastId");
			TableDef.Relate(this, "Billmast", "BillExtra", "BillmastId");
			TableDef.Relate(this, "Billmast", "Narration", "BillmastId");
			TableDef.Relate(this, "Billmast", "voucher", "BillmastId");
			TableDef.Relate(this, "Billmast", "AcRefMast", "BillmastId");
			TableDef.Relate(this, "Billmast", "ItRefMast", "BillmastId");
			// GoodsMast is a child of Billmast here, whereas in GoodsDS it is the top header
			// table.
			TableDef.Relate(this, "Billmast", "GoodsMast", "BillmastId");
			TableDef.Relate(this, "AcRefMast", "AcRefDet", "AcRefMastId");
			TableDef.Relate(this, "ItRefMast", "ItRefDet", "ItRefMastId");
		}

		/// <summary>
		/// Typed Billmast table whose only addition is a property for its id column.
		/// </summary>
		public class BillmastDataTable : DataTable
		{
			public BillmastDataTable() : base("Billmast") { }
			public DataColumn BillmastIdColumn { get { return Columns["BillmastId"]; } }
		}
	}
}
