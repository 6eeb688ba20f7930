/*
 * Reads and writes Company data and the financial-year setup of the current location. post(ds,
 * entry) saves an edited CompanyDS in one transaction, and fillByID loads one by CompanyId. post()
 * writes the year range from Settings.locationInfo into LocSec and makes sure a matching FinPeriod
 * row exists. The other methods each read one Company column or list through a fresh DataBase and
 * connection, mostly from rows with R and T both zero.
 */
using System;
using Common;
using Common.Model;

namespace DataAccess {
	/// <summary>
	/// Summary description for CompanyDB.
	/// </summary>
	public class CompanyDB
	{
		/// <summary>
		/// Tracks and then saves the Company table inside one ReadCommitted transaction. It returns
		/// true only after Commit. Any failure is rethrown as a DALException whose message has "
		/// [Updatefailure]" appended, together with the inner exception and the dataset.
		/// </summary>
		public bool post(CompanyDS ds,EntryEnum entry)
		{
			DataBase dtb = new DataBase();
			System.Data.IDbTransaction dbTransaction = null;
			try 
			{
				// ExtendedProperties is a Hashtable-style collection whose Add throws on a
				// duplicate key. Adding the flag only when it is absent lets post run more than
				// once on the same dataset.
				if(!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
				{
					ds.ExtendedProperties.Add("PrepareDSForUpdation",true);
				}
				using(System.Data.IDbConnection dbConnection=dtb.GetConnection())
				{
					// BeginTransaction is called straight on the new connection, so GetConnection
					// must return an open one. TrackUpdate runs before UpdateDataset, and both use
					// this transaction.
					dbTransaction = dbConnection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
					dtb.TrackUpdate(ds, entry, dbTransaction, "Company" , "CompanyId");
					dtb.UpdateDataset(ds, entry, dbTransaction, "Company" , "CompanyId");
					dbTransaction.Commit();
					return true;
				}
			}
			catch (Exception e) 
			{
				throw new DALException (e.Message + " [Updatefailure]", e, ds);
			}
			finally
			{
				// The transaction is disposed on every path, including after a failure that
				// happens before Commit.
				if(dbTransaction != null) {dbTransaction.Dispose();}
			}
		}

		public void fillByID (CompanyDS ds,string companyId)
		{
			DataBase dtb = new DataBase ();
			
			using(System.Data.IDbConnection dbConnection= dtb.GetConnection()) 
			{
				// read for an update
				dtb.FillDatasetByID(ds, dbConnection, "CompanyId", companyId);
			}				
		}

		private void setData(CompanyDS ds) 
		{
			DataBase db = new DataBase ();
			string tNo = ds.Tables["Company"].Rows[0]["TNO"].ToString();
			object entryDate = db.GetEntrydt();
			foreach(System.Data.DataTable DT in ds.Tables) 
			{
				foreach(System.Data.DataRow dr in DT.Rows) 
				{
					if (dr.RowState != System.Data.DataRowState.Deleted)
					{
						dr["EDT"] = entryDate;
						if(tNo != null && tNo != string.Empty) {dr["TNO"] = tNo;}
					}
				}
			}
		}

		public System.Data.DataSet getCompanyInfo() 
		{
			DataBase dtb = new DataBase();
			string strSql = "SELECT Company.* FROM Company " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0";
			using(System.Data.IDbConnection dbConnection = dtb.GetConnection()) 
			{
				return dtb.ExecuteDataset(dbConnection, System.Data.CommandType.Text, strSql);
			}

		}

		/// <summary>
		/// Runs three statements in one transaction. It sets LocSec's year start and end for the
		/// current location, then looks for a FinPeriod with the same dates. It inserts a FinPeriod
		/// only when that lookup returns no rows, so repeated calls add no duplicate for the same
		/// range.
		/// </summary>
		public bool post() 
		{
			DataBase db = new DataBase();

			string yearStDt = Settings.locationInfo.yearStartDt;
			string yearEdDt = Settings.locationInfo.yearEndDt;
			
			string companySql = "UPDATE LocSec SET LocSec.YearStartDt = '" + yearStDt + 
				"',LocSec.YearEndDt = '" + yearEdDt + "' WHERE LocSec.LocSecId = '" +
				Settings.locationInfo.locationID + "' AND LocSec.R = 0 AND LocSec.T = 0 ";

			string getFinPeriodIDSql = "SELECT FinPeriodId FROM FinPeriod WHERE     (R = 0) AND (T = 0) AND YearStartDt ='" + 
				yearStDt + "' AND YearEndDt ='" + yearEdDt + "'";

			System.Data.DataSet ds;
			string finPeriodId = "#F";
			//The financial year formation
			DateTime stDt = DateTime.Parse(yearStDt);
			string strStYear = stDt.Year.ToString();
			int strStLength = strStYear.Length;
			DateTime edt = DateTime.Parse(yearEdDt);
			string strEdYear = edt.Year.ToString();
			int strEdLength = strEdYear.Length;			
			// The id is "#F" followed by the last two digits of each year. For example, a start
			// year ending in 23 and an end year ending in 24 give "#F2324".
			finPeriodId += strStYear.Substring(strStLength-2 ,2);
			finPeriodId += strEdYear.Substring(strEdLength-2,2);

			string finPeriodInsertSql = "INSERT INTO FinPeriod (FinPeriodId,YearStartDt,YearEndDt,LocId) VALUES ('" + 
				finPeriodId + "','" + yearStDt + "','" + yearEdDt + "','" + Settings.locationInfo.locationID + "')";
			try 
			{
				using(System.Data.IDbConnection dbConnection = db.GetConnection())
				{
					System.Data.IDbTransaction dbTransaction = dbConnection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
					db.ExecuteNonQuery (dbTransaction, System.Data.CommandType.Text, companySql);
					ds = db.ExecuteDataset (dbTransaction, System.Data.CommandType.Text, getFinPeriodIDSql);
					if(ds.Tables[0].Rows.Count == 0 || ds.Tables[0] == null) 
					{
						db.ExecuteNonQuery (dbTransaction, System.Data.CommandType.Text, finPeriodInsertSql);
					}	
					dbTransaction.Commit();
					return true;
				}
			}
			catch(Exception ex) 
			{
				// The new exception's message is the full ToString text of the original, stack
				// trace included, and no inner exception is attached.
				throw new Exception (ex.ToString());
			}
		}

		public void updateSoftwareID (string softwareID) 
		{
			// The UPDATE has no WHERE clause, so every Company row gets the new softwareid. Quotes
			// are doubled and null becomes an empty string.
			string sqlUpdate = "UPDATE company set softwareid ='" + (softwareID ?? string.Empty).Replace("'", "''") + "'";

			DataBase db = new DataBase();
			using(System.Data.IDbConnection dbCon = db.GetConnection()) 
			{
				db.ExecuteNonQuery(dbCon, System.Data.CommandType.Text, sqlUpdate);			
			}
		}

		/// <summary>
		/// condiString follows "R = 0 AND" as raw SQL. T is returned as a column but not filtered,
		/// so rows with any T come back.
		/// </summary>
		public System.Data.DataSet getCompanyListByCondi(string condiString) 
		{
			DataBase dtb = new DataBase ();
			string strSql;
			strSql = @"SELECT  CompanyId,ActivePhid, CompanyName, AddLockDt, EditLockDt,T  FROM Company " + Settings.dbNoLockString + 
				" WHERE R = 0 AND " + condiString + " ORDER BY CompanyName";
			System.Data.IDbConnection dbConnection = dtb.GetConnection();
			System.Data.DataSet dsCompanyList;
			try 
			{
				dsCompanyList = dtb.ExecuteDataset(dbConnection,System.Data.CommandType.Text,strSql);
			}
			finally 
			{
				if(dbConnection != null) {dbConnection.Dispose();}
			}
			return dsCompanyList;
		}

		public string getMajorVer(string filterCondiString) 
		{
			//no need to have a parameterised sqlstring
			string sqlSelect = "SELECT MajorVer FROM Company " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0  AND " + filterCondiString;
			DataBase dtb = new DataBase();
			string majorVer;
			using(System.Data.IDbConnection dbCon = dtb.GetConnection()) 
			{
				// The cast passes a null result through as null. A DBNull or other non-string
				// value makes the cast throw InvalidCastException; getScriptVer and getActivePhID
				// behave the same way.
				majorVer = (string)dtb.ExecuteScalar(dbCon, System.Data.CommandType.Text, sqlSelect);
			}
			return majorVer;
		}
		public string getScriptVer(string filterCondiString) 
		{
			//no need to have a parameterised sqlstring
			string sqlSelect = "SELECT ScriptVer FROM Company " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0  AND " + filterCondiString;
			DataBase dtb = new DataBase();
			string scriptVer;
			using(System.Data.IDbConnection dbCon = dtb.GetConnection()) 
			{
				scriptVer = (string)dtb.ExecuteScalar(dbCon, System.Data.CommandType.Text, sqlSelect);
			}
			return scriptVer;
		}

		public string getSendTno() 
		{
			DataBase dtb = new DataBase();
			string strSql;
			strSql = "SELECT sendTno FROM Company " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 ";
			string tNo;
			using(System.Data.IDbConnection dbConnection = dtb.GetConnection()) 
			{
				tNo = dtb.ExecuteScalar(dbConnection, System.Data.CommandType.Text, strSql).ToString();
			}
			dtb = null;
			return tNo;
		}
		public string getVersionDt() 
		{
			string strSql = "SELECT VersionDt FROM Company " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0";
			object sv;
			DataBase dtb = new DataBase();
			using (System.Data.IDbConnection dbConnection = dtb.GetConnection()) 
			{
				sv = dtb.ExecuteScalar(dbConnection, System.Data.CommandType.Text, strSql);
			}
			// A null result becomes an empty string. Any other value is converted with ToString,
			// and DBNull converts to an empty string as well.
			if(sv != null) {return sv.ToString();}
			return string.Empty;
		}
		/// <summary>
		/// A non-empty strConnection sends the query to that database, using the default provider
		/// name. Null or empty falls back to the default DataBase. No dbNoLock text is added here.
		/// </summary>
		public string getLastSendTNo(string strConnection) 
		{
			DataBase dtb;
			if(strConnection != null && strConnection != string.Empty) 
			{
				dtb = new DataBase(DataBase.getDefaultProviderName(), strConnection);
			}
			else 
			{
				dtb = new DataBase();
			}
			// MAX over no matching rows gives SQL NULL, which arrives as DBNull and is returned as
			// an empty string.
			string strSql = "SELECT MAX(LastSendTNo) FROM Company WHERE R = 0 AND T = 0";
			object tNo;
			using(System.Data.IDbConnection dbConnection = dtb.GetConnection()) 
			{
				tNo = dtb.ExecuteScalar(dbConnection, System.Data.CommandType.Text, strSql);
			}
			if(tNo != System.DBNull.Value && tNo != null) 
			{return tNo.ToString();}
			return string.Empty;
		}
		public string getActivePhID() 
		{
			string sqlSelect = "SELECT ActivePhID FROM Company " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0";
			DataBase dtb = new DataBase();
			string phID;
			using(System.Data.IDbConnection dbCon = dtb.GetConnection()) 
			{
				phID = (string)dtb.ExecuteScalar(dbCon, System.Data.CommandType.Text, sqlSelect);
			}
			return phID;
		}
		public string getMAC_Address() 
		{
			string sqlSelect = "SELECT AuthorisedPC FROM Company WHERE R = 0 AND T = 0";
			DataBase dtb = new DataBase();
			string macAddr;
			using(System.Data.IDbConnection dbCon = dtb.GetConnection()) 
			{
				macAddr = (string)dtb.ExecuteScalar(dbCon, System.Data.CommandType.Text, sqlSelect);
			}
			return macAddr;
		}
	}
}
