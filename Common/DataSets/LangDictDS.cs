/*
 * Builds a DataSet holding a single LangDict table keyed on LangDictId.
 */
using System.Data;

namespace Common
{
	public class LangDictDS : DataSet
	{
		public LangDictDS()
		{
			DataSetName = "LangDictDS";
			TableDef.Add(this, "LangDict", "LangDictId", "LangDictId EngWord Lang LangWord EDT:t TNo R:i T:i");
		}
	}
}
