/*
 * Answers single-value questions about accounts with parameterized SQL, opening a fresh connection
 * through DataBase for each call. Each query binds its id to @p0 and reads only rows with R = 0.
 */
using System;
using System.Data;

namespace DataAccess
{
	/// <summary>
	/// Facts of accounts and their sub-accounts.
	/// </summary>
	public class AccountDB
	{
		/// <summary>Whether live sub-accounts hang under the account.</summary>
		public bool isHasSubAc(string acmastId)
		{
			// Live here also needs T = 0; any count above zero yields true.
			return Convert.ToInt32(scalar("SELECT COUNT(*) FROM AcSub WHERE AcParentId = @p0 AND R = 0 AND T = 0", acmastId)) > 0;
		}

		public string getAcActIdByID(string id)
		{
			return Convert.ToString(scalar("SELECT AcActID FROM AcSub WHERE AcMastId = @p0 AND R = 0", id));
		}

		public string getAcSuperIDByID(string id)
		{
			return Convert.ToString(scalar("SELECT AcSuperID FROM AcSub WHERE AcMastId = @p0 AND R = 0", id));
		}

		private object scalar(string sql, string id)
		{
			DataBase dataBase = new DataBase();
			using (IDbConnection conn = dataBase.GetConnection())
			{
				return dataBase.ExecuteScalar(conn, null, sql, id);
			}
		}
	}
}
