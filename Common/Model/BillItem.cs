namespace Common.Model
{
	/// <summary>
	/// The trading account and sub-account of an item.
	/// </summary>
	public class BillItem
	{
		public string acmastID;
		public string acsubID;
	}
}
