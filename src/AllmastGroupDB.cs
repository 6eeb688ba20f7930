/*
 * Saves and reads Allmast rows whose type column is 1, plus one list from VoucherBillTypeGrp. post
 * writes a whole AllmastDS in one ReadCommitted transaction. It assigns a TNo to a new entry,
 * prepares the dataset, tracks its prior state, copies the group name into the LogMast
 * description, then updates and commits. Each get method opens its own connection and runs one
 * text query built by concatenation. Id and name arguments pass through escapeSql, while
 * condition-string arguments are inserted verbatim and must already be valid SQL boolean
 * expressions.
 */
using System;
using System.Data;
using Common;

//Notes
//-----
//This class will Manages Allmast using AllmastDS        
namespace DataAccess
{

    public class AllmastGroupDB
    {
        public AllmastGroupDB()
        {
        }
        /// <summary>
        /// Returns true only after the commit. Any exception, including a missing Allmast or
        /// LogMast row, is rethrown as DALException carrying the dataset, and the finally block
        /// disposes the transaction whether or not it committed.
        /// </summary>
        public bool post(Common.AllmastDS ds, Common.EntryEnum entry)
        {
          
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;

            try
            {
                AllListDS allListDS = new AllListDS();



                if (entry == Common.EntryEnum.New)
                {
                    // The TNo is fetched before the connection and transaction exist, so
                    // TranDB.getTranNo does not run inside this transaction.
                    this.replanceTranNo(ds);
                }


                dataBase.prepareDsForUpdation(ds, "Allmast", entry);
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    //To track the old state
                    dataBase.TrackUpdate(ds, entry, tran, "Allmast", "AllmastId");

                    // Only row 0 of each table is used. An empty LogMast or Allmast table throws
                    // IndexOutOfRangeException, which the catch block turns into DALException.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Allmast"].Rows[0]["Name"];
                    // The dataset is indexed as both "Allmast" and "AllMast". DataTableCollection
                    // falls back to a case-insensitive match, so both names resolve to the same
                    // table.
                    dataBase.UpdateDataset(ds, entry, tran, "AllMast", "AllMastId");
                    tran.Commit();
                    
                    return true;
                }
            }
            catch (System.Exception err)
            {
                // The " [Updatefailure]" suffix is appended to the inner message, and the original
                // exception is kept as the inner exception.
                throw new Common.DALException(err.Message + " [Updatefailure]", err, ds);
            }
            finally
            {
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }
        private void replanceTranNo(Common.AllmastDS ds)
        {
            ds.Tables["AllMast"].Rows[0]["TNo"] = TranDB.getTranNo();
        }

        public void fillByID(Common.AllmastDS ds, string allmastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                // Fills ds using allmastId as the key column, over a connection that is disposed
                // when the fill returns.
                dataBase.FillDatasetByID(ds, conn, "allmastId", allmastId);
            }
        }

        public DataSet getByEntityID(string entityID)
        {
            DataBase dataBase = new DataBase();
            // Returns only the id and name of type 1 rows with R = 0 that belong to the given
            // entity.
            string strSQL = " SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Settings.dbNoLockString + " "
                            + " WHERE Allmast.R = 0 And Allmast.type=1 and Allmast.EntityId ='" + escapeSql(entityID) + "'";
            
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return ds;
        }

        /// Type = Group
        /// R = 0
        /// AllParentId  = allParentId
        public DataSet getByParentID(string parentID)
        {
            DataBase dataBase = new DataBase();
            // Besides id and name, returns AllGrpCode and T so callers can see each child group's
            // code and T value.
            string strSQL = " SELECT Allmast.AllMastId,Allmast.Name,ALLMAST.AllGrpCode,Allmast.T from Allmast " + Settings.dbNoLockString + " "
                            + " WHERE Allmast.type = 1 AND Allmast.R=0  "
                            + " And Allmast.type=1 and Allmast.AllParentId ='" + escapeSql(parentID) + "'";


            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return ds;
        }

        /// <summary>
        /// Where Type = Group
        /// </summary>
        public DataSet getAllGroupList(int T)
        {
            DataBase dataBase = new DataBase();
            // T is an int, so it is concatenated as bare digits; for example T = 0 gives
            // "AllMast.T = 0".
            string strSQL = "SELECT AllMast.AllMastId, AllMast.Name FROM AllMast " + Settings.dbNoLockString + ""
                            + " WHERE AllMast.type =1 AND AllMast.R = 0 "
                            + " AND AllMast.T = " + T;
            
            DataSet allMastGroupDS;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                allMastGroupDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return allMastGroupDS;
        }

