/*
 * Reads and writes the ItvatGrp table and reads the linked TradeItConfig and AcSub rows. Each
 * public method creates its own DataBase helper and opens a connection in a using block, so the
 * connection is released when the call ends. Queries are SQL text built by concatenation. Values
 * placed inside quotes pass through sqlText first, while the condition arguments of the ByCondi
 * methods are inserted as given and must already be valid SQL. post is the only writer: it
 * prepares the ItvatGrpDS, then tracks and updates it in one ReadCommitted transaction, and wraps
 * any failure in a DALException that carries the dataset.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;
using Common.Model;

namespace DataAccess
{
    public class ItVatGrpDB
    {
        public ItVatGrpDB()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted SQL literal, so ab'c becomes
        /// ab''c. A null input returns null, and C# concatenates null as an empty string, so the
        /// query then compares against ''.
        /// </summary>
        private static string sqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region Add/Update ItvatGrp


        /// <summary>
        /// Saves one group as a new or edited entry and returns true once the transaction commits.
        /// It never returns false, because every failure leaves as a DALException.
        /// </summary>
        public bool post(ItvatGrpDS ds, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            try
            {
                // Preparation runs before any connection exists. A failure here is still wrapped
                // below, but tran is still null, so finally has nothing to dispose.
                dataBase.prepareDsForUpdation(ds, "ItvatGrp", entry);
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    // The transaction is begun directly on the connection returned by
                    // GetConnection, which must therefore come back already open.
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // TrackUpdate, the log update and UpdateDataset all share tran, so they commit
                    // or roll back together.
                    dataBase.TrackUpdate(ds, entry, tran, "ItvatGrp", "ItVatGrpId");
                    // Copies the first group row's Name into the first LogMast row. Both tables
                    // need at least one row, or the indexer throws and the catch turns that into a
                    // DALException.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["ItvatGrp"].Rows[0]["Name"];
                    dataBase.UpdateDataset(ds, entry, tran, "ItVatGrp", "ItVatGrpId");
                    tran.Commit();//commint transaction
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The cause is kept as the inner exception and the dataset travels with the new
                // exception. The marker text is added to the end of the original message.
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                // Runs whether the commit happened or not. Disposing a transaction that was never
                // committed rolls back its work.
                if (tran != null)
                {
                    tran.Dispose();//dispose transaction
                }
            }


        }
        #endregion Add/Update ItvatGrp

        #region fillbyid
        /// <summary>
        /// Loads the dataset for one group through FillDatasetByID, using ItVatGrpId as the key
        /// column name.
        /// </summary>
        public void fillByID(ItvatGrpDS ds, string itVatGrpId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, conn, "ItVatGrpId", itVatGrpId);
            }
        }
        #endregion fillbyid
        #region getItVatGroupList
        /// <summary>
        /// Returns id and name where both R and T are 0, in no set order. getItVatGroups runs the
        /// same filter and columns.
        /// </summary>
        public DataSet getItVatGroupList()
        {
            DataBase dataBase = new DataBase();
            string sql = " SELECT ItvatGrp.ItVatGrpId, ItvatGrp.Name FROM ItvatGrp WHERE  (ItvatGrp.R = 0) AND ItvatGrp.T = 0 ";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }
        #endregion getItVatGroupList

        #region getItVatGroupListByCondi
        /// <summary>
        /// condition follows AND unquoted, so it must be a complete SQL predicate such as
        /// ItvatGrp.T = 0. An empty string leaves a dangling AND and the query fails. T is returned
        /// and rows are sorted by Name.
        /// </summary>
        public DataSet getItVatGroupListByCondi(string condition)
        {
            DataBase dataBase = new DataBase();
            string sql = " SELECT ItvatGrp.ItVatGrpId, ItvatGrp.Name ,T FROM ItvatGrp  WHERE  (ItvatGrp.R = 0) AND " + condition + " order by ItvatGrp.Name";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }
        #endregion getItVatGroupListByCode

        #region getItVatGroupDDList
        public DataSet getItVatGroups()
        {
            DataBase dataBase = new DataBase();
            string sql = " SELECT ItvatGrp.ItVatGrpId, ItvatGrp.Name FROM ItvatGrp WHERE  ItvatGrp.R = 0 AND ItvatGrp.T = 0";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }
        #endregion getItVatGroupDDList

        #region getByName
        /// <summary>
        /// Returns the id of the first live row with this exact name. A null scalar casts to null,
        /// so no match returns null. A DBNull or non-string value makes the cast throw.
        /// </summary>
        public string getByName(string groupName)
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT ItvatGrp.ItVatGrpId from ItvatGrp WHERE ItvatGrp.R=0 AND ItvatGrp.Name ='" + sqlText(groupName) + "'";
            string itVatGrpID;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                itVatGrpID = (string)dataBase.ExecuteScalar(conn, CommandType.Text, sqlString);
            }
            return itVatGrpID;
        }
        #endregion getByName

        #region get Tax Rate against VatGrpID
        /// <summary>
        /// Parses the scalar's text with double.Parse under the current culture and falls back to 0
        /// only for a null scalar. A DBNull TaxRate has empty text, so Parse throws.
        /// </summary>
        public double getTaxRate(string itVatGrpId)
        {
            DataBase dataBase = new DataBase();
            string sqlString = " SELECT ItVatGrp.TaxRate FROM ItVatGrp WHERE ItVatGrp.R = 0 AND ItVatGrp.T = 0 AND ItVatGrp.ItVatGrpId = '" + sqlText(itVatGrpId) + "'";
            object obj;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(conn, CommandType.Text, sqlString);
            }
            if (obj != null)
            {
                return double.Parse(obj.ToString());
            }
            return 0;
        }
        #endregion get Tax Rate against VatGrpID

        #region getentityproperty
        /// <summary>
        /// Returns VatItClassId and TaxRate. Unlike getTaxRate it does not filter on T, so a group
        /// with T nonzero is still found.
        /// </summary>
        public DataSet getentityproperty(string itVatGrpID)
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT ItvatGrp.VatItClassId, ItvatGrp.TaxRate FROM ItvatGrp WHERE (ItvatGrp.R = 0) AND ItvatGrp.ItvatGrpId ='" + sqlText(itVatGrpID) + "'";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }
        #endregion getentityproperty

        #region getSubNoValuelistByItVatGrpId
        /// <summary>
        /// Joins AcSub.AcMastId to TradeItConfig.AcSubId and returns the account, name and config
        /// ids for the group's config rows with R = 0.
        /// </summary>
        public DataSet getSubNoValuelistByItVatGrpId(string itVatGrpId)
        {
            DataBase dataBase = new DataBase();
            string sql = " SELECT  AcSub.Account,AcSub.Name,TradeItConfig.AcmastId,TradeItConfig.acheadid,TradeItConfig.AcSubId  FROM AcSub" +
                " INNER JOIN TradeItConfig ON AcSub.AcMastId = TradeItConfig.AcSubId  WHERE TradeItConfig.R = 0 AND TradeItConfig.ItVatGrpId = '" + sqlText(itVatGrpId) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }
        #endregion getItemListByItVatGrpId

        #region getTradeItConfigByCondi
        /// <summary>
        /// Returns TradeItConfig rows with R and T zero, narrowed by the caller's raw predicate, in
        /// no set order.
        /// </summary>
        public DataSet getTradeItConfigByCondi(string condition)
        {
            DataBase dataBase = new DataBase();
            string sql = " SELECT TradeItConfigID, ItvatGrpId, VcTypeId, VcTypeSubId, AcmastId, AcheadId, AcSubId " +
            " FROM  TradeItConfig WHERE R = 0 AND T = 0 AND " + condition;
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }
        #endregion getTradeItConfigByCondi
    }
}
