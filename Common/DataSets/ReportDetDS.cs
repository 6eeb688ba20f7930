/*
 * Builds a DataSet holding one Report table keyed on ReportId.
 */
using System.Data;

namespace Common
{
	public class ReportDetDS : DataSet
	{
		public ReportDetDS()
		{
			DataSetName = "ReportDetDS";
			TableDef.Add(this, "Report", "ReportId", "ReportId FormID Remark TNo EDT:t R:i T:i");
		}
	}
}
