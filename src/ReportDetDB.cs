/*
 * Loads and saves report definitions held in a ReportDetDS, and reads single values of a report by
 * ReportId. post stamps a transaction number on the Report rows before preparing the dataset. It
 * then runs TrackUpdate, UpdateDataset and Commit on one ReadCommitted transaction, and rethrows
 * any failure as a DALException.
 */
using System;
using System.Data;
using Common;
using Common.Model;


namespace DataAccess
{
	public class ReportDetDB     
	{
		public ReportDetDB()
		{ 

		}		
	
		public void fillByID(DataSet ds,string reportId) 
		{ 			
			DataBase db=new DataBase();			
			using(IDbConnection conn = db.GetConnection())
			{
				db.FillDatasetByID(ds, conn, "ReportId", reportId);
			}	
			
		}

		public bool post(ReportDetDS reportDetDS ,EntryEnum entry)
		{
			try{
				DataBase dataBase=null;
				dataBase = new DataBase();
				// Runs before prepareDsForUpdation, so the stamped TNO is already in the dataset
				// when it is prepared and written.
				replanceTranNo(reportDetDS);
				dataBase.prepareDsForUpdation(reportDetDS, "Report", entry);
				using(IDbConnection conn =dataBase .GetConnection())
				{
                    IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
					
					dataBase.TrackUpdate(reportDetDS, entry, tran, "Report", "ReportId");
					dataBase.UpdateDataset(reportDetDS, entry, tran, "Report", "ReportId");
					
					tran.Commit();
				}	
						
				return true;
			}
			catch(Exception ex){
				throw new DALException(ex.Message + " [Updatefailure]" , ex, reportDetDS);
			}

		}


		private void replanceTranNo(DataSet ds)
		{
			string tranNo=string.Empty;
			tranNo=TranDB.getTranNo();
			foreach(DataRow dr in ds.Tables["Report"].Rows)
			{
				// Reading or writing a column of a Deleted row throws
				// DeletedRowInaccessibleException, so those rows are skipped.
				if(dr.RowState != DataRowState.Deleted)
				{
					dr["TNO"]=tranNo;
				}
				
			}		
		}


		/// <summary>
		/// Returns the scalar result cast to string when a report with this id and R and T at 0
		/// exists. Returns an empty string when the result is null or DBNull.
		/// </summary>
		public string getReportIDIsExist(string  reportId)
		{
			DataBase dataBase=new DataBase();
			string command="SELECT ReportId,Remark FROM Report where Report.R=0 and Report.T=0 and Report.ReportId='" + (reportId ?? string.Empty).Replace("'", "''") + "'";
			string retRemark=string.Empty;
			using(IDbConnection conn = dataBase.GetConnection())
			{
				object retObj= dataBase.ExecuteScalar(conn, CommandType.Text, command);
				if(retObj!=null && retObj!=DBNull.Value)
				{
					retRemark=(string)retObj;					
				}
			}
			return retRemark;
		}

		/// <summary>
		/// condi is appended as-is after AND and must be a complete predicate. ReportId is returned
		/// twice, the second time under the alias ReportName.
		/// </summary>
		public DataSet getByCondi(string condi)
		{       
			DataBase dataBase=new DataBase();
			DataSet dataSet;
			string command="SELECT ReportId,ReportId as ReportName,Remark FROM Report where Report.R=0 and Report.T=0 and " 
								+ condi;
			using(IDbConnection conn = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);
			}
			return dataSet;
		}

		/// <summary>
		/// Returns an empty string when no report matches or FormID is NULL.
		/// </summary>
		public string getFormID(string reportID)
		{
			string command="SELECT FormID FROM Report WHERE ReportId ='" + (reportID ?? string.Empty).Replace("'", "''") + "' AND R = 0 AND T = 0";
			DataBase dataBase = new DataBase();
			object formID;
			using(IDbConnection conn =dataBase.GetConnection())
			{
				formID = dataBase.ExecuteScalar(conn, CommandType.Text, command);
			}			
			if(formID != null && formID != DBNull.Value) return formID.ToString();
			return string.Empty;		
		}
	}
}
