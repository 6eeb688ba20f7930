/*
 * Builds a DataSet around a Billmast header, with BillExtra, Narration, voucher, AcRefMast and
 * ItRefMast hanging under it by BillmastId, and AcRefDet under AcRefMast; LogMast stands apart.
 * Unlike TradeDS, Billmast here is a plain DataTable, and the set holds no ItRefDet table.
 */
using System.Data;

namespace Common
{
	public class VoucherDS : DataSet
	{
		public VoucherDS()
		{
			DataSetName = "VoucherDS";
			TableDef.Add(this, "Billmast", "BillmastId", "BillmastId AcmastId AcSubId BillNo Dt:t FactTableId LocId mid NoEntryType:i NoMastId Pfix PrdTypeId RefNo SecId Sfix Tm:t TNo TotCr:d TotDr:d Vcno:i VcTypeId VcTypeSubId VoFormType:i VoTrTypeId EDT:t R:i T:i");
			TableDef.Add(this, "voucher", "VoucherId", "VoucherId AcHeadId AcmastId AcSubId BillMastId CqLeafNo Cr:d Dr:d Dt:t LocID remark SecId slno:i EDT:t TNo R:i T:i");
			TableDef.Add(this, "BillExtra", "BillExtraId", "BillExtraId BillmastId DayBeginDt:t TotInt:d EDT:t TNo R:i T:i");
			TableDef.Add(this, "Narration", "NarrationId", "NarrationId BillmastId Narration EDT:t TNo R:i T:i");
			TableDef.Add(this, "AcRefMast", "AcRefMastId", "AcRefMastId AcMastId BillMastId RefNo voucherid EDT:t TNo R:i T:i");
			TableDef.Add(this, "AcRefDet", "AcRefDetId", "AcRefDetId AcRefMastid RefType:i EDT:t TNo R:i T:i");
			TableDef.Add(this, "ItRefMast", "ItRefMastId", "ItRefMastId AcmastId Acsubid AgeDt:t BillMastId Dt:t ExpDt:t GoodsMastId ItBatchMastId ItmastId ItRefBaseId LocId MandiMastId PartyBillNo RefType:i SaleRate:d stockbookid TNo TrackNo UnitId VcTypeId VcTypeSubId EDT:t R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
			TableDef.Relate(this, "Billmast", "BillExtra", "BillmastId");
			TableDef.Relate(this, "Billmast", "Narration", "BillmastId");
			TableDef.Relate(this, "Billmast", "voucher", "BillmastId");
			TableDef.Relate(this, "Billmast", "AcRefMast", "BillmastId");
			// ItRefMast's column is BillMastId; lookup by name matches it without regard to case.
			TableDef.Relate(this, "Billmast", "ItRefMast", "BillmastId");
			TableDef.Relate(this, "AcRefMast", "AcRefDet", "AcRefMastId");
		}
	}
}
