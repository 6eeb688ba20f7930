namespace Common.Model
{
	/// <summary>
	/// A document number: prefix, running number and suffix, and the whole number.
	/// </summary>
	public class Number
	{
		public string no = "";
		public string pPfix = "";
		public string vcNo = "";
		public string sPfix = "";
	}
}
