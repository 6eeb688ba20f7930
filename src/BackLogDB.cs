/*
 * Loads back-log entries with their menu name and user name, newest EDT first. BackLog is reached
 * through a prefix built from the open connection's database name, so the caller's condition,
 * written against plain BACKLOG, is rewritten to use the same prefix before it goes into the WHERE
 * clause.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class BackLogDB
    {
        public BackLogDB() { }

        public DataSet getBackLogList()
        {
            // The condition 1=1 adds no filter, so only the R and T checks in the query limit the
            // rows.
            return getBackLogLstByCondi("1=1");
        }

        public DataSet getBackLogLstByCondi(string condiStr)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                try
                {
                    // The prefix is the database name, then _P, a dot and Settings.dbFuncPfix; a
                    // database named Shop gives Shop_P. followed by that setting.
                    string pFix = conn.Database + "_P";
                    pFix = pFix + "." + Settings.dbFuncPfix;
                    // The whole condition is upper-cased, quoted literals included, so the
                    // whole-word pattern matches BACKLOG in any casing: BACKLOG.UID = 5 gets the
                    // prefix, but BACKLOGID does not, because no word boundary follows BACKLOG
                    // there.
                    condiStr = condiStr.ToUpper();
                    condiStr = System.Text.RegularExpressions.Regex.Replace(condiStr, @"\bBACKLOG\b", pFix + "BACKLOG");
                    string strCmd = "SELECT " + pFix +
                        "BackLog.BackLogId," + pFix +
                        "BackLog.FactId," + pFix +
                        "BackLog.mid," + pFix +
                        "BackLog.uid," + pFix +
                        "BackLog.LogDesc," + pFix +
                        "BackLog.CDt," + pFix +
                        "BackLog.LocId," + pFix +
                        "BackLog.xmlDs," + pFix +
                        "BackLog.EDT, " + pFix +
                        "BackLog.LogDesc +" + pFix +
                        "BackLog.FactId AS IdLogDesc,MenuItem.MenuName ,AppUser.AppUserName FROM " + pFix +
                        " BackLog INNER JOIN MenuItem ON " + pFix +
                        "BackLog.mid = MenuItem.MenuItemID AND MenuItem.R = 0 AND MenuItem.T = 0 INNER JOIN AppUser ON " +
                        pFix +
                        "BackLog.uid = AppUser.AppUserID AND AppUser.R = 0 AND AppUser.T = 0 WHERE   " + condiStr +
                        " AND  (" + pFix +
                        "BackLog.R = 0) AND (" + pFix +
                        "BackLog.T = 0) ORDER BY " +
                        pFix + "BackLog.EDT DESC";

                    return dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
                }
                catch (Exception)
                {
                    // Any failure while building or running the query returns null instead of
                    // throwing.
                    return null;
                }
            }
        }
    }
}
