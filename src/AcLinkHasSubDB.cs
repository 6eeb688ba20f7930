/*
 * Reads the AllowClosedAc value stored for one AcmastId and AcHeadId pair in AcLinkHasSub, looking
 * only at rows with R and T both 0. It opens a new connection for each call and returns
 * EnumAllowClosedAccount.No when the query gives null or DBNull.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Common;

namespace DataAccess
{
    public class AcLinkHasSubDB
    {
        public AcLinkHasSubDB()
        { }
        public int getAllowClosedAc(string acmastId,string acHeadId)
        {
            string strSQL = "SELECT AllowClosedAc FROM AcLinkHasSub " + Settings.dbNoLockString + "  "
                          + " WHERE R = 0 AND T = 0  AND AcmastId ='" + escapeSql(acmastId) + "' AND AcHeadId ='" + escapeSql(acHeadId) + "'";
            DataBase dataBase = new DataBase();
            object value;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                value = dataBase.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            if (value != null && value != DBNull.Value)
            {
                // The value is parsed from its text form, so a stored value that is not an integer
                // throws FormatException instead of falling back to No.
                return int.Parse(value.ToString());
            }
            return (int)EnumAllowClosedAccount.No;
        }

        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
