/*
 * Saves and reads PinMast entries, with the reads mostly going through PinMastView. post opens its
 * own connection and ReadCommitted transaction. It rejects a Post value already held by a
 * different row, then prepares, tracks and writes the PinMast tables and commits. Each read method
 * opens its own connection and runs one text query. Ids are quote-escaped, while condition strings
 * are inserted verbatim.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class PinMastDB
    {
        public bool post(PinMastDS pinMastDS, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            System.Data.IDbTransaction tran = null;
            try
            {
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // The duplicate lookup runs on the same transaction before the dataset is
                    // prepared, so it reads the row's raw Post value. Only row 0 is checked.
                    if (!validatePost(pinMastDS.Tables["PinMast"].Rows[0], entry, tran, dataBase))
                    {
                        throw new Exception("DUPLICATE POST");
                    }
                    dataBase.prepareDsForUpdation(pinMastDS, "PinMast", entry);
                    dataBase.TrackUpdate(pinMastDS, entry, tran, "PinMast", "PinMastId");
                   dataBase.UpdateDataset(pinMastDS, entry, tran, "PinMast", "PinMastId");
                  
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception err)
            {
                // The message is fixed text; the underlying cause, including "DUPLICATE POST", is
                // kept only as the inner exception.
                throw new Common.DALException("Updataion failure" , err, pinMastDS);
            }
            finally
            {
                if (tran != null)
                {
                    // The transaction is disposed whether the post committed or threw.
                    tran.Dispose();
                }
            }
        }

        public void fillByID(PinMastDS pinMastDS, string paraPinMastID)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(pinMastDS, conn, "PinMastId", paraPinMastID);
            }
        }
        /// <summary>
        /// validates post and Pincode for duplicates
        /// </summary>
        private bool validatePost(DataRow myPinMastRow, EntryEnum entry, System.Data.IDbTransaction tran, DataBase dataBase)
        {
            bool valid = true;
            // An empty Post skips the lookup entirely, so any number of rows may have a blank
            // Post.
            if (myPinMastRow["Post"].ToString() != string.Empty)
            {
                string postPinMastId = getPinMastIDByPost(myPinMastRow["Post"].ToString(), tran, dataBase);
                if (postPinMastId != null && postPinMastId != string.Empty)
                {
                    // For a new entry, any existing row with this Post makes it invalid.
                    if (entry == EntryEnum.New)
                    {
                        valid = false;
                    }
                    else
                    {
                        // For an edit, a match is allowed only if it is the row itself. If row X
                        // is being saved and the lookup returns X, it stays valid; if it returns
                        // Y, it is invalid.
                        if (postPinMastId != myPinMastRow["PinMastId"].ToString())
                        {
                            valid = false;
                        }
                    }
                }
            }
            return valid;
        }
        public DataSet getPinMastList(string paraCondiString)
        {
            // paraCondiString forms the whole WHERE clause and cannot be empty. T is returned with
            // each row, and the newest TNO comes first.
            string strSQL = "SELECT PinMastID, PinCode, Post, PostK ,T "
                                + " FROM PinMastView " + Settings.dbNoLockString + " "
                                + " WHERE " + paraCondiString
                                + " ORDER BY TNO DESC";
            DataSet pinMastDS;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                pinMastDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return pinMastDS;
        }
        public DataSet getEntityProperty(string paraPinMastID)
        {
            // Returns every column of the view for one PinMastID.
            string strSQL = "SELECT PinMastView.* FROM PinMastView  " + Settings.dbNoLockString + " "
                          + " WHERE PinMastID ='" + escapeSql(paraPinMastID) + "'";
            DataSet pinMastDS;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                pinMastDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return pinMastDS;
        }

        private string getPinMastIDByPost(string paraPost, System.Data.IDbTransaction tran, DataBase dataBase)
        {
            // The argument is trimmed before the lookup, but the stored Post column is compared as
            // stored. The query runs on the caller's transaction rather than on a new connection.
            string strSQL = "SELECT PinMastId FROM PinMast " + Settings.dbNoLockString + "  "
                + " WHERE Post ='" + escapeSql(paraPost.Trim()) + "'";
            // The direct cast requires the scalar to be a string or null; any other type throws
            // InvalidCastException.
            string pinMastID = (string)dataBase.ExecuteScalar(tran, CommandType.Text, strSQL);
            return pinMastID;
        }

        public DataSet getPinAndPostList()
        {
            // No filter is applied, so every row in the view is returned, sorted by Post.
            string strSQL = "SELECT PinMastID, PinCode, Post "
                                + " FROM PinMastView " + Settings.dbNoLockString + " "
                                + " ORDER BY Post";
            DataSet pinMastDS;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                pinMastDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return pinMastDS;
        }
        public DataSet getByPinMastID(string paraPinMastID)
        {
            string strSQL = "SELECT PinMastID, PinCode, Post, PostK "
                            + " FROM PinMastView " + Settings.dbNoLockString + " "
                            + " WHERE PinMastID ='" + escapeSql(paraPinMastID) + "'";
            DataSet pinMastDS;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                pinMastDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return pinMastDS;
        }
        public string getDistrictIDByPinMastID(string paraPinMastID)
        {
            string strSQL = "SELECT DistrictID FROM PinMastView " + Settings.dbNoLockString + " "
                          + " WHERE PinMastID = '" + escapeSql(paraPinMastID) + "'";
            DataBase dataBase = new DataBase();
            object value;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                value = dataBase.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            // Both a missing row and a null DistrictID give string.Empty.
            if (value != null && (value != System.DBNull.Value))
            {
                return value.ToString();
            }
            return string.Empty;
        }

        private static string escapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal; null
            // passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
   
}
