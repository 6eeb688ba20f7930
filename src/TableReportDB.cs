/*
 * Saves and reads GQTblMast table definitions and related report metadata through the DataBase
 * helper. For new entries post first sets tno from TranDB, then calls prepareDsForUpdation,
 * TrackUpdate and UpdateDataset with GQTblMast and GQTblMastID in one ReadCommitted transaction.
 * Failures are wrapped in a DALException whose message is the original message followed by
 * "[Updatefailure]". The other members either run one SELECT on a fresh connection or build small
 * lookup tables in memory for report value types and control types.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class TableReportDB
    {
        public TableReportDB()
        {
        }

        public bool post(TableReportDS ds, EntryEnum entry)
        {
            DataBase database = new DataBase();

            try
            {
                // The transaction number is set before prepareDsForUpdation and before any
                // connection opens, so getTranNo runs outside the transaction.
                if (entry == EntryEnum.New)
                {
                    replanceTranNo(ds);
                }

                database.prepareDsForUpdation(ds, "GQTblMast", entry);

                using (IDbConnection con = database.GetConnection())
                {
                    IDbTransaction tran = con.BeginTransaction(IsolationLevel.ReadCommitted);

                    // Both tracking and the write use the same transaction; nothing is committed
                    // if either throws.
                    database.TrackUpdate(ds, entry, tran, "GQTblMast", "GQTblMastID");

                    database.UpdateDataset(
                        ds, entry, tran, "GQTblMast", "GQTblMastID");

                    tran.Commit();
                }

                return true;
            }
            catch (Exception ex)
            {
                // Keeps the original exception as the inner exception and hands the dataset to
                // DALException.
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
        }

        public void fillByID(TableReportDS ds, string tblmastId)
        {
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                database.FillDatasetByID(
                    ds, con, "GQTblMastID", tblmastId);
            }
        }

        /// <summary>
        /// Sets tno on the first GQTblMast row only, so that table must contain at least one row
        /// when a new entry is posted.
        /// </summary>
        private void replanceTranNo(TableReportDS ds)
        {
            string strTranNo = TranDB.getTranNo();

            strTranNo = TranDB.getTranNo();

            DataRow ldrTableReport = ds.Tables["GQTblMast"].Rows[0];
            ldrTableReport["tno"] = strTranNo;
        }

        /// <summary>
        /// Same quoting as used elsewhere: each single quote is doubled for use inside '...'
        /// literals, and null stays null.
        /// </summary>
        private static string quote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Lấy danh sách bảng đã được khai báo
        /// </summary>
        /// <returns></returns>
        public DataSet getTblMastList()
        {
            DataBase database = new DataBase();
            DataSet ds;

            string strSql =
                "SELECT GQTblMastID,TableName,Alias " +
                "FROM GQTblMast where GQTblMast.R=0 and GQTblMast.T=0";

            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// lay danh sach bang theo T
        /// </summary>
        /// <returns></returns>
        public DataSet getTblMastList(int T)
        {
            DataBase database = new DataBase();
            DataSet ds;

            // T is an int, so it is concatenated as a bare number; for example 1 gives
            // "GQTblMast.T=1". The parameterless overload is this query with T fixed at 0.
            string strSql =
                    "SELECT GQTblMastID,TableName,Alias " +
                    "FROM GQTblMast where GQTblMast.R=0 and GQTblMast.T=" + T + "";

            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return ds;
        }

        public DataTable getRptTypeList()
        {
            // Built fresh in memory on each call, with no database access; the IDs are the
            // one-letter codes N, S and D.
            DataTable lDataTable = new DataTable("rptType");
            lDataTable.Columns.Add("RptTypeID", typeof(string));
            lDataTable.Columns.Add("RptTypeName", typeof(string));

            lDataTable.Rows.Add("N", "Numeric");
            lDataTable.Rows.Add("S", "String");
            lDataTable.Rows.Add("D", "DateTime");
            return lDataTable;
        }
        public DataTable getRptCrltTypeList()
        {
            DataTable myDataTable = new DataTable("rptControlType");
            myDataTable.Columns.Add("RptCrtlTypeID", typeof(string));
            myDataTable.Columns.Add("RptCrtlTypeName", typeof(string));

            myDataTable.Rows.Add("cb", "ComboBox");
            myDataTable.Rows.Add("dtp", "DateTimePicker");
            myDataTable.Rows.Add("cal", "Calculator");
            // The last ID is a single space, not an empty string, and it is labelled "NULL".
            myDataTable.Rows.Add(" ", "NULL");
            return myDataTable;
        }

        public string getByName(string name)
        {
            DataBase lDataBase = new DataBase();
            string strSql =
                "SELECT GQTblMastID,TableName,Alias " +
                "FROM GQTblMast where GQTblMast.R=0 and GQTblMast.T=0 " +
                "AND GQTblMast.TableName='" + quote(name) + "'";
            string strGQTblMastID;
            using (IDbConnection con = lDataBase.GetConnection())
            {
                // The query selects GQTblMastID first; the result is cast straight to string, so a
                // non-null result of another type throws InvalidCastException.
                strGQTblMastID = (string)lDataBase.ExecuteScalar(con, CommandType.Text, strSql);
            }
            return strGQTblMastID;
        }

        public DataSet getentityproperty(string gQTblMastId)
        {
            DataBase database = new DataBase();
          
            // Returns only the mid column of the matching active row, in a DataSet.
            string strsql = "SELECT GQTblMast.mid FROM GQTblMast "
                            + "WHERE (GQTblMast.R = 0) AND (GQTblMast.T = 0) AND GQTblMast.GQTblMastId='"
                            + quote(gQTblMastId) + "'";

            DataSet ds;
            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, strsql);
            }
            return ds;
        }

        public DataSet getRecordByTableName(string tableName, string condiStr, string orderStr, string columnStr)
        {
            DataBase database = new DataBase();
            string sql = string.Empty;

            // A null or empty tableName returns null without running a query.
            if (tableName == null || tableName == string.Empty)
            {
                return null;
            }

            if (condiStr == null || condiStr == string.Empty)
            {
                condiStr = "1=1";
            }

            // Prefixes " Order By " unless the text, after trimming and ignoring case, already
            // starts with "order"; a null orderStr adds nothing.
            if (!string.IsNullOrEmpty(orderStr) && !orderStr.ToLower().Trim().StartsWith("order"))
            {
                orderStr = " Order By " + orderStr;
            }
            if ( string.IsNullOrEmpty(columnStr))
            {
                columnStr = " * ";
            }
            
            // Example: ("Acc", null, "Name", null) produces "SELECT  *  FROM Acc WHERE 1=1  Order
            // By Name".
            sql = "SELECT " + columnStr + " FROM " + tableName + " WHERE " + condiStr + " " + orderStr;

            DataSet ds;
            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, sql);
            }
            return ds;
        }

        public DataSet getGqFieldDefautDataList(string strGqTblMastID)
        {
            // strGqTblMastID is compared with GQRptTbl.GQRptMastID, not GQTblMastID. The query
            // returns the auto-fill fields of every table linked to that report, with R and T
            // filters applied to the link, the table and the field.
            string stSql =
                "SELECT  "
                + "GQRptTbl.GQTblMastID, GQRptTbl.GQRptMastID, "
                + "GQRptTbl.GQRptTblID,  "
                + "GQField.FieldName, GQField.DisplayName, GQField.Type, GQField.ControlType, "
                + "GQField.IsIdField, GQField.QueryString, GQField.IsAutoFill, "
                + "GQField.GQOperatorID,GQTblMast.TableName  "
                + "FROM GQRptTbl INNER JOIN  "
                + "GQTblMast ON GQRptTbl.GQTblMastID = GQTblMast.GQTblMastID INNER JOIN  "
                + "GQField ON GQTblMast.GQTblMastID = GQField.GQTblMastID  "
                + "WHERE GQRptTbl.R = 0 AND GQRptTbl.T = 0 AND GQTblMast.R = 0 AND GQTblMast.T=0 AND GQField.R = 0 "
                + "AND GQField.IsAutoFill = 1 AND GQRptTbl.GQRptMastID = '" + quote(strGqTblMastID) + "'";


            DataSet ds;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, stSql);
            }
            return ds;
        }
    }
}
