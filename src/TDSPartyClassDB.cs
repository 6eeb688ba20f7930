/*
 * Returns TDSPartyClass rows with R and T equal to 0 and TYPE equal to 2, narrowed by a caller
 * condition and sorted by ClassName. Each call uses a fresh connection.
 */
using Common;
using System.Data;

namespace DataAccess
{
	/// <summary>
	/// Summary description for TdsPartyClassDB.
	/// </summary>
	public class TDSPartyClassDB
	{
		public DataSet getTDSPartyClassList(string filterCondiString)
		{
			string strSql;

			// filterCondiString sits between AND and ORDER BY, so it must be a complete, non-empty
			// expression.
			strSql = "SELECT TDSPartyClassID, ClassName, TDSPartyTypeCode " + " FROM " + " TDSPartyClass  " + Settings.dbNoLockString + " " + " WHERE R = 0 AND T = 0 AND TYPE = 2  AND  " + filterCondiString + " ORDER BY ClassName"; 
						
			DataBase dataBase = new DataBase();
			
			using(IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn,CommandType.Text,strSql);
			}
		}
	}
	
}
