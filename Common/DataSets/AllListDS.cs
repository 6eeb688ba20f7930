/*
 * An empty DataSet whose only setup is its DataSetName.
 */
using System.Data;

namespace Common
{
	public class AllListDS : DataSet
	{
		public AllListDS()
		{
			DataSetName = "AllListDS";
		}
	}
}
