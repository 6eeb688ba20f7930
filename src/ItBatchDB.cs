/*
 * Saves and queries batch rows in ItSub and per-location tracking rows in ItRefmast. Saving goes
 * through post: for new entries it first stamps a transaction number, then prepares the DataSet,
 * tracks the change, copies the batch number into the log row and writes ItSub inside one
 * read-committed transaction. Each read builds an SQL string, opens its own connection from a new
 * DataBase, runs the query and disposes the connection before returning. Most string arguments
 * pass through quote before they are placed in quoted literals.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class ItBatchDB
    {
        public ItBatchDB()
        {
        }

        /// <summary>
        /// Returns true after Commit. Every failure, including one from numbering or preparation
        /// before the connection opens, is rethrown as a DALException that carries the message with
        /// " [Updatefailure]" appended and the DataSet. ItSub and LogMast each need at least one
        /// row, since row 0 of both is read or written.
        /// </summary>
        public bool post(ItBatchDS ds, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                if (entry == EntryEnum.New)
                {
                    replanceTranNo(ds);
                }
                dataBase.prepareDsForUpdation(ds, "ItSub", entry);
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dataBase.TrackUpdate(ds, entry, tran, "ItSub", "ItSubId");
                    // Runs after TrackUpdate and before UpdateDataset, copying the first ItSub
                    // row's BatchNo into the first LogMast row.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["ItSub"].Rows[0]["BatchNo"];
                    dataBase.UpdateDataset(ds, entry, tran, "ItSub", "ItSubId");
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                // Disposes the transaction whether Commit ran or an exception was wrapped; tran
                // stays null if the failure came before BeginTransaction.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }

        public void fillByID(ItBatchDS ds, string itSubId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                // Fills ds by ItSubId, and the connection is disposed once filling returns.
                dataBase.FillDatasetByID(ds, conn, "ItSubId", itSubId);
            }
        }

        /// <summary>
        /// Overwrites TNo on the first ItSub row only, using the number from TranDB.getTranNo; any
        /// other rows keep their values.
        /// </summary>
        private void replanceTranNo(ItBatchDS ds)
        {
            string sTranNo = TranDB.getTranNo();
            ds.Tables["ItSub"].Rows[0]["TNo"] = sTranNo;
        }

        /// <summary>
        /// Doubles single quotes so values fit inside quoted SQL literals; null returns null, which
        /// concatenation turns into an empty literal.
        /// </summary>
        private static string quote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public DataSet getItBacthList()
        {
            DataBase dataBase = new DataBase();
            string sqlCmd = @"SELECT ItSub.ItSubId,ItSub.BatchNo,ItSub.ExpDt,ItSub.ManufactDt FROM ItSub WHERE ItSub.R = 0 AND ItSub.T =0 ";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }

        public DataSet getItBacthListByCondi(string condition)
        {
            DataBase dataBase = new DataBase();
            // condition is inserted as-is after R = 0, so it must be a complete SQL predicate.
            // Unlike the other list queries, this one adds no T filter, returns T as a column and
            // orders by TNo descending.
            string sqlCmd = @"SELECT ItSub.ItSubId,ItSub.BatchNo,ItSub.ExpDt,ItSub.ManufactDt,T FROM ItSub WHERE ItSub.R = 0 AND " + condition + " order BY TNO desc";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }

        public DataSet getItBatchNoList()
        {
            DataBase dataBase = new DataBase();
            string sqlCmd = @"SELECT ItSub.ItSubId,ItSub.BatchNo FROM ItSub WHERE ItSub.R = 0 AND ItSub.T = 0";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }

        /// <summary>
        /// Returns the ItSubId for a batch number as text, or an empty string when the scalar call
        /// yields null, as it does when no row matches.
        /// </summary>
        public string getByBatchNo(string batchno)
        {
            DataBase dataBase = new DataBase();
            string sqlCmd = @"SELECT ItSub.ItSubId FROM ItSub WHERE ItSub.R = 0 AND ItSub.BatchNo ='" + quote(batchno) + "'";
            object obj;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(conn, CommandType.Text, sqlCmd);
            }
            if (obj != null)
            {
                return obj.ToString();
            }
            return string.Empty;
        }

        public DataSet getBatchListByItMastId(string itMastId)
        {
            DataBase dataBase = new DataBase();
            string sqlCmd = @"SELECT ItSub.ItSubId, ItSub.BatchNo FROM ItSub WHERE ItSub.R = 0 AND ItSub.T =0 AND ItSub.ItMastID ='" + quote(itMastId) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }

        public DataSet getentityproperty(string itSubID)
        {
            DataBase dataBase = new DataBase();
            string sqlCmd = @"SELECT ItSub.ItMastID, ItSub.BatchNo, ItSub.ExpDt FROM ItSub WHERE (ItSub.R = 0) AND ItSub.ItSubId='" + quote(itSubID) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }

        public DataSet getItTrackNoList(string itmastId, string locId, string trackNo)
        {
            // Derived table that sums PhyBalQty per ItRefmastId for this item and location. The
            // LEFT JOIN keeps tracking rows that have no balance, and ISNULL shows them as 0.
            string itBalSubQry = "(SELECT ItRefmastId, SUM(Trig_CurItem.PhyBalQty) AS PhyBalQty " +
                                "FROM Trig_CurItem WHERE ItmastId = '" + quote(itmastId) + "' AND LocId = '" + quote(locId) + "' GROUP BY ItRefmastId ) AS BatchBalance";
            string sqlCmd = @"SELECT ItRefmast.ItRefmastId,ItRefmast.ItmastId, ItRefmast.TrackNo,ItRefmast.SaleRate,ItRefmast.ExpDt,ISNULL(BatchBalance.PhyBalQty,0) AS PhyBalQty " +
                            " FROM ItRefmast LEFT OUTER JOIN " + itBalSubQry + " ON ItRefmast.ItRefmastId = BatchBalance.ItRefmastId " +
                            " WHERE ItRefmast.ItmastId ='" + quote(itmastId) + "' AND ItRefMast.LocId ='" + quote(locId) + "' AND ItRefMast.R = 0 AND ItRefMast.T = 0";
            DataSet ds = null;
            DataBase dataBase = new DataBase();
            IDbConnection conn = dataBase.GetConnection();
            try
            {
                // When a track number is given, the filtered query runs first. If it is skipped or
                // returns no rows, the unfiltered list for the item and location is returned
                // instead, on the same connection. Both queries sort zero-balance rows last, then
                // by Dt ascending: balances 5, 0, 3 with Dt 2, 1, 3 come out as 5, 3, 0.
                if (!string.IsNullOrEmpty(trackNo))
                {
                    ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCmd + " AND ItRefmast.TrackNO ='" + quote(trackNo) + "' ORDER BY CASE WHEN isnull(BatchBalance.PhyBalQty,0) =0  THEN 1 ELSE 0 END ,ItRefmast.Dt");
                }
                if ((ds == null) || ds.Tables[0].Rows.Count == 0)
                {
                    ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCmd + " ORDER BY CASE WHEN isnull(BatchBalance.PhyBalQty,0) =0  THEN 1 ELSE 0 END ,ItRefmast.Dt");
                }
            }
            finally
            {
                if (conn != null)
                {
                    conn.Dispose();
                }
            }
            return ds;
        }

        public DataSet getItTrackNoListByTrackNo(string itmastid, string locId, string trackno)
        {
            // Matches the exact track number. trackno goes through Utility.CleanString rather than
            // quote, and Settings.dbNoLockString is placed directly after the table name.
            string sqlCmd = @"SELECT ITREFMASTID,TRACKNO FROM ITREFMAST " + Settings.dbNoLockString +
                            " WHERE TRACKNO ='" + Utility.CleanString(trackno) + "' AND R= 0 AND T=0 " +
                            " AND Itmastid ='" + quote(itmastid) + "' AND LocId ='" + quote(locId) + "'";
            DataBase dataBase = new DataBase();
            IDbConnection conn = dataBase.GetConnection();
            DataSet ds;
            try
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            finally
            {
                if (conn != null)
                {
                    conn.Dispose();
                }
            }
            return ds;
        }
    }
}
