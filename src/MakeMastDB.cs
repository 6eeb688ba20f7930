/*
 * Reads and writes MakeMast rows through the shared DataBase helper. Each method creates its own
 * DataBase object and opens a connection inside a using block, so calls share no connection or
 * state. post saves a typed dataset inside one ReadCommitted transaction. The query methods return
 * DataSets or a single id, always filtering on R = 0 and, in several, on T and Type. Id and name
 * values are either escaped with escapeSql or, in getByParetnId, bound as a parameter.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
    public class MakeMastDB
    {
        public MakeMastDB()
        {
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for example
        /// O'Neil becomes O''Neil, and null stays null.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Prepares the dataset for the given entry. Then, in one transaction, it runs TrackUpdate,
        /// copies a name into the log row, and runs UpdateDataset. It returns true only after
        /// Commit, and any exception from these steps is rethrown as a DALException.
        /// </summary>
        public bool post(MakeMastDS ds, EntryEnum entry)
        {
            DataBase dbObj = new DataBase();
            IDbTransaction dbTnx = null;
            try
            {
                dbObj.prepareDsForUpdation(ds, "MakeMast", entry);
                using (IDbConnection dbCon = dbObj.GetConnection())
                {
                    dbTnx = dbCon.BeginTransaction(IsolationLevel.ReadCommitted);
                    dbObj.TrackUpdate(ds, entry, dbTnx, "MakeMast", "MakeMastId");
                    // Needs at least one row in both LogMast and MakeMast; an empty table makes
                    // this indexer throw, and the catch wraps that error.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["MakeMast"].Rows[0]["Name"];
                    dbObj.UpdateDataset(ds, entry, dbTnx, "MakeMast", "MakeMastId");

                    dbTnx.Commit();
                    return true;
                }
            }
            catch (Exception eX)
            {

                // Keeps the original exception as the inner exception and passes the dataset
                // along, with " [Updatefailure]" appended to the message.
                throw new DALException(eX.Message + " [Updatefailure]", eX, ds);
            }
            finally
            {
                // Runs after the using block has already disposed the connection, whether or not
                // Commit was reached.
                if (dbTnx != null)
                    dbTnx.Dispose();
            }
        }

        /// <summary>
        /// Loads into the caller's dataset, using MakeMastId as the key column for the lookup.
        /// </summary>
        public void fillByID(MakeMastDS ds, string makeMastID)
        {
            DataBase dbObj = new DataBase();
            using (IDbConnection dbCon = dbObj.GetConnection())
            {
                dbObj.FillDatasetByID(ds, dbCon, "MakeMastId", makeMastID);
            }
        }

        /// <summary>
        /// Returns only the id and name of Type 2 rows where R and T are both zero.
        /// </summary>
        public DataSet getMakeMastList()
        {
            DataBase dbObj = new DataBase();
            string qry = "SELECT MakeMast.MakeMastId,MakeMast.Name FROM MakeMast WHERE MakeMast.Type = 2"
                         + " AND MakeMast.R = 0 AND MakeMast.T = 0";
            
            using (IDbConnection dbCon = dbObj.GetConnection())
            {
                return dbObj.ExecuteDataset(dbCon, CommandType.Text, qry);
            }
        }

        /// <summary>
        /// condition is spliced in verbatim, so it must be a complete boolean SQL expression.
        /// Unlike getMakeMastList this does not filter on T; it returns T as a column, sorted by
        /// Name.
        /// </summary>
        public DataSet getMakeMastListByCondi(string condition)
        {
            DataBase dbObj = new DataBase();
            string qry = "SELECT MakeMast.MakeMastId,MakeMast.Name ,T FROM MakeMast  "
                        + "WHERE MakeMast.Type = 2"
                        + " AND MakeMast.R = 0 AND " + condition + " ORDER BY MakeMast.Name";

            using (IDbConnection dbCon = dbObj.GetConnection())
            {
                return dbObj.ExecuteDataset(dbCon, CommandType.Text, qry);
            }
        }        
        
        /// <summary>
        /// The scalar result is cast to string, so the id column must come back as a string.
        /// </summary>
        public string getByName(string name)
        {
            DataBase dbObj = new DataBase();
            string query = "SELECT MakeMast.MakeMastId FROM MakeMast WHERE MakeMast.R=0"
                         + " AND MakeMast.name = '" + escapeSql(name) + "'";

            using (IDbConnection dbCon = dbObj.GetConnection())
            {
                return (string)dbObj.ExecuteScalar(dbCon, CommandType.Text, query);
            }
        }        
        
        public DataSet getByParetnId(string parentId)
        {
            DataBase dbObj = new DataBase();
            string qry = "SELECT MakeMast.MakeMastId,MakeMast.Name FROM MakeMast"
                            + " WHERE  (MakeMast.R = 0) AND (MakeMast.T = 0) AND MakeMast.type = 2 AND MakeMast.ParentId = @ParentId";
                         
            using (IDbConnection dbCon = dbObj.GetConnection())
            {
                DbCommand cmd = (DbCommand)dbCon.CreateCommand();
                cmd.CommandText = qry;
                dbObj.addInParameter(cmd, "@ParentId", DbType.String, parentId);
                return dbObj.ExecuteDataset(dbCon, cmd);
            }
        }

        /// <summary>
        /// Returns ParentId and type for one id, filtered only on R = 0, not on T or Type.
        /// </summary>
        public DataSet getentityproperty(string makeMastID)
        {
            DataBase dbObj = new DataBase();
            string qry = "SELECT MakeMast.ParentId,MakeMast.type FROM MakeMast"
                         + " WHERE (MakeMast.R = 0) AND MakeMast.MakeMastId='" + escapeSql(makeMastID) + "'"; 
            
            using (IDbConnection dbCon = dbObj.GetConnection())
            {
                return dbObj.ExecuteDataset(dbCon, CommandType.Text, qry);
            }
        }

        /// <summary>
        /// Same shape as getMakeMastList but selects Type 1 rows.
        /// </summary>
        public DataSet getMakeGroupList()
        {
            DataBase dbObj = new DataBase();
            string qry = "SELECT MakeMastId,Name FROM MakeMast WHERE (MakeMast.R = 0) AND (MakeMast.T = 0)"
                                + " AND MakeMast.Type = 1";

            using (IDbConnection dbCon = dbObj.GetConnection())
            {
                return dbObj.ExecuteDataset(dbCon, CommandType.Text, qry);
            }
        }

        
    }
}
