/*
 * Builds a DataSet holding one Company table, keyed on CompanyId, whose columns and types come
 * from TableDef's spec string.
 */
using System.Data;

namespace Common
{
	public class CompanyDS : DataSet
	{
		public CompanyDS()
		{
			DataSetName = "CompanyDS";
			TableDef.Add(this, "Company", "CompanyId", "CompanyId ActivePhid AddLockDt:t AuthorisedPC CompanyName EditLockDt:t EDT:t LastSendTNo MajorVer ScriptVer sendTno softwareid TNo VersionDt:t R:i T:i");
		}
	}
}
