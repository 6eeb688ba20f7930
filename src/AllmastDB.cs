namespace DataAccess
{
	/// <summary>
	/// Masters of the Allmast table.
	/// </summary>
	public class AllmastDB
	{
		public AllmastDB()
		{
		}
	}
}
