/*
 * Builds a DataSet holding a single PinMast table keyed on PinMastId.
 */
using System.Data;

namespace Common
{
	public class PinMastDS : DataSet
	{
		public PinMastDS()
		{
			DataSetName = "PinMastDS";
			TableDef.Add(this, "PinMast", "PinMastId", "PinMastId PinCode Post PostK DistrictId EDT:t TNo R:i T:i");
		}
	}
}
