/*
 * Reads account lists from the AcAct and AcHoBrAct tables and returns them as DataSets. Each
 * method builds its own SQL, opens a connection through a new DataBase, runs one query and
 * disposes the connection before returning. The DataSet is already filled, so it stays usable
 * afterwards. The AcAct queries keep rows with T and R both zero, sort by name, and put the
 * Settings.dbNoLockString text right after the table name.
 */
using System;
using Common;

namespace DataAccess {

	/// <summary>
	/// Summary description for AcActDB.
	/// </summary>
	public class AcActDB {

		public AcActDB() {
		}

		public System.Data.DataSet getAcActNameList() {
			DataBase dtb = new DataBase();
			
			string strSql;
			string dbNoLock = Settings.dbNoLockString;
			strSql = "SELECT AcAct.acactid, AcAct.name FROM  AcAct " + dbNoLock + " WHERE  (T = 0) AND (R = 0) ORDER BY AcAct.name ";

			using(System.Data.IDbConnection dbConnection = dtb.GetConnection()) {
				return dtb.ExecuteDataset(dbConnection,System.Data.CommandType.Text,strSql);
			}
		}

		/// <summary>
		/// strCondi is appended after an AND as raw SQL, so it must be a complete boolean
		/// expression. Unlike getAcActNameList, this also returns the Type column.
		/// </summary>
		public System.Data.DataSet getAcActNameListByCondi(string strCondi) {
			DataBase dtb = new DataBase();
			string strSql;
			string dbNoLock = Settings.dbNoLockString;
			strSql = "SELECT AcAct.acactid, AcAct.name,AcAct.Type FROM  AcAct " + dbNoLock + " WHERE  (T = 0) AND (R = 0) and  " + strCondi + " ORDER BY AcAct.name ";
			System.Data.IDbConnection dbConnection = dtb.GetConnection();
			System.Data.DataSet dsAcAct;
			try {
				dsAcAct = dtb.ExecuteDataset(dbConnection,System.Data.CommandType.Text,strSql);
			}
			finally {
				if(dbConnection != null) {dbConnection.Dispose();}
			}
			return dsAcAct;
		}


		/// <summary>
		/// Reads every AcHoBrAct row, with no T or R filter, ordered by Name.
		/// </summary>
		public System.Data.DataSet getHoBranchAct() {
			string dbNoLock = Settings.dbNoLockString;
			
			string strSql = "SELECT AcActId, Name FROM AcHoBrAct " + dbNoLock + " ORDER BY Name";
			
			DataBase dtb = new DataBase();

			using(System.Data.IDbConnection dbConnection = dtb.GetConnection()) {
				return dtb.ExecuteDataset(dbConnection,System.Data.CommandType.Text,strSql);
			}
		}

		public System.Data.DataSet getBySuperId(string strAcSuperID) 
		{
			DataBase dtb = new DataBase();
			string dbNoLock = Settings.dbNoLockString;
			string strSql;
			// Single quotes are doubled so the id stays one SQL literal, and null becomes an empty
			// id. The '#ACACTGENERAL' row is returned together with the matching rows, whatever
			// its AcSuperId.
			strSql = "SELECT AcAct.acactid, AcAct.name FROM  AcAct " + dbNoLock + " WHERE  (T = 0) AND (R = 0)  and  (AcSuperId ='" +
				(strAcSuperID ?? string.Empty).Replace("'", "''") + "' OR AcActId ='#ACACTGENERAL') ORDER BY AcAct.name ";
			System.Data.IDbConnection dbConnection = dtb.GetConnection();
			System.Data.DataSet dsAcAct;
			try 
			{
				dsAcAct = dtb.ExecuteDataset(dbConnection,System.Data.CommandType.Text,strSql);
			}
			finally 
			{
				if(dbConnection != null) {dbConnection.Dispose();}
			}
			return dsAcAct;
		}
	}
}
