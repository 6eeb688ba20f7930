/*
 * Provides one-shot SQL Server helpers for the data layer. Each helper creates its own DataBase
 * object, opens a connection, runs one command and disposes the connection before returning.
 * Besides generic text-command runners, it reads msdb backup history, database status and broker
 * settings, and a config row. The sync path is sendDataForHO: it takes the oldest unsynced
 * DataForHo row through getDataForHO and turns its stored XML bytes into a DataSet with
 * setDataToSend. It posts that DataSet over a net.tcp channel from getVPNConnectionService, and
 * only after an "OK" reply marks the row synced in a transaction through updateSyncStatus.
 * deleteSyncDataForHO later purges synced rows older than seven days.
 */
using System;
using System.Data;
using Common;
using System.Data.SqlClient;
using System.ServiceModel;
using System.ServiceModel.Channels;
using VPNConnectionService;
using System.Data.OracleClient;
using System.IO;

namespace DataAccess
{
    /// <summary>
    /// Holds no fields, so every method is independent and can be called in any order.
    /// </summary>
    public class DALHelper
    {
        /// <summary>
        /// Runs cmdString as a text command and returns the DataSet the DataBase helper fills; the
        /// using block disposes the connection before the result is handed back.
        /// </summary>
        public DataSet excuteAnySqlCommandString(string cmdString)
        {
            DataSet tempDataSet;
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                tempDataSet = dataBase.ExecuteDataset(dbConn, CommandType.Text, cmdString);

            }
            return tempDataSet;
        }

