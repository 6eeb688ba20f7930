/*
 * Builds a DataSet of a PLCodeMast table, with int, decimal and string code columns, plus an
 * unrelated LogMast table.
 */
using System.Data;

namespace Common
{
	public class PlCodeMastDS : DataSet
	{
		public PlCodeMastDS()
		{
			DataSetName = "PlCodeMastDS";
			TableDef.Add(this, "PLCodeMast", "PLCodeMastId", "PLCodeMastId DecValue:d IntCode:i IsAllow:i NameK PLCode PLCodeName PLEntityId PLParentId remark StrCode Type:i EDT:t TNo R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
		}
	}
}
