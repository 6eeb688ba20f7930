/*
 * Tells whether a named script is recorded in the OneTimeScript table. It counts rows with that
 * ScriptName where R and T are both zero.
 */
using System;
using System.Data;
using Common;
using System.Data.SqlClient;

namespace DataAccess
{
    public class OneTimeScriptDB
    {
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns true for any nonzero count; the cast requires the scalar to arrive as an int.
        /// </summary>
        public bool isScriptUpdated(string scriptFileName)
        {
            DataBase dbObj = new DataBase();
            string qry = "SELECT COUNT(*) AS TotRec FROM "
                                     + " OneTimeScript  WHERE R = 0 AND T = 0 AND ScriptName = '"
                                     + escapeSql(scriptFileName) + "'";
            int intVal;

            using (IDbConnection dbCon = dbObj.GetConnection())
            {
                intVal = (int)dbObj.ExecuteScalar(dbCon, CommandType.Text, qry);
            }

            if (intVal != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
