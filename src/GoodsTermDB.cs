/*
 * Returns, for one goods master id, the GoodsTerm rows joined to AcMast rows on AcSubId, keeping
 * only rows where AcMast.R, AcMast.T and GoodsTerm.R are zero.
 */
using System;
using System.Data;

using Common;

namespace DataAccess
{
    public class GoodsTermDB
    {
        public GoodsTermDB()
        {
        }

        /// <summary>
        /// Doubles each single quote so the id fits inside the quoted literal; null stays null, and
        /// concatenation turns it into an empty string, giving GoodsMastId = ''.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public DataSet getSubNoValuelistByGoodsmastId(string goodsmastID)
        {
            DataBase dataBase = new DataBase();
            string sqlCmd = @"SELECT  AcMast.Account,AcMast.Name,GoodsTerm.AcmastId,GoodsTerm.acheadid,GoodsTerm.AcSubId FROM AcMast INNER JOIN GoodsTerm ON AcMast.AcMastId = GoodsTerm.AcSubId WHERE Acmast.R = 0 AND Acmast.T = 0 AND GoodsTerm.R = 0 AND GoodsTerm.GoodsMastId = '" + escapeSql(goodsmastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
    }
}