        /// <summary>
        /// Counterpart of excuteAnySqlCommandString for statements without a result set; nothing is
        /// returned, so the caller learns of failure only through an exception.
        /// </summary>
        public void excuteAnyNonQuerySqlCommandString(string cmdNonQueryString)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                dataBase.ExecuteNonQuery(dbConn, CommandType.Text, cmdNonQueryString);

            }
        }

        public string getLastBackUpDate()                                
        {
            // Backup type 'D' in msdb.dbo.backupset marks full database backups; the database
            // filter is appended inside the using block because the name is read from
            // dbConn.Database.
            string strCmd = "SELECT top 1 backup_finish_date  AS backup_finish_date  FROM  msdb.dbo.backupset WHERE type = 'D' ";
           object objectValue;
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                // Sorting by finish date descending under TOP 1 leaves only the newest backup of
                // the connected database.
                strCmd = strCmd + " AND database_name = '" + dbConn.Database + "' order by backup_finish_date desc";
                objectValue = dataBase.ExecuteScalar(dbConn, CommandType.Text, strCmd);
            }
            // No row (null) and a NULL finish date both become string.Empty; otherwise the value's
            // ToString text is returned, formatted by the current culture.
            if (objectValue != null && objectValue != DBNull.Value)
            {
                return objectValue.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same query as getLastBackUpDate but with type 'L', which msdb uses for transaction-log
        /// backups, so it returns the newest log backup's finish time or an empty string.
        /// </summary>
        public string getLastBackUpLogDate()
        {
            string strCmd = "SELECT top 1 backup_finish_date  AS backup_finish_date  FROM  msdb.dbo.backupset WHERE type = 'L' ";
            object objectValue;
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                strCmd = strCmd + " AND database_name = '" + dbConn.Database + "' order by backup_finish_date desc";
                objectValue = dataBase.ExecuteScalar(dbConn, CommandType.Text, strCmd);
            }
            if (objectValue != null && objectValue != DBNull.Value)
            {
                return objectValue.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads sys.databases.is_broker_enabled for the database named by getDataBaseName; the bit
        /// column comes back boxed as a bool and is unboxed directly.
        /// </summary>
        public bool isDbEnable_Broker()
        {
            DataBase dataBase = new DataBase();
            string dbName = dataBase.getDataBaseName();
            string strCmd = "SELECT is_broker_enabled FROM sys.databases WHERE name = '" + dbName+ "'";
            object objectValue;
            
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                objectValue = dataBase.ExecuteScalar(dbConn, CommandType.Text, strCmd);
            }
            return (bool)objectValue;


        }
        /// <summary>
        /// Asks about the companion database whose name is the main name plus "_P": for a main
        /// database named Shop it checks Shop_P.
        /// </summary>
        public string getPhotoDataBaseStatus()
        {
            DataBase dataBase = new DataBase();
            string dbName = dataBase.getDataBaseName();
            dbName = dbName + "_P";
            return getDataBaseStatus(dbName);

        }

        /// <summary>
        /// Status of the main database; both public status methods share the private overload
        /// below.
        /// </summary>
        public string getDataBaseStatus()
        {
            DataBase dataBase = new DataBase();
            string dbName = dataBase.getDataBaseName();
            return getDataBaseStatus(dbName);
        }
        /// <summary>
        /// DATABASEPROPERTYEX returns the state as text such as ONLINE, OFFLINE or RESTORING, and
        /// NULL when no database has that name; a NULL or missing result is reported as "ONLINE",
        /// so an unknown name yields "ONLINE".
        /// </summary>
        private string getDataBaseStatus(string dbName)
        {
            object objectValue = null;
            try
            {
                DataBase dataBase = new DataBase();

                string strCmd = "SELECT databasepropertyex('" + dbName + "', 'STATUS')";

                using (IDbConnection dbConn = dataBase.GetConnection())
                {
                    objectValue = dataBase.ExecuteScalar(dbConn, CommandType.Text, strCmd);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            if (objectValue != null && objectValue != DBNull.Value)
            {
                return objectValue.ToString();
            }
            else
            {
                return "ONLINE";
            }

        }

        /// <summary>
        /// Sends at most one pending row per call and returns true only when the remote side
        /// answered OK and the row was marked synced. With no pending row, or any other reply, it
        /// returns false and the row stays unsynced for the next call.
        /// </summary>
        public bool sendDataForHO()
        {
            DataSet brDataSet = null;
            bool blnResult = false;

            DataBase dataBase = new DataBase();

            // Taken before any work so the finally block restores exactly what the caller had on
            // entry.
            System.Transactions.Transaction ambient = System.Transactions.Transaction.Current;
            ICommunicationObject channel = null;

            try
            {
                using (IDbConnection dbConn = dataBase.GetConnection())                                    
                {

                    // Reads through the same connection that later carries the update transaction;
                    // the read itself runs outside any transaction.
                    brDataSet = getDataForHO(dataBase, dbConn);
                    // Guards against a missing table or an empty result: with nothing pending, no
                    // channel is created and false is returned.
                    if (brDataSet != null && brDataSet.Tables.Count > 0 && brDataSet.Tables[0].Rows.Count > 0)
                    {
                        DataRow brDataRow = brDataSet.Tables[0].Rows[0];
                        DataSet dataToSend = setDataToSend(brDataRow);
                        string strPHId = brDataRow["PHId"].ToString();
                        string strFactTable = brDataRow["FactTable"].ToString();
                        // Both dates must be stored as day/month/year text with 24-hour time and
                        // seconds. With a null provider, ParseExact takes the separators from the
                        // current culture. Any other layout throws FormatException, which the
                        // catch below wraps.
                        DateTime dtFactEdt = DateTime.ParseExact(brDataRow["FactEdt"].ToString(), "dd/MM/yyyy HH:mm:ss", null);
                        DateTime dtCDT = DateTime.ParseExact(brDataRow["CDT"].ToString(), "dd/MM/yyyy HH:mm:ss", null);
                        string strTNo = brDataRow["TNo"].ToString();
                        string strFactCode = brDataRow["FactCode"].ToString();
                        // IsNewData must hold integer text; a DBNull value's text is empty, so
                        // int.Parse throws on it.
                        int intIsNewData = int.Parse(brDataRow["IsNewData"].ToString());

                        IConnectionService appService = getVPNConnectionService();
                        // Stored as channel before the remote call so the finally block can close
                        // it even when UpdateBranchData throws.
                        channel = (ICommunicationObject)appService;
                        // The reply is upper-cased before comparing, so "ok" or "Ok" also count as
                        // success.
                        if (appService.UpdateBranchData(strPHId, dataToSend, strFactTable, dtCDT, strTNo,dtFactEdt,strFactCode,intIsNewData).ToUpper() == "OK")
                        {
                            string strDataForHOId = brDataSet.Tables[0].Rows[0]["DataForHOId"].ToString();

                            // The transaction starts only after the remote side accepted the data,
                            // so a failed send never marks the row; if the commit fails, the row
                            // stays unsynced and is picked again on the next call.
                            IDbTransaction tran = dbConn.BeginTransaction(IsolationLevel.ReadCommitted);
                            
                            blnResult = updateSyncStatus(strDataForHOId, dataBase, dbConn, tran);
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                // The new exception's message is the full text of the original, stack trace
                // included; the original is not attached as InnerException.
                throw new Exception(ex.ToString());
            }
            finally
            {
                // Mono's WCF client leaves a transaction of its own on the thread: give the caller's back
                System.Transactions.Transaction.Current = ambient;
                // each call's channel is closed, or aborted where it can't close
                if (channel != null)
                {
                    try { channel.Close(); }
                    catch (Exception) { channel.Abort(); }
                }
            }
            return blnResult;
        }

        /// <summary>
        /// Builds a fresh net.tcp channel with security mode None to the URL in
        /// Common.Settings.companyInfo.VPN_URL. Nothing here caches the channel, so each call
        /// yields a new one that the caller must close or abort, as sendDataForHO does.
        /// </summary>
        public IConnectionService getVPNConnectionService()
        {
            IConnectionService proxy = null;

            NetTcpBinding tcpBinding = new NetTcpBinding(SecurityMode.None);
            string vpnURL = Common.Settings.companyInfo.VPN_URL;
            EndpointAddress endPointAddress = new EndpointAddress(vpnURL);

            proxy = ChannelFactory<IConnectionService>.CreateChannel(tcpBinding, endPointAddress);


            return proxy;
        }

        /// <summary>
        /// Expects the byteData column to hold XML bytes that ReadXml can load into a new DataSet;
        /// a DBNull value fails the byte[] cast.
        /// </summary>
        private DataSet setDataToSend(DataRow brDataRow)
        {
            byte[] allData = (byte[])brDataRow["byteData"];
            MemoryStream memData = new MemoryStream(allData);
            DataSet dtaseToSend = new DataSet();
            dtaseToSend.ReadXml(memData);
            return dtaseToSend;
        }

        private DataSet getDataForHO(DataBase dataBase, IDbConnection connection)
        {
            DataSet brDataSet = null;

            try
            {
                // Ordering by CDT under TOP 1 sends rows one at a time, oldest first, and IsSync=0
                // skips rows already acknowledged.
                string strCmd = "SELECT Top 1 * from DataForHo " + Settings.dbNoLockString + " where r=0 and t=0 and isSync=0 order by CDT";
                brDataSet = dataBase.ExecuteDataset(connection, CommandType.Text, strCmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return brDataSet;

        }


        /// <summary>
        /// Runs the update on the caller's transaction and commits it here, so the caller must not
        /// commit again; a failure is re-thrown with the original exception's full text as its
        /// message.
        /// </summary>
        private bool updateSyncStatus(string strDataForHoID, DataBase dataBase, IDbConnection connection, IDbTransaction tran)
        {
            // Only the one DataForHoId row is flagged; escapeSql doubles its quotes before the ID
            // goes into the literal.
            string strCmd = "Update DataForHo Set IsSync=1 where DataForHoId='" + escapeSql(strDataForHoID) + "' and R=0 and T=0 ";
            try
            {
                dataBase.ExecuteNonQuery(tran , CommandType.Text, strCmd);
                tran.Commit();
                return true;

            }
            catch (Exception ex)
            {

                throw new Exception(ex.ToString());
            }

        }

        /// <summary>
        /// getdate()-7 subtracts seven days from the server's current time, so a synced row created
        /// eight days ago is deleted and one created six days ago stays.
        /// </summary>
        public void deleteSyncDataForHO()
        {
            try
            {
                DataBase dataBase = new DataBase();
                string strCmd = "Delete from DataForHo where IsSync=1 and CDT<getdate()-7 and R=0 and T=0 ";
                using (IDbConnection connection = dataBase.GetConnection())
                {
                    dataBase.ExecuteNonQuery(connection, CommandType.Text, strCmd);
                }
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string getVPN_URL()                                
        {
            object objectValue;
            try
            {
                DataBase dataBase = new DataBase();
                // Reads AnyValue from the active ConfigSub row with this fixed ConfigMastId; no
                // row or a NULL value yields an empty string below.
                string strCmd = "Select AnyValue from ConfigSub where ConfigMastId='#CM644' and R=0 and T=0 ";
                using (IDbConnection dbConn = dataBase.GetConnection())
                {
                    objectValue = dataBase.ExecuteScalar(dbConn, CommandType.Text, strCmd);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (objectValue != DBNull.Value && objectValue != null)
            {
                return objectValue.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal: a'b becomes
        /// a''b, and null becomes the empty string.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

    }
}