        /// <summary>
        /// Condition Type = Group, R = 0,  
        /// </summary>
        public string getByName(string name, string entityID)
        {
            DataBase dataBase = new DataBase();
            string strSQL = "SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Settings.dbNoLockString + " "
                            + " where Allmast.type = 1 AND Allmast.R=0 and Allmast.Name='" + escapeSql(name) + "'";
            // A null entityID is not equal to string.Empty, so it still adds the filter. escapeSql
            // returns null and concatenation then yields EntityId =''.
            if (entityID != string.Empty)
            {
                strSQL = strSQL + " AND Allmast.EntityId ='" + escapeSql(entityID) + "'";
            }
            string allMastID;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                // The direct cast requires the scalar to be a string or null; any other type,
                // DBNull included, throws InvalidCastException.
                allMastID = (string)dataBase.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            return allMastID;
        }


        private string getParentById(string allmastID)
        {
            DataBase dataBase = new DataBase();
            string strSQL = "SELECT Allmast.AllParentId FROM Allmast " + Settings.dbNoLockString + " "
                            + " where Allmast.type =1 AND Allmast.R=0 AND Allmast.AllMastId='" + escapeSql(allmastID) + "'";
            object value;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                value = dataBase.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            // Only null is tested, but DBNull.Value.ToString() is also the empty string, so a
            // missing row and a null parent both yield string.Empty.
            if (value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }

        public DataSet getentityproperty(string allmastID)
        {
            DataBase dataBase = new DataBase();
            // Unlike the other queries, this one has no type filter, so it returns the parent,
            // act, super, entity and NoMast ids of any row with R = 0.
            string strSQL = "SELECT AllMast.AllParentId,AllMast.AllActId, AllMast.AllSuperId, AllMast.EntityId, AllMast.NoMastId FROM AllMast " + Settings.dbNoLockString + " "
                            + " WHERE (R = 0) AND AllMast.AllMastId='" + escapeSql(allmastID) + "'";
            
            DataSet dataSet;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return dataSet;
        }
        public DataSet getByCondi(string dCondi)
        {
            DataBase dataBase = new DataBase();
            // dCondi is joined after "AND", so it must be a complete boolean expression over
            // Allmast columns; results are sorted by Name.
            string strSQL = "SELECT Allmast.AllMastId,Allmast.Name,Allmast.AllparentId,Allmast.AllActId, "
                            + " Allmast.AllSuperId,Allmast.EntityId, Allmast.T FROM " + " AllMast"
                            + Settings.dbNoLockString + " " + " WHERE " + " Allmast.R=0 and Allmast.type = 1 " + " AND " + dCondi
                            + " ORDER BY Allmast.Name";


            
            DataSet dataSet;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return dataSet;
        }

        /// <summary>
        /// Returns GroupName of allmastID
        /// </summary>
        public string getGroupNameByID(string allmastID)
        {

            string strSQL = "SELECT Allmast.Name FROM ALLMAST " + Settings.dbNoLockString + " "
                          + " WHERE ALLMAST.ALLMASTID ='" + escapeSql(allmastID) + "' AND R = 0 AND T = 0 ";
            DataBase dataBase = new DataBase();
            object value;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                value = dataBase.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            // The query also requires T = 0, so a group that exists but has T nonzero yields
            // string.Empty, the same as a missing one.
            if (value != null && (value != DBNull.Value))
            {
                return value.ToString();
            }
            return string.Empty;

        }

        /// <summary>
        /// get's list of Bill Groups that can be linked to voucher.
        /// </summary>
        public DataSet getBillGroups(string filterCondiString)
        {
            // VoucherbilltypeId is aliased to AllMastId, giving this result the same id column
            // name as the Allmast lists. filterCondiString is the whole WHERE clause and cannot be
            // empty, or the SQL ends with "WHERE ORDER BY".
            string strSQL = "SELECT VoucherbilltypeId AS AllMastId,Allgrpcode, Name FROM VoucherBillTypeGrp " + Settings.dbNoLockString + "  "
                          +" WHERE " + filterCondiString + " ORDER BY Name";
                          

            DataSet ds;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return ds;
        }

        private static string escapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal; for
            // example O'Neil becomes O''Neil. Null passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }


    }
}
