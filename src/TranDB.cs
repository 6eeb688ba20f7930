using System.Data;

namespace DataAccess
{
	/// <summary>
	/// Hands out transaction numbers from the central counter.
	/// </summary>
	public class TranDB
	{
		/// <summary>The next transaction number: unique, and ascending also as text.</summary>
		public static string getTranNo()
		{
			DataBase dataBase = new DataBase();
			using (IDbConnection conn = dataBase.GetConnection())
			{
				IDbTransaction tran = conn.BeginTransaction(IsolationLevel.Serializable);
				dataBase.ExecuteScalar(null, tran, "UPDATE TranCounter SET LastTNo = LastTNo + 1");
				long tNo = System.Convert.ToInt64(dataBase.ExecuteScalar(null, tran, "SELECT LastTNo FROM TranCounter"));
				tran.Commit();
				return tNo.ToString("D12");
			}
		}
	}
}
