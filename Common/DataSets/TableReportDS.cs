/*
 * Builds a DataSet holding one GQTblMast table keyed on GQTblMastID.
 */
using System.Data;

namespace Common
{
	public class TableReportDS : DataSet
	{
		public TableReportDS()
		{
			DataSetName = "TableReportDS";
			TableDef.Add(this, "GQTblMast", "GQTblMastID", "GQTblMastID Alias mid TableName TNo EDT:t R:i T:i");
		}
	}
}
