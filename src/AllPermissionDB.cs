/*
 * Runs read-only SQL against the AllMast, Entity and AllAct tables and returns either a DataSet or
 * a single name. Each method creates its own DataBase helper, opens a connection in a using block,
 * runs one text command and returns the result, so no state is shared between calls. Condition
 * strings from callers are placed into the WHERE clause as given, while single id values go
 * through EscapeSql first.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Common;

namespace DataAccess
{
    public class AllPermissionDB
    {
        public AllPermissionDB()
        {
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; null stays
        /// null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        // the bare column name only: quoted values and qualified names stay as given
        private static string qualifyColumn(string condi, string column, string qualified)
        {
            // The pattern matches either a whole quoted literal or the bare column name when no
            // dot or word character comes before it. Literals come back unchanged, so in
            // "name='name' and x.name=1" only the first name becomes Entity.Name. Matching ignores
            // case.
            return Regex.Replace(condi, @"'[^']*'|(?<![.\w])" + column + @"\b", m => m.Value.StartsWith("'") ? m.Value : qualified, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// An empty or null condition becomes "1=1" so the WHERE clause stays valid. Any
        /// recorSourceFor other than allact or allmast leaves sqlCmd empty.
        /// </summary>
        public DataSet getAllPermissionAct(string fromTable, string selectCondi, string recorSourceFor)
        {
            DataBase db = new DataBase();
            DataSet ds;
            string sqlCmd = string.Empty;

            if (selectCondi == null || selectCondi == string.Empty)
            {
                selectCondi = "1=1";
            }
            else if (recorSourceFor.ToLower() == "allact")
            {
                // The join puts EntityId and Name in both tables, so bare names in the caller's
                // condition are rewritten to one table.
                selectCondi =  qualifyColumn(selectCondi, "entityid", "AllMast.EntityId");
                selectCondi =  qualifyColumn(selectCondi, "name", "Entity.Name");
                selectCondi =  qualifyColumn(selectCondi, "softwareidlist", "Entity.SoftwareIdList");

            }

            if (recorSourceFor.ToLower() == "allact")
            {
                 sqlCmd = "Select AllMast.EntityId,Entity.Name From AllMast ";
                sqlCmd += " Inner Join Entity  on AllMast.EntityID=Entity.EntityID ";
                // Grouping on EntityId and Name returns each entity once, even when it has several
                // AllMast rows.
                sqlCmd += "  where " + selectCondi + " And AllMast.T=0 and AllMast.R=0 group BY AllMast.EntityId,Entity.Name Order By Entity.Name";
            }
            else if (recorSourceFor.ToLower() == "allmast")
            {
                // fromTable is inserted as given, and the select list and ORDER BY refer to
                // AllMast, so the source must expose AllMast columns.
                sqlCmd = "select AllMast.AllMastId,AllMast.Name from " + fromTable + " where R=0 and T=0 and type=2 and " + selectCondi + "  order by  AllMast.Name";
            }
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        public string getNameByAllActId(string allActId)
        {
             DataBase db = new DataBase();
             // Name is the first selected column, so the scalar read returns it; AllActId is not
             // read back.
             string sqlCmd = "SELECT Name,AllActId FROM AllAct " + Settings.dbNoLockString +
                            "   WHERE R=0 AND T=0 AND AllActId='" + EscapeSql(allActId) + "' ";
            string result;
            using (IDbConnection conn = db.GetConnection())
            {
                result = (string)db.ExecuteScalar(conn, CommandType.Text, sqlCmd);
            }
            return result;

        }
        public string getNameByAllMastId(string allMastId)
        {
            DataBase db = new DataBase();
            // Works like getNameByAllActId but looks in AllMast.
            string sqlCmd = "SELECT Name,AllMastId FROM AllMast " + Settings.dbNoLockString +
                           "  WHERE R=0 AND T=0 AND AllMastId='" + EscapeSql(allMastId) + "' ";
            string result;
            using (IDbConnection conn = db.GetConnection())
            {
                result = (string)db.ExecuteScalar(conn, CommandType.Text, sqlCmd);
            }
            return result;

        }

    }
}
