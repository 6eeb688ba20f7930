/*
 * Saves temple party records and looks up parties and their places. post, unlike PurchaseDB.post,
 * opens its own connection and transaction. It assigns a transaction number for new records,
 * prepares the DataSet, records the undo trail, writes the rows and commits, in that order. An
 * exception anywhere reaches the catch before Commit and is rethrown as DALException, so nothing
 * is committed. The lookup methods each open their own connection and run one query.
 */
using System;
using System.Data;

using Common;

namespace DataAccess
{
    /// <summary>
    /// Summary description for TemplePartyMastDB.
    /// </summary>
    public class TemplePartyMastDB
    {
        public TemplePartyMastDB()
        {
        }
        #region "public funcationality"
        public bool post(TemplePartyMastDS ds, EntryEnum entry)
        {
            try
            {
                DataBase dataBase = new DataBase();

                // The transaction number is set before prepareDsForUpdation, so the preparation
                // step already sees the final TranNo value.
                if (entry == EntryEnum.New)
                {
                    replanceTranNo(ds);
                }

                dataBase.prepareDsForUpdation(ds,
                    ds.PartyMastTemple.TableName,
                    entry);

                using (IDbConnection dbConnection = dataBase.GetConnection())
                {
                    // Every step that writes runs under this one ReadCommitted transaction, and
                    // Commit is the last call, so the undo trail and the update are committed
                    // together.
                    IDbTransaction tran = dbConnection.BeginTransaction(IsolationLevel.ReadCommitted);

                    dataBase.TrackUpdate(ds,
                        entry,
                        tran,
                        ds.PartyMastTemple.TableName,
                        ds.PartyMastTemple.PartyMastTempleIdColumn.ColumnName);

                    dataBase.UpdateDataset(ds,
                        entry,
                        tran,
                        ds.PartyMastTemple.TableName,
                        ds.PartyMastTemple.PartyMastTempleIdColumn.ColumnName);
                    tran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException("Updation failure", ex, ds);
            }
        }

        /// <summary>
        /// Fill the data set for the given userId 
        /// </summary>
        /// <param name="ds">Data set</param>
        /// <param name="PartyMastTempleId">Id</param>
        public void fillByID(TemplePartyMastDS ds, string PartyMastTempleId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, dbConnection,
                         ds.PartyMastTemple.PartyMastTempleIdColumn.ColumnName, PartyMastTempleId);
            }
        }

        /// <summary>
        /// Get Party List
        /// </summary>
        /// <returns></returns>
        public DataSet partyListByCondi(string condi)
        {
            // Filters on R=0 only, not T, and condi follows AND, so it must be a non-empty
            // expression.
            DataBase dataBase = new DataBase();

            string strSql = "SELECT PartyMastTempleId,PartyNo,Name FROM dbo.PartyMastTemple"
                            + " WHERE R = 0 AND " + condi;

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
        }
        #endregion
        #region "private helper functions"
        //***for getting new transaction number from central number pool
        private void replanceTranNo(TemplePartyMastDS ds)
        {
            // Uses the typed DataSet's table and column names and changes only the first
            // PartyMastTemple row.
            string newTranNo = TranDB.getTranNo();
            DataRow dr;

            dr = ds.Tables[ds.PartyMastTemple.TableName].Rows[0];
            dr[ds.PartyMastTemple.TranNoColumn.ColumnName] = newTranNo;
        }
        public DataSet getPlaceByPartyId(string paraPartyMastId)
        {
            DataBase dataBase = new DataBase();
            // Single quotes in the party id are doubled before it is embedded, and a null id is
            // sent as an empty string.
            string strSql = " SELECT addressTemple.PlaceMastId,Village.PlaceName FROM "
                          + "addresstemple INNER JOIN Village "
                          + " ON addresstemple.PlaceMastId = Village.PlaceMastId "
                          + " WHERE "
                          + "addresstemple.R = 0 AND "
                          + "addresstemple.T = 0 AND "
                          + "addresstemple.PartyMastId = '" + (paraPartyMastId ?? string.Empty).Replace("'", "''") + "'";
            using (IDbConnection cnDb = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cnDb, CommandType.Text, strSql);
            }
        }
        /// <summary>
        /// List of PartyMast Temple Id 
        /// </summary>
        /// <returns></returns>
        public string getByPartyNo(string paraPartyNo)
        {
            DataBase dataBase = new DataBase();

            // The party number is quoted the same way. Only one id comes back, the first row's
            // value, if several parties share the number.
            string strSql = "SELECT PartyMastTemple.PartyMastTempleId " +
               " FROM PartyMastTemple WHERE PartyMastTemple.R=0" +
               " AND PartyMastTemple.T=0" +
               " AND PartyMastTemple.PartyNo =" + "'" + (paraPartyNo ?? string.Empty).Replace("'", "''") + "'";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                // The cast gives null when the scalar call returns null and throws if it returns
                // any object that is not a string.
                return (string)dataBase.ExecuteScalar(dbConnection, CommandType.Text, strSql);
            }
        }
        #endregion
    }
}
