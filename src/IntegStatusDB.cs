/*
 * Reads sync status per location: for each location it returns the location name, the latest
 * SyncMast to-date as text and the last backup date, keeping only rows whose to-date is the
 * largest one for that location under the caller's condition.
 */
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
	/// <summary>
	/// Summary description for IntegStatusDB.
	/// </summary>
	public class IntegStatusDB
	{
		public IntegStatusDB()
		{
		}
		
		public DataSet getIntegrationStatusByCondi(string commonCondiString)
		{
			// The caller's condition is inserted twice, in the outer filter and in the subquery,
			// where only SyncMast is in scope, so it may name only SyncMast columns. Style 120
			// renders the to-date as yyyy-mm-dd hh:mi:ss, which sorts like the date itself, so
			// locid joined to that text matches the per-location MAX only for the latest sync.
			string mySqlText = "SELECT LocSec.Name,CAST(SyncMast.Tdt AS VARCHAR) AS ToDate, LastBackupdt as Last_Backup_Date "
							+ "  FROM  SyncMast "
							+ "  INNER JOIN LocSec ON SyncMast.LocId=LocSec.LocSecId AND LocSec.R=0 AND LocSec.T=0 "
							+ "  WHERE SyncMast.R=0 AND SyncMast.T=0 "
							+ "  AND " + commonCondiString
                            + " and syncmast.locid+convert(char(20),syncmast.tdt,120) "
                            + "       in ( Select locid+max(convert(char(20),syncmast.tdt,120)) "
                            + "            from syncmast where syncmast.r=0 and syncmast.t=0 "
                            + " AND " + commonCondiString 
                            + "      group by locid ) order by locsec.name,syncmast.tdt,syncmast.fdt ";

			DataBase dataBase = new DataBase();
			DataSet ds;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {                
                ds=dataBase.ExecuteDataset(dbConnection,CommandType.Text,mySqlText);
            }
            return ds;
		}
	}
}
