/*
 * Builds a DataSet of a NoMask table with its nomaskDet rows related by NoMaskId, plus an
 * unrelated LogMast table.
 */
using System.Data;

namespace Common
{
	public class NoMaskDS : DataSet
	{
		public NoMaskDS()
		{
			DataSetName = "NoMaskDS";
			TableDef.Add(this, "NoMask", "NoMaskId", "NoMaskId Name NoWidth:i TNo EDT:t R:i T:i");
			TableDef.Add(this, "nomaskDet", "NoMaskDetId", "NoMaskDetId NomaskID NoMastId EDT:t TNo R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
			TableDef.Relate(this, "NoMask", "nomaskDet", "NoMaskId");
		}
	}
}
