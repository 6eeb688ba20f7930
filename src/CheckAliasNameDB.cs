/*
 * Reads and writes frnkeyref rows, each pairing a TblName and ForeignKey with an OriginalTbl and
 * originalfield, and looks up field rows in fieldlist. Every method builds its own DataBase helper
 * and connection, escapes each value with EscapeSql and runs one statement. insert and update each
 * run that statement in their own ReadCommitted transaction. Only some lookups add the r = 0
 * filter; the fieldlist queries and the GetForignKey queries do not.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;
using Common.Model ;
namespace DataAccess
{
    public class CheckAliasNameDB
    {
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public DataSet getByFieldName(string strFieldName)
        {
            DataBase objData = new DataBase();
            // Exact name match over every fieldlist row, whatever its tbltype.
            string sqlCmd = "SELECT * from fieldlist where Name ='" + EscapeSql(strFieldName) + "'";

            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        public DataSet getFromFrnKeyRef(string strFieldName, string strOrgnlField)
        {
            DataBase objData = new DataBase();
            DataSet ds;
            // Returns the other mappings of this foreign key, those whose originalfield differs
            // from the given one. Under SQL comparison rules, rows whose originalfield is NULL
            // drop out too.
            string sqlCmd = "SELECT * from frnkeyref where frnkeyref.foreignkey = '" + EscapeSql(strFieldName) + "' " +
                                 " and (originalfield <> '" + EscapeSql(strOrgnlField) + "')";
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        /// <summary>
        /// The frnkeyRefId key comes from the caller, and locid is always the head-office location
        /// from Settings. The method never returns false: it returns true only after the commit,
        /// and any failure surfaces as an exception.
        /// </summary>
        public bool insert(string tblId, string TblName, string ForeignKey, string OriginalTbl, string originalfield)
        {
            IDbTransaction objTran = null;
            DataBase objData = new DataBase();
            string sqlCmd = "INSERT INTO frnkeyref (frnkeyRefId,TblName,ForeignKey,OriginalTbl,originalfield,locid) " +
                            " VALUES ('" + EscapeSql(tblId) + "','" + EscapeSql(TblName) + "','" + EscapeSql(ForeignKey) + "'," +
                              "'" + EscapeSql(OriginalTbl) + "','" + EscapeSql(originalfield) + "','" + Settings.companyInfo.hoLocID + "')";
            bool result;
            using (IDbConnection conn = objData.GetConnection())
            {
                objTran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                objData.ExecuteNonQuery(objTran, CommandType.Text, sqlCmd);
                objTran.Commit();
                result = true;
            }
            return result;
        }
        public bool update(string tblId, string stroriginalfield)
        {
             IDbTransaction objTran = null;
            DataBase objData = new DataBase();
            // Changes only originalfield, and matches on the key alone with no r filter. The
            // affected row count is ignored, so a key that matches nothing still returns true.
            string sqlCmd = "update frnkeyref  set originalfield =  '" + EscapeSql(stroriginalfield) + 
                            "' where frnkeyrefid = '" + EscapeSql(tblId) + "'";
            bool result;
            using (IDbConnection conn = objData.GetConnection())
            {
                objTran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                objData.ExecuteNonQuery(objTran, CommandType.Text, sqlCmd);
                objTran.Commit();
                result = true;
            }
            return result;
        }
        public DataSet getAliasNameDepencency(string strFieldName)
        {
            DataBase objData = new DataBase();
            // Lists every active mapping of this foreign key, sorted by TblName.
            string sqlCmd = "select TblName,ForeignKey,OriginalTbl,originalfield from frnkeyref where r = 0 and ForeignKey = '" + EscapeSql(strFieldName) + "' order by TblName";
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        public string getOriginalFieldName(string strFieldName)
        {
            DataBase objData = new DataBase();
            // With several matching rows and no ORDER BY, which originalfield the scalar returns
            // is not fixed.
            string sqlCmd = "select Originalfield from frnkeyref where r = 0 and ForeignKey = '" + EscapeSql(strFieldName) + "' ";
            object findOgField;
            using (IDbConnection conn = objData.GetConnection())
            {
                findOgField = objData.ExecuteScalar(conn, CommandType.Text, sqlCmd);
            }
            if (findOgField != null)
            {
                return findOgField.ToString();
            }
            // A single space, not an empty string, is returned when no row exists. A DBNull value
            // instead gives an empty string through ToString.
            return " ";
        }


        public DataSet getSelfNameDep(string strFieldName)
        {
            DataBase objData = new DataBase();
            // tbltype 'S' rows are left out.
            string sqlCmd = "select tblname ,name ,tbltype from fieldlist where tbltype<>'S' and name = '" + EscapeSql(strFieldName) + "' order by name";
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        public DataSet getGrpByAliasNameDep(string strFieldName)
        {
            DataBase objData = new DataBase();
            // Returns each distinct OriginalTbl once for the foreign key.
            string sqlCmd = "select distinct(OriginalTbl)  from frnkeyref where r = 0 and ForeignKey = '" + EscapeSql(strFieldName) + "' ";
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        public string CheckAliasField(string strFieldName)
        {
            // Finds a mapping whose original field differs from the name itself. For example,
            // foreignkey CustId mapped to AcMastId returns "AcMastId". A row mapped back to CustId
            // is ignored, and the method returns string.Empty, unlike the single space from
            // getOriginalFieldName.
            string sqlCmd = "select originalfield from  frnkeyref where r = 0 and foreignkey = '" + EscapeSql(strFieldName) + "' " +
                            " and originalfield <>'" + EscapeSql(strFieldName) + "' ";
            DataBase objData = new DataBase();
            object result;
            using (IDbConnection conn = objData.GetConnection())
            {
                result = objData.ExecuteScalar(conn, CommandType.Text, sqlCmd);
            }
            if (result != null)
            {
                return result.ToString();
            }
            return string.Empty;
        }
        public DataSet GetForignKeyTbl(string strTblName, string strFieldName, string strOriginalField)
        {
            // All three columns must match, and deleted rows with r not 0 are not filtered out.
            string sqlCmd = "SELECT * FROM FRNKEYREF WHERE TBLNAME = '" + EscapeSql(strTblName) + "' AND"
                                  + " FOREIGNKEY = '" + EscapeSql(strFieldName) + "' AND ORIGINALFIELD = '" + EscapeSql(strOriginalField) + "'";
            DataBase objData = new DataBase();
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        public DataSet GetForignKey(string strTblName, string strFieldName)
        {
            // Same as GetForignKeyTbl without the originalfield test, so it can return several
            // rows.
            string sqlCmd = "SELECT * FROM FRNKEYREF WHERE TBLNAME = '" + EscapeSql(strTblName) + "' AND"
                                   + " FOREIGNKEY = '" + EscapeSql(strFieldName) + "'";
            DataBase objData = new DataBase();
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        public DataSet GetFieldExist(string strTblName, string strFieldName)
        {
            // Only tbltype 'U' rows count.
            string sqlCmd = "select * from fieldlist where tbltype ='U' and  tblname= '" + EscapeSql(strTblName) + "' and  name  = '" + EscapeSql(strFieldName) + "'";
            DataBase objData = new DataBase();
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        public DataSet isforprimaryid(string strTblName, string strFieldName)
        {
            // The second test compares two literals: the table name with "id" appended against the
            // field name. Rows return only when the field is named that way, for example table
            // Goods and field Goodsid. Table Goods with field GoodsName yields no rows. tblname
            // itself is not filtered, so any 'U' row with that field name is returned.
            string sqlCmd = "Select * from fieldlist where tbltype='U' and name = '" + EscapeSql(strFieldName) + "' and '" + EscapeSql(strTblName) + "id'= '" + EscapeSql(strFieldName) + "'";

            DataBase objData = new DataBase();
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
    }
}
