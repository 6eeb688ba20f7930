/*
 * Reads and writes RepAcLink rows and looks up related RepAcLinkDet ids. Each query and save
 * method opens its own connection from a new DataBase object and closes it in a using block before
 * returning. Every SQL text built here passes account ids through escapeSql and keeps only rows
 * whose R and T columns are both zero. The scalar lookups turn a missing or DBNull result into an
 * empty string. post and postOrder write a dataset inside a ReadCommitted transaction and wrap any
 * failure in a DALException that carries the dataset.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{

	/// <summary>
	/// DataAccess for RepAcLink
	/// </summary>
	public class RepAcLinkDB
	{
		/// <summary>
		/// Doubles each single quote so the value stays inside a quoted SQL literal, e.g. a'b
		/// becomes a''b. Null stays null, and concatenating null gives the empty literal ''.
		/// </summary>
		private static string escapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Saves the dataset's RepAcLink changes for the given entry kind and returns true.
		/// Otherwise it throws DALException with the original exception inside and "
		/// [Updatefailure]" appended to its message.
		/// </summary>
		public bool post(RepAcLinkDS repAcLinkDS, EntryEnum entry)
		{
			//Master Parts
			DataBase dataBase =new DataBase();
			// Declared outside the try so the finally block can dispose the transaction even when
			// a step throws.
			IDbTransaction tran=null;
            try
            {
                using (IDbConnection connection = dataBase.GetConnection())
                {
                    tran = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Prepare, track and update run in this order on one transaction. Commit is
                    // reached only if all three return, so a failure leaves the work uncommitted.
                    dataBase.prepareDsForUpdation(repAcLinkDS, "RepAcLink", entry);
                    dataBase.TrackUpdate(repAcLinkDS, entry, tran, "RepAcLink", "RepAcLinkId");
                    dataBase.UpdateDataset(repAcLinkDS, entry, tran, "RepAcLink", "RepAcLinkId");
                    tran.Commit();
                    return true;
                }
            }
		
            catch(Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, repAcLinkDS);
            }
            finally
            {
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
		}	
		/// <summary>
		/// Loads the record whose RepAcLinkId matches into the given dataset.
		/// </summary>
		public void fillByID(RepAcLinkDS repAcLinkDS,string repAcLinkID)
		{
		    DataBase dataBase=new DataBase();
		    using(IDbConnection connection =dataBase.GetConnection())
		    {
		        dataBase.FillDatasetByID(repAcLinkDS,connection,"RepAcLinkId",repAcLinkID);		
                
		    }
		
		}		
        /// <summary>
        /// Looks up a RepAcLinkDet id by both the account and head ids, returning the scalar result
        /// as text or an empty string when nothing is found.
        /// </summary>
        public string getIDbyAcMastID(string strAcMastID, string strAcHeadID)
        {

            object retVal;

            string strCommand = " SELECT RepAcLinkDetID From RepAcLinkDet where AcMastID='" + escapeSql(strAcMastID) + "'" +
                " and  AcHeadID='" + escapeSql(strAcHeadID) + "' and R=0 and T=0 ";
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                retVal = dataBase.ExecuteScalar(dbConnection, CommandType.Text, strCommand);
            }
            if (retVal != null && retVal != System.DBNull.Value)
            {
                return retVal.ToString();
            }
            else
            {
                return string.Empty;
            }
        }


		/// <summary>
		/// Same pattern as getIDbyAcMastID, but reads RepAcLinkID from RepAcLink by account id
		/// alone.
		/// </summary>
		public string getFactTableIDbyAcMastID(string strAcMastID)
		{

            object retVal;

			string strCommand = " SELECT RepAcLinkID From RepAcLink where AcMastID='"+escapeSql(strAcMastID)+"' and R=0 and T=0 ";
			DataBase dataBase =new DataBase();
			using(IDbConnection dbConnection =dataBase.GetConnection())
			{
			    retVal =dataBase.ExecuteScalar(dbConnection,CommandType.Text,strCommand);
			}
			if(retVal !=null && retVal != System.DBNull.Value)
			{
				return retVal.ToString();
			}
			else
			{
				return string.Empty;
			}
		}

		public System.Data.DataSet getRepAcLinkList(string strLinkAcID)
		{
			
			DataBase dataBase =new DataBase();
			// Settings.dbNoLockString is placed straight after the table name, and rows come back
			// sorted by printorder.
			string strSQLCmd=" Select * FROM RepAcLink "+Settings.dbNoLockString+
			" where AcMastID='"+escapeSql(strLinkAcID)+"' and R=0 and T=0 order by printorder";
			System.Data.DataSet retValue;
			using(IDbConnection connection=dataBase.GetConnection())
			{
				retValue= dataBase.ExecuteDataset(connection,System.Data.CommandType.Text,strSQLCmd);
			}
			return retValue;

		}
		/// <summary>
		/// The dataset is prepared before the connection opens. Only Update entries reach
		/// UpdateDataset, so any other entry value commits an empty transaction.
		/// </summary>
		public void postOrder(System.Data.DataSet repOrderDS, EntryEnum entry)
		{
		    try
		    {
			//Master Parts
			DataBase dataBase =new DataBase();
			 dataBase.prepareDsForUpdationWithoutEDT(repOrderDS);
			using(IDbConnection connection =dataBase.GetConnection())
			{
				IDbTransaction tran = connection.BeginTransaction(IsolationLevel.ReadCommitted);
		
				if(entry == EntryEnum.Update)
				{
					dataBase.UpdateDataset(repOrderDS,entry,tran);
				}
				tran.Commit();
			}
		    }
		
		    catch(Exception ex)
		    {
		    
				// The message is fixed text; the cause is kept only as the inner exception.
				throw new DALException("Updataion failure",ex,repOrderDS);			
		    }
		
			
		}

		public DataSet getDispNameListByAcMastID(string strAcMastID)
		{
			DataBase dataBase = new DataBase();
	
			string strSQLCmd = " Select RepAcLinkID, DispName FROM RepAcLink "+Settings.dbNoLockString+
			" where AcMastID='"+escapeSql(strAcMastID)+"' and R=0 and T=0 order by PrintOrder,DispName";

			DataSet retDataSet;
			using(System.Data.IDbConnection connection = dataBase.GetConnection())
			{
				retDataSet = dataBase.ExecuteDataset(connection,CommandType.Text,strSQLCmd);
			}
			return retDataSet;
		}

        public string getRepAcLinkIDByAcMastID(string strAcMastID)
        {

            // Top 1 with this ordering picks the row listed first by getDispNameListByAcMastID.
            // Convert.ToString turns null or DBNull into an empty string.
            string strCommand = " SELECT Top 1 RepAcLinkID From RepAcLink where AcMastID='" + escapeSql(strAcMastID) + "' and R=0 and T=0 order by PrintOrder,DispName";

            DataBase dataBase = new DataBase();
            string id;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                id = System.Convert.ToString(dataBase.ExecuteScalar(dbConnection, CommandType.Text, strCommand));
            }


            return id;
        
        }
		
	}
}
