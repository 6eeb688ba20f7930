/*
 * Builds a DataSet whose Billmast table is the top parent: ProvTrMast, voucher and Narration hang
 * under it by BillMastId, and ProvTrDet hangs under ProvTrMast. ProvTrMast is added before
 * Billmast, yet the relations make Billmast its parent, so a save order must come from the
 * relations, as DataBase.orderedTables works it out, not from table order.
 */
using System.Data;

namespace Common
{
	public class ProvTrDS : DataSet
	{
		public ProvTrDS()
		{
			DataSetName = "ProvTrDS";
			TableDef.Add(this, "ProvTrMast", "ProvTrMastId", "ProvTrMastId BillMastID FromDt:t TNo ToDt:t VcTypeId EDT:t R:i T:i");
			TableDef.Add(this, "ProvTrDet", "ProvTrDetId", "ProvTrDetId BalsheetAcMastID BalsheetAcSubID IncomeExpAcMastID IncomeExpAcSubID ProvTrMastId EDT:t TNo R:i T:i");
			TableDef.Add(this, "Billmast", "BillmastId", "BillmastId AcmastId AcSubId BillNo Dt:t FactTableId LocId mid NoEntryType:i NoMastId Pfix PrdTypeId RefNo SecId Sfix Tm:t TNo TotCr:d TotDr:d Vcno:i VcTypeId VcTypeSubId VoFormType:i VoTrTypeId EDT:t R:i T:i");
			TableDef.Add(this, "voucher", "VoucherId", "VoucherId AcHeadId AcmastId AcSubId BillMastId CqLeafNo Cr:d Dr:d Dt:t LocID remark SecId slno:i EDT:t TNo R:i T:i");
			TableDef.Add(this, "Narration", "NarrationId", "NarrationId BillmastId Narration EDT:t TNo R:i T:i");
			TableDef.Relate(this, "ProvTrMast", "ProvTrDet", "ProvTrMastId");
			TableDef.Relate(this, "Billmast", "ProvTrMast", "BillMastId");
			TableDef.Relate(this, "Billmast", "voucher", "BillMastId");
			TableDef.Relate(this, "Billmast", "Narration", "BillMastId");
		}
	}
}
