/*
 * Saves and queries PrdSlabTr records and their detail slabs. post writes a PrdSlabTrDS through
 * the three DataBase update steps in one transaction, and wraps any failure, together with the
 * DataSet, in a DALException. Most lookups build text queries filtered on R = 0, with T = 0 added
 * in the "Top" and detail variants. getPeriodSlab and getAmountSlab call stored procedures with
 * typed parameters. Every method opens and disposes its own connection, so they can be called in
 * any order.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Common;
using System.ServiceModel;
using System.ServiceModel.Channels;


namespace DataAccess
{
    public class PrdSlabTrDB
    {
        /// <summary>
        /// No validation runs before writing; prepare, track and update all use dbTran, so the
        /// single Commit publishes their changes together and an exception before it leaves nothing
        /// committed.
        /// </summary>
        public bool post(PrdSlabTrDS prdSlabTrDS, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction dbTran = null;
            try
            {
                using (IDbConnection dbConn = dataBase.GetConnection())
                {

                    dbTran = dbConn.BeginTransaction(IsolationLevel.ReadCommitted);
                   
                    dataBase.prepareDsForUpdation(prdSlabTrDS, "PrdSlabTr", entry);
                    dataBase.TrackUpdate(prdSlabTrDS, entry, dbTran, "PrdSlabTr", "PrdSlabTrId");
                    dataBase.UpdateDataset(prdSlabTrDS, entry, dbTran, "PrdSlabTr", "PrdSlabTrId");
                    dbTran.Commit();
                    
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from GetConnection, surfaces as a DALException
                // carrying the message, the original exception and the DataSet being saved.
                throw new DALException("Updataion failure", ex, prdSlabTrDS);
            }
            finally
            {
                if (dbTran != null)
                {
                    dbTran.Dispose();
                }
            }
        }

        /// <summary>
        /// Fills the caller's DataSet in place with the PrdSlabTr row matching prdSlabTrId.
        /// </summary>
        public void fillByID(PrdSlabTrDS prdSlabTrDS, string prdSlabTrId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(prdSlabTrDS, dbConn, "PrdSlabTrId", prdSlabTrId);
            }
        }

        /// <summary>
        /// Returns all columns of the active record with this ID; unlike the list queries, it does
        /// not add Settings.dbNoLockString.
        /// </summary>
        public DataSet getentityproperty(string prdSlabTrId)
        {
            string strCmd = "SELECT PrdSlabTr.* FROM PrdSlabTr " +
                             "WHERE (PrdSlabTr.R = 0) AND " +
                             " PrdSlabTr.PrdSlabTrId='" + escapeSql(prdSlabTrId) + "'";
            DataSet tempDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                tempDataSet = dataBase.ExecuteDataset(dbConn, CommandType.Text, strCmd);
            }
            return tempDataSet;
        }

        /// <summary>
        /// paraCondiString goes in verbatim after "R = 0 AND" and must be non-empty. The inner join
        /// keeps only records whose PrdSlabTypeId matches an Allmast row with R = 0. Rows of any T
        /// value are returned, newest TNO first.
        /// </summary>
        public DataSet getPrdSlabTrList(string paraCondiString)
        {
            string strCmd = "SELECT PrdSlabTr.PrdSlabTrId,PrdSlabTr.Dt,PrdSlabTr.Name " +
                            ",PrdSlabTr.T, PrdSlabTr.GQOperatorID, PrdSlabTr.FLimit, PrdSlabTr.TLimit, " +
                            " PrdSlabTr.IntwlPrd, PrdSlabTr.IntwlPrdtype " +
                            " FROM PrdSlabTr " + Settings.dbNoLockString +
                            " INNER JOIN Allmast " + Settings.dbNoLockString + " ON" +
                            " PrdSlabTr.PrdSlabTypeId = Allmast.allmastid " +
                            " AND Allmast.R = 0 " +
                            " WHERE PrdSlabTr.R = 0 AND " + paraCondiString + " ORDER BY PrdSlabTr.TNO DESC";
            
            DataSet tempDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                tempDataSet = dataBase.ExecuteDataset(dbConn, CommandType.Text, strCmd);
            }
            return tempDataSet;
        }

        /// <summary>
        /// Uses the same join and columns as getPrdSlabTrList but also requires T = 0 and keeps
        /// only the first row by TNO descending, so the result is the matching record with the
        /// highest TNO.
        /// </summary>
        public DataSet getTopPrdSlabTrList(string paraCondiString)
        {
            string strCmd = "SELECT TOP 1 PrdSlabTr.PrdSlabTrId,PrdSlabTr.Dt,PrdSlabTr.Name " +
                           ",PrdSlabTr.T, PrdSlabTr.GQOperatorID, PrdSlabTr.FLimit, PrdSlabTr.TLimit, " +
                           " PrdSlabTr.IntwlPrd, PrdSlabTr.IntwlPrdtype " +
                           " FROM PrdSlabTr " + Settings.dbNoLockString +
                           " INNER JOIN Allmast " + Settings.dbNoLockString + " ON" +
                           " PrdSlabTr.PrdSlabTypeId = Allmast.allmastid " +
                           " AND Allmast.R = 0 " +
                           " WHERE PrdSlabTr.R = 0 AND PrdSlabTr.T = 0 AND " + paraCondiString + " ORDER BY PrdSlabTr.TNO DESC";

            DataSet tempDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                tempDataSet = dataBase.ExecuteDataset(dbConn, CommandType.Text, strCmd);
            }
            return tempDataSet;
        }

        /// <summary>
        /// Returns the record of this type in force on wefDt: among active rows dated on or before
        /// it, the one with the highest TNO, which need not have the latest DT. Example: with TNO 5
        /// dated the 1st and TNO 7 dated the 10th, asking for the 15th gives TNO 7, and asking for
        /// the 5th gives TNO 5. No match gives an empty string.
        /// </summary>
        public string getTopPrdSlabTrID(string prdSlabTypeId, string wefDt)
        {
            
            wefDt = Utility.CleanDate(wefDt);

            string strCmd = "SELECT TOP 1 PrdSlabTr.PrdSlabTrId " +
                            " FROM PrdSlabTr " + Settings.dbNoLockString +
                            " WHERE PrdSlabTr.R = 0 AND PrdSlabTr.T = 0 AND " +
                            " PrdSlabTypeId ='" + escapeSql(prdSlabTypeId) + "' AND DT <='" + wefDt + "'" +
                            " ORDER BY PrdSlabTr.TNO DESC";

            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                 object objectValue = dataBase.ExecuteScalar(dbConn, CommandType.Text, strCmd);
                 if (objectValue != null && objectValue != DBNull.Value)
                 {
                     return objectValue.ToString();
                 }
                 else
                 {
                     return string.Empty;
                 }
            }
        }

        /// <summary>
        /// Lists ID and name of the active records of one slab type, in no set order.
        /// </summary>
        public DataSet getPrdSlabTrNameByPrdSlabTypeID(string paraPrdSlabTypeID)
        {
            string strCmd = "SELECT PrdSlabTrID, Name FROM PrdSlabTr WHERE R = 0 AND PrdSlabTypeId = '" + escapeSql(paraPrdSlabTypeID) + "'";

            DataSet tempDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                tempDataSet = dataBase.ExecuteDataset(dbConn, CommandType.Text, strCmd);
            }
            return tempDataSet;
        }

        /// <summary>
        /// Calls GetPrdSlabTrDet with the ID and two dates. DateTime.Parse reads fromDate and
        /// toDate with the current culture and throws FormatException before the procedure runs if
        /// either is not a date.
        /// </summary>
        public DataSet getPeriodSlab(string prdSlabTrID, string fromDate, string toDate)
        {
            DataBase dataBase = new DataBase();
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetPrdSlabTrDet");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addInParameter(cmd, "@prdslabtrid", DbType.String, prdSlabTrID);
                dataBase.addInParameter(cmd, "@fdt", DbType.DateTime, DateTime.Parse(fromDate));
                dataBase.addInParameter(cmd, "@Tdt", DbType.DateTime, DateTime.Parse(toDate));

                ds = dataBase.ExecuteDataset(dbConn, cmd);
            }

            return ds;
        }

        /// <summary>
        /// Calls GetAmtSlabTrDet with the ID and the amount as typed parameters, so the amount
        /// reaches the procedure as a decimal rather than text.
        /// </summary>
        public DataSet getAmountSlab(string prdSlabTrID, decimal amount)
        {
            DataBase dataBase = new DataBase();
            DataSet ds;
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetAmtSlabTrDet");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addInParameter(cmd, "@prdslabtrid", DbType.String, prdSlabTrID);
                dataBase.addInParameter(cmd, "@Amt", DbType.Decimal, amount);

                ds = dataBase.ExecuteDataset(dbConn, cmd);
            }

            return ds;
        }

        /// <summary>
        /// Lists detail rows from PrdSlabTrDetALL for active records with T = 0. paraCondiString is
        /// appended after the last AND and must be non-empty. No ORDER BY is given, so row order is
        /// whatever the server returns.
        /// </summary>
        public DataSet getPrdSlabTrDetListBycondi(string paraCondiString)
        {
            string strCmd = "SELECT PrdSlabTr.PrdSlabTrID, PrdSlabTrDetALL.PrdSlabTrDetID, PrdSlabTrDetALL.Name, PrdSlabTrDetALL.PrdSlSubType, " +
                       " PrdSlabTrDetALL.PrdSlSubTypeName " +
                       "FROM PrdSlabTr INNER JOIN " +
                       " PrdSlabTrDetALL ON PrdSlabTr.PrdSlabTrID = PrdSlabTrDetALL.PrdSlabTrID " +
                       " WHERE PrdSlabTr.R = 0 AND PrdSlabTr.T = 0 AND " + paraCondiString;

            DataSet tempDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                tempDataSet = dataBase.ExecuteDataset(dbConn, CommandType.Text, strCmd);
            }
            return tempDataSet;
        }

        /// <summary>
        /// Returns slab ID and name for one record, sorted by PrintOrder; this query has no R
        /// filter.
        /// </summary>
        public DataSet getPrdSlabs(string prdSlabTrId)
        {
            string strCmd = "SELECT PrdSlabTrDetID, Name FROM PrdSlabTrDet " + Settings.dbNoLockString +
                           " WHERE PrdSlabTrDet.PrdSlabTrId ='" + escapeSql(prdSlabTrId) + "' Order by PrdSlabTrDet.PrintOrder";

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
