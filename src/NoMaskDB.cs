/*
 * Reads and saves NoMask records through the shared DataBase helper, opening a connection per call
 * and disposing it before returning. Lookups build SQL text by putting caller values inside quoted
 * literals after escape doubles their single quotes. post is the one write path: it runs
 * TrackUpdate and UpdateDataset inside one ReadCommitted transaction and wraps any failure in a
 * DALException that carries the dataset.
 */
using System;
using System.Data;
using Common;
using System.Data.SqlClient;

namespace DataAccess
{

    public class NoMaskDB
    {

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s; null is returned as null, which string concatenation then renders as
        /// nothing between the quotes.
        /// </summary>
        private static string escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void fillByID(NoMaskDS ds, string noMaskID)
        {
            DataBase dbase = new DataBase(); 
            using (IDbConnection conn = dbase.GetConnection())
            {
                dbase.FillDatasetByID(ds, conn, "NoMaskID", noMaskID);
            }
        }

        /// <summary>
        /// Stamps TNo on the first NoMask row with the number from TranDB.getTranNo, so the table
        /// must already hold at least one row.
        /// </summary>
        private void replanceTranNo(NoMaskDS ds)
        {
            string tranNo = TranDB.getTranNo();

            DataRow dr = ds.Tables["NoMask"].Rows[0];
            dr["TNo"] = tranNo;
        }

        /// <summary>
        /// prepareDsForUpdation runs before the connection opens; TrackUpdate and UpdateDataset
        /// then share myTrans, so their changes are committed together. Returns true only after
        /// Commit; any exception, including a missing row, is rethrown as DALException with "
        /// [Updatefailure]" appended to its message.
        /// </summary>
        public bool post(NoMaskDS ds, EntryEnum entry)
        {
            try
            {
                DataBase dbase = new DataBase(); 
                dbase.prepareDsForUpdation(ds, "NoMask", entry);
                using (IDbConnection conn = dbase.GetConnection())
                {
                    IDbTransaction myTrans = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                    dbase.TrackUpdate(ds, entry, myTrans, "NoMask", "NoMaskID");
                    
                    // Copies the NoMask ID into LogDesc of the first LogMast row between tracking
                    // and updating; both LogMast and NoMask must hold a row 0 here.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["NoMask"].Rows[0]["NoMaskId"];
                    dbase.UpdateDataset(ds, entry, myTrans, "NoMask", "NoMaskID");

                    myTrans.Commit();

                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
        }


        public DataSet getNoMaskList()
        {
            DataBase dbase = new DataBase(); 
            // Lists only NoMask rows whose R and T are both 0; dbNoLockString is placed directly
            // after the table name.
            string SqlText = @" SELECT NoMaskId,Name,NoWidth ,T FROM NOMASK  " + Common.Settings.dbNoLockString +
                             " where R=0  and  T = 0";

            DataSet ds;
            using (IDbConnection conn = dbase.GetConnection())
            {
                ds = dbase.ExecuteDataset(conn, CommandType.Text, SqlText);
            }
            return ds;
        }

        public DataSet NoMaskDependency(string strNoMaskID)
        {
            DataBase dbase = new DataBase(); 
            string query = " SELECT NoMastId,Name from NoMaskDependency " +Common.Settings.dbNoLockString + 
                                " where NomaskID ='" + escape(strNoMaskID) + "'";

            // The finally block disposes the connection whether the query returns or throws.
            IDbConnection conn = dbase.GetConnection();
            try
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, query);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }

        /// <summary>
        /// Returns the NoMaskId for a NoMast ID, or an empty string when the scalar is null or
        /// DBNull.
        /// </summary>
        public string getNoMaskIDByNoMastID(string strNoMastID)
        {
            DataBase dbase = new DataBase(); 
            string query = " SELECT NoMaskId from NoMaskDependency " + Common.Settings.dbNoLockString  + 
                                " where NomastID ='" + escape(strNoMastID) + "'";

            IDbConnection conn = dbase.GetConnection();
            object val;
            try
            {
                val = dbase.ExecuteScalar(conn, CommandType.Text, query);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }

            if(val!=null && val!=DBNull.Value)
                return val.ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// Returns every nomaskDet column for one NoMask ID, keeping only rows with r and t both 0.
        /// </summary>
        public DataSet GetNoMaskDetByNoMaskID(string strNoMaskID)
        {
            DataBase dbase = new DataBase(); 
            string query = " SELECT * from  nomaskDet" + Common.Settings.dbNoLockString + 
                            " where r = 0 and t = 0 and  NomaskID ='" + escape(strNoMaskID) + "'";

            IDbConnection conn = dbase.GetConnection();
            try
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, query);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }

        /// <summary>
        /// Same lookup as getNoMaskIDByNoMastID but without dbNoLockString, and a null, DBNull or
        /// empty result yields "#NOMASK1" instead of an empty string.
        /// </summary>
        public string getNoMaskIdByNoMastID(string strNoMastId)
        {
            string SqlText = "  SELECT  NoMaskId FROM   NoMaskDependency where NoMastId='" + escape(strNoMastId) + "'";
            object val;
            DataBase dbase = new DataBase(); 
            using (IDbConnection conn = dbase.GetConnection())
            {
                val = dbase.ExecuteScalar(conn, CommandType.Text, SqlText);
            }
            if (val != null && val != DBNull.Value && val.ToString() != string.Empty)
                return val.ToString();
            else
                return "#NOMASK1";
        }
    }
}
