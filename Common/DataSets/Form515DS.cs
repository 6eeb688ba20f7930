/*
 * Builds a DataSet of a form515 table keyed on Form515Id and a LogMast table, with no relation
 * between them; untyped names become string columns.
 */
using System.Data;

namespace Common
{
	public class Form515DS : DataSet
	{
		public Form515DS()
		{
			DataSetName = "Form515DS";
			TableDef.Add(this, "form515", "Form515Id", "Form515Id Add1 Add2 Add3 DcDate:t DcNo DT:t Form515No GoodsDesc GOODSMASTID LocId Name Net:d NoMastId Pfix Pincode Post Remark Secid Sfix TNo totqty:d TotTqty:d Vcno:i VehicleNo EDT:t R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
		}
	}
}
