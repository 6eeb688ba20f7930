/*
 * Stores and reads narration master records. post runs the NarrationU duplicate check and the
 * three DataBase update steps inside one ReadCommitted transaction on one connection, and commits
 * only after all of them succeed. A duplicate throws before anything is written. The read methods
 * each open their own connection, build a text query filtered on R = 0 and return a filled
 * DataSet. The list methods splice a caller-supplied SQL condition in after "AND".
 */
using System;
using System.Data;
using Common;
using System.Data.SqlClient;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DataAccess
{
    public class NarrationMastDB
    {
        /// <summary>
        /// Validation looks only at Rows[0] of the NarrationMast table, so that table must hold at
        /// least one row or the index throws.
        /// </summary>
        public bool post(NarrationMastDS narrationMastDS, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction dbTran = null;
            try
            {
                using (IDbConnection dbConn = dataBase.GetConnection())
                {

                    dbTran = dbConn.BeginTransaction(IsolationLevel.ReadCommitted);
                    if (!validateNarrationU(narrationMastDS.Tables["NarrationMast"].Rows[0], entry, dbTran, dataBase))
                    {
                        throw new Exception("DUPLICATE NARRATION, VERFIY");
                    }

                    // The three steps share dbTran, so the commit below applies their writes
                    // together; if any step throws, Commit is skipped and the finally block
                    // disposes the uncommitted transaction.
                    dataBase.prepareDsForUpdation(narrationMastDS, "NarrationMast", entry);
                    dataBase.TrackUpdate(narrationMastDS, entry, dbTran, "NarrationMast", "NarrationMastId");
                    dataBase.UpdateDataset(narrationMastDS, entry, dbTran, "NarrationMast", "NarrationMastId");
                    dbTran.Commit();

                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // dbTran is still null when BeginTransaction never ran, for example when
                // GetConnection throws.
                if (dbTran != null)
                {
                    dbTran.Dispose();
                }
            }
        }

        /// <summary>
        /// Fills the caller's DataSet in place with the record whose NarrationMastId matches;
        /// nothing is returned.
        /// </summary>
        public void fillByID(NarrationMastDS narrationMastDS, string narrationMastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(narrationMastDS, dbConn, "NarrationMastId", narrationMastId);
            }
        }

        /// <summary>
        /// Returns false only when another active record in the same LocId already has this
        /// NarrationU. For a new entry, any match fails. On edit, a match fails only if its ID
        /// differs, so saving record N1 unchanged passes but giving it text already held by N2
        /// fails. An empty NarrationU skips the check.
        /// </summary>
        private bool validateNarrationU(DataRow myNarrationMastRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            bool isNarrationUNew = true;
            if (myNarrationMastRow["NarrationU"].ToString() != string.Empty)
            {
                string strNarrationMastIDU = getNarrationMastIdByNarrationU(myNarrationMastRow["NarrationU"].ToString(), tran, dataBase,myNarrationMastRow["LocId"].ToString());
                if ((strNarrationMastIDU != null) && (strNarrationMastIDU != ""))
                {
                    if (entry == EntryEnum.New)
                    {
                        isNarrationUNew = false;
                    }
                    else
                    {
                        if (strNarrationMastIDU != myNarrationMastRow["NarrationMastID"].ToString())
                        {
                            isNarrationUNew = false;   
                        }

                    }
                }
            }
            return isNarrationUNew;
        }

        /// <summary>
        /// Looks up an active record with this text in the given location through the post
        /// transaction. A null result is treated as free by validateNarrationU.
        /// </summary>
        private string getNarrationMastIdByNarrationU(string narrationU, IDbTransaction tran, DataBase dataBase,string locID)
        {
            string strCmdU = "SELECT NarrationMastID FROM NarrationMast " + Settings.dbNoLockString + " WHERE R = 0 " +
                            " AND NarrationU ='" + Utility.CleanString(narrationU) + "' AND LocId ='" + escapeSql(locID) + "'";

            return (string)dataBase.ExecuteScalar(tran, CommandType.Text, strCmdU);

        }

        /// <summary>
        /// Returns all columns of the active record with this ID.
        /// </summary>
        public DataSet getentityproperty(string narrationMastId)
        {
            string strCmd = "SELECT NarrationMast.* FROM NarrationMast " + Settings.dbNoLockString +
                            " WHERE NarrationMast.R = 0 AND NarrationMast.NarrationMastId='" + escapeSql(narrationMastId) + "'";

            DataSet tempDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                tempDataSet = dataBase.ExecuteDataset(dbConn, CommandType.Text, strCmd);
            }
            return tempDataSet;
        }

        /// <summary>
        /// filterCondiString is inserted verbatim after "R = 0 AND", so it must be a non-empty SQL
        /// condition; an empty string leaves "AND ORDER BY", which the server rejects. VcTypeId
        /// '#ALL' is shown as ALL. The left join keeps narrations with no matching group, whose
        /// name comes back NULL. Rows are ordered newest TNO first.
        /// </summary>
        public DataSet getNarrationMastList(string filterCondiString)
        {
            string strCmd = "SELECT NarrationMast.NarrationMastID, NarrationMast.NarrationU,(CASE WHEN NarrationMast.VcTypeId ='#ALL' THEN 'ALL' ELSE VoucherBillTypeGrp.Name end) as VctypeName, NarrationMast.MID, NarrationMast.UN," +
                            "NarrationMast.T  FROM NarrationMast " + Settings.dbNoLockString +
                            " LEFT OUTER JOIN  VoucherBillTypeGrp " +
                            Settings.dbNoLockString +
                            " ON NarrationMast.VcTypeId = VoucherBillTypeGrp.VoucherbilltypeId " +
                            " WHERE NarrationMast.R = 0 AND " + filterCondiString + " ORDER BY NarrationMast.TNO DESC";

            DataSet tempDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                tempDataSet = dataBase.ExecuteDataset(dbConn, CommandType.Text, strCmd);

            }

            return tempDataSet;
        }

        /// <summary>
        /// Like getNarrationMastList, but it also requires T = 0, returns only ID and text, and
        /// sorts alphabetically by NarrationU; the condition must likewise be non-empty.
        /// </summary>
        public DataSet getNarration(string filterCondiSting)
        {
            string strCmd = "SELECT NarrationMastID, NarrationU FROM NarrationMast " + Settings.dbNoLockString +
                      " WHERE R = 0 AND T = 0 AND " + filterCondiSting + " ORDER BY NarrationU";

            DataSet tempDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                tempDataSet = dataBase.ExecuteDataset(dbConn, CommandType.Text, strCmd);

            }

            return tempDataSet;
        }

        /// <summary>
        /// Doubles single quotes for the quoted literals above: a'b becomes a''b, and null becomes
        /// empty.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
}
