/*
 * Lists TDSNature entries of type 2 that belong to one entity.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{

	/// <summary>
	/// DataAccess for TDSNature
	/// </summary>
	public class TDSNatureDB
	{
		private static string escapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

        /// <summary>
        /// Returns TDSNatureID and TDSNname for the entity id, limited to rows with R and T both
        /// zero.
        /// </summary>
        public DataSet getByTDSNentityID(string tDSNEntityID)
        {
			DataBase dataBase =new DataBase();
			
			string strSQLCmd = "SELECT  TDSNatureID, TDSNname  FROM TDSNature  "+Settings.dbNoLockString+
			"  WHERE R = 0 AND T = 0  AND TYPE = 2  AND TDSNEntityId ='"+escapeSql(tDSNEntityID)+"'";

			DataSet retValue;

			using(IDbConnection dbConnection =dataBase.GetConnection())
			{
				retValue= dataBase.ExecuteDataset(dbConnection,System.Data.CommandType.Text,strSQLCmd);
			}
			return retValue;
		}
	}
}
