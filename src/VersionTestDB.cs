/*
 * Inspects the database schema and tries out DataSet inserts without keeping them.
 * insertAndTestDataSet writes a DataSet inside a transaction and always rolls it back, so it shows
 * only whether the insert would succeed. The list methods read table and column metadata from
 * FieldList, sysobjects/syscolumns or INFORMATION_SCHEMA. The ForBranch helpers fetch an empty
 * result that carries only a table's column layout. Each method opens and releases its own
 * connection.
 */
using System;
using System.Data;

using Common;

namespace DataAccess
{
    /// <summary>
    /// Summary description for VersionTestDB.
    /// </summary>
    public class VersionTestDB
    {
        public bool insertAndTestDataSet(DataSet ds)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                // The flag is added only if absent, because Add throws on a duplicate key; its
                // presence is what marks the DataSet for UpdateDataset.
                if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
                {
                    ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
                }

                using (IDbConnection dbConnection = dataBase.GetConnection())
                {
                    tran = dbConnection.BeginTransaction(IsolationLevel.ReadCommitted);

                    // Runs as an insert (EntryEnum.New) so that constraint and type errors
                    // surface, then the rollback discards the rows. A true result means only that
                    // no exception was raised.
                    dataBase.UpdateDataset(ds, EntryEnum.New, tran);

                    tran.Rollback();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The inner message comes first, followed by a fixed tag, so callers can show the
                // database error directly.
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                // tran stays null if the connection or BeginTransaction failed, so it is disposed
                // only when it was created.
                if (tran != null)
                    tran.Dispose();
            }
        }
        public DataSet getInvalidEDTDescTableList()
        {
            // Lists user tables whose EDT field has no description in FieldList, treating NULL and
            // empty as missing.
            string strSql = "SELECT tblname" +
                              " FROM FieldList WHERE (name = 'EDT') AND (tbltype = 'U') " +
                              " AND (flddesc IS NULL or flddesc='') ORDER BY TBLNAME";
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
        }
        public DataSet getDBTableList()
        {
            // Reads the system catalog directly rather than FieldList, so it reports tables that
            // physically have an EDT column.
            string strSql = "select sysobjects.NAME from sysobjects " +
                " INNER JOIN syscolumns ON sysobjects.ID = syscolumns.ID where " +
                " sysobjects.xtype = 'U' AND SYSCOLUMNS.NAME ='EDT' ORDER BY sysobjects.NAME";

            DataBase dataBase = new DataBase();
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
        }
        public DataSet getTableList()
        {
            // DISTINCT without ORDER BY, so row order is not fixed.
            string strSql = "SELECT DISTINCT TBLNAME" +
                " FROM FieldList WHERE tbltype = 'U'";

            DataBase dataBase = new DataBase();
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
        }
        public string getPrimaryKeyCONSTRAINT_NAME(string tablename)
        {
            // The schema is Settings.dbFuncPfix with trailing dots removed, for example "dbo."
            // becomes "dbo". No row and DBNull both give an empty string rather than null.
            string strSql = "SELECT CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS " +
                " WHERE CONSTRAINT_TYPE = 'PRIMARY KEY' AND TABLE_NAME = '" + (tablename ?? string.Empty).Replace("'", "''") + "' " +
                " AND TABLE_SCHEMA ='" + Settings.dbFuncPfix.TrimEnd('.') + "'";

            DataBase dataBase = new DataBase();

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                object obj = dataBase.ExecuteScalar(dbConnection, CommandType.Text, strSql);
                if (obj != null && obj != System.DBNull.Value)
                    return obj.ToString();
                return string.Empty;
            }
        }

        public DataSet getForBranchTableList()
        {
            string strSql = "select DISTINCT TBLNAME from fieldlist where tbltype ='U' AND TBLNAME LIKE '%FORBRANCH' ORDER BY TBLNAME";

            DataBase dataBase = new DataBase();

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
        }

        public DataSet getForBranchSourceTable(string strTblName)
        {
            // WHERE 1<>1 matches no rows, so the DataSet holds only the table's column structure.
            string strSql = "SELECT * FROM " + quoteTableName(strTblName) + " WHERE 1<>1";

            DataBase dataBase = new DataBase();

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
        }
        public DataSet getForBranchTable(string strTblName)
        {
            // Identical to getForBranchSourceTable; both return the empty column layout of the
            // named table.
            string strSql = "SELECT * FROM " + quoteTableName(strTblName) + " WHERE 1<>1";

            DataBase dataBase = new DataBase();

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
        }
        /// <summary>
        /// Wraps the name in brackets and doubles any closing bracket, for example a]b becomes
        /// [a]]b] and null becomes [].
        /// </summary>
        private static string quoteTableName(string tableName)
        {
            return "[" + (tableName ?? string.Empty).Replace("]", "]]") + "]";
        }
        public DataSet getSoftDsModulesAsPerSoftwareID()
        {
            // Modules tied to the current software id, plus those with no id. Appending "" turns a
            // null id into an empty string before quotes are doubled.
            string strSql = "SELECT SOFTWAREMODULEID, RefDsClassName " +
            "  FROM SOFTWAREMODULE " +
            " WHERE R = 0" +
            " AND T = 0" +
            " AND (SoftwareId ='" + (Settings.softwareInfo.softwareId + "").Replace("'", "''") + "' " +
            " OR SoftwareId IS NULL)";

            DataBase dataBase = new DataBase();
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
        }
    }
}
