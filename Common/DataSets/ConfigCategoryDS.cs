/*
 * Builds a DataSet with a single ConfigCategory table keyed on ConfigCategoryId through TableDef.
 */
using System.Data;

namespace Common
{
	public class ConfigCategoryDS : DataSet
	{
		public ConfigCategoryDS()
		{
			DataSetName = "ConfigCategoryDS";
			TableDef.Add(this, "ConfigCategory", "ConfigCategoryId", "ConfigCategoryId Name ParentId TNo Type:i EDT:t R:i T:i");
		}
	}
}
