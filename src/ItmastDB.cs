/*
 * Reads item master data from ItMast and a few related tables, and saves an item DataSet through
 * post. Most methods create their own DataBase, open a connection in a using block, build SQL text
 * by concatenation with string values passed through SqlText, and return either a DataSet or the
 * scalar as a string, which is empty when nothing came back. post is the one method that writes:
 * for new entries it stamps numbers, checks through tranValidate and getItCodeByCitCode that the
 * CitCode does not belong to another item, then runs TrackUpdate and UpdateDataset in one
 * transaction and commits. The search methods build on each other: a name prefix search, then a
 * code prefix search, then the full list, with an out string telling which one produced the rows.
 * The getCN methods repeat that pattern over ConsItem, and since the class has no fields, calls
 * share no state and need no set order.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Common;
using Common.Model;

namespace DataAccess
{
    /// <summary>
    /// Every method builds what it needs on each call, and connections are disposed before the
    /// method returns, so returned DataSets are used after their connection is closed.
    /// </summary>
    public class ItmastDB
    {
        public ItmastDB() 			{}

        /// <summary>
        /// Returns true only after a completed commit, and false when tranValidate rejects a new
        /// entry. For EntryEnum.New it first stamps TNO and calls replanceNewNo; for any other
        /// entry those two steps are skipped.
        /// </summary>
        public bool post(ItmastDS ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            // Declared outside the try so the finally block can dispose it on every path: after
            // the commit, after the validation returns false, or after an exception.
            IDbTransaction tran = null;
            try
            {
                if (entry == EntryEnum.New)
                {
                    // Runs before prepareDsForUpdation and before any connection is opened, so TNO
                    // is already set in row 0 when the DataSet is prepared for the ItMast table.
                    replanceTranNo(ds);
                }
                db.prepareDsForUpdation(ds, "ItMast", entry);
                using (IDbConnection conn = db.GetConnection())
                {
                    // Everything from here up to Commit runs with this ReadCommitted transaction
                    // available, including the number call for new entries.
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    if (entry == EntryEnum.New)
                    {
                        replanceNewNo(ds, tran, db);
                    }
                    // For edits tranValidate always returns true. For new entries it returns false
                    // when the CitCode already belongs to a different ItMastId, and post then
                    // returns false without calling Commit.
                    if (tranValidate(ds, entry))
                    {
                        db.TrackUpdate(ds, entry, tran, "ItMast", "ItMastId");
                        // The DataSet must carry a LogMast table with at least one row, because
                        // row 0 is written without a check. Lookups by "Itmast" and "ItMast" reach
                        // the same table, since DataTableCollection falls back to a
                        // case-insensitive match when only one table fits. The name is copied
                        // after TrackUpdate and before UpdateDataset writes the rows.
                        ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Itmast"].Rows[0]["ItName"];
                        db.UpdateDataset(ds, entry, tran, "ItMast", "ItMastID");
                        tran.Commit();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the lookups inside tranValidate, is rethrown as
                // DALException. The " [Updatefailure]" suffix is added to the message, and the
                // exception carries the original exception and the DataSet.
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
            finally
            {
                // tran stays null when the failure happens before BeginTransaction, for example in
                // replanceTranNo or prepareDsForUpdation, so the check avoids calling Dispose on
                // null.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }

        /// <summary>
        /// Overwrites TNO on the first Itmast row with the value from TranDB.getTranNo. The row
        /// must exist, and any TNO already there is replaced.
        /// </summary>
        private void replanceTranNo(ItmastDS ds)
        {
            string tranNo = TranDB.getTranNo();
            DataRow row = ds.Tables["Itmast"].Rows[0];
            row["TNO"] = tranNo;
        }

        /// <summary>
        /// Fills the caller's DataSet in place by matching column ITMASTID against itmastID; the
        /// connection is disposed once FillDatasetByID returns.
        /// </summary>
        public void fillByID(ItmastDS ds, string itmastID)
        {
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                db.FillDatasetByID(ds, conn, "ITMASTID", itmastID);
            }
        }

        private bool tranValidate(ItmastDS ds, EntryEnum entry)
        {
            bool valid = true;
            if (entry == EntryEnum.New)
            {
                // Looks up the CitCode among saved Type 2 rows with R = 0. Example: if code "A1"
                // already maps to id "7" and the new row carries id "9", the lookup returns "7",
                // the Equals check fails and the result is false. When the lookup finds nothing it
                // returns an empty string, and the entry is accepted.
                string itmastID = getItCodeByCitCode(ds.Tables["Itmast"].Rows[0]["CitCode"].ToString());
                if (itmastID != null && itmastID != string.Empty 
                    && !ds.Tables["Itmast"].Rows[0]["ItMastId"].Equals(itmastID))
                {
                    valid = false;
                }
            }
            return valid;
        }

        private static string SqlText(string value)
        {
            // Doubles every single quote so the value can sit inside a '...' literal in the
            // concatenated SQL; for example, it's becomes it''s. A null value stays null and
            // concatenates as an empty string, so the literal becomes ''.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获得商品的列表
        /// </summary>
        /// <returns></returns>
        public DataSet getItemList(int T)
        {
            DataBase db = new DataBase();
            string sqlString = string.Empty;
            using (IDbConnection conn = db.GetConnection())
            {
                // T is an int appended as digits, so getItemList(0) returns the rows with T = 0.
                // Settings.dbNoLockString is inserted right after the table name, as in every
                // query in this class.
                sqlString = "SELECT ItMast.ItMastId,ItMast.CitCode,ItMast.ItName,ItMast.ItParentId FROM ItMast " + Settings.dbNoLockString + " "
                    + " WHERE ItMast.type=2 AND ItMast.R=0 AND ItMast.T= " + T;
                return db.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
        }

        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <returns></returns>
        public DataSet getItemListWithGroupName()
        {
            DataBase db = new DataBase();
            // The LEFT OUTER JOIN keeps items whose ItParentId has no ItemGrp row, and their
            // ItParentName comes back null. There is no T filter here, so T is returned as a
            // column for the caller to use.
            string strSQL = "SELECT Itmast.ItMastID, Itmast.ItName, Itmast.CitCode, ItemGrp.ItName AS ItParentName,ItMast.ItParentId,ItMast.T " +
                " FROM ItMast " + Settings.dbNoLockString + " " +
                " LEFT OUTER JOIN ItemGrp ON ItMast.ItParentId = ItemGrp.ItMastID " +
                " WHERE Itmast.R = 0 AND Itmast.Type = 2 ";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return ds;
        }

        /// <summary>
        /// 获得商品的列表
        /// </summary>
        /// <returns></returns>
        public DataSet getItemNameList()
        {
            DataBase db = new DataBase();
            // Uses the same filters as getItemList(0) but returns only the id and name columns.
            string sqlString = "SELECT ItMast.ItMastId,ItMast.ItName FROM ItMast " + Settings.dbNoLockString + " " 
                + " WHERE ItMast.type=2 AND ItMast.R=0 AND ItMast.T= 0 ";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sqlString);
            }

        }

        /// <summary>
        /// 根据ID或代码，得不到明细，取所有的商品
        /// </summary>
        /// <param name="itCodeOrName"></param>
        /// <returns></returns>
        public DataSet getListByCodeOrItName(string itCodeOrName, out string citCodeORitName)
        {
            // The out value tells the caller which search produced the rows: "ITNAME", "CITCODE",
            // or empty when the full list was returned.
            citCodeORitName = string.Empty;
            DataSet ds = new DataSet();
            if (itCodeOrName != string.Empty)
            {
                // 根据名称来搜索
                citCodeORitName = "ITNAME";
                // The name prefix search runs first; for example, "Bo" returns every Type 2 item
                // whose name starts with "Bo". The code prefix search is tried only when the name
                // search returns no rows. A null input is not equal to string.Empty, so it takes
                // this path, and through SqlText it becomes an empty prefix that matches every
                // name.
                ds = getItemListByName(itCodeOrName);
                if (ds.Tables[0].Rows.Count == 0)
                {
                    // 根据代码来搜索
                    ds = getItemListByCode(itCodeOrName);
                    citCodeORitName = "CITCODE";
                }
            }
            // Falls back to the whole list when the input is empty or when neither prefix search
            // matched, and resets the out value to empty. Example: "zz" matches no name and no
            // code, so the method returns getItemList(0) with citCodeORitName set to "".
            if (itCodeOrName == string.Empty || ds.Tables[0].Rows.Count == 0)
            {
                // 取所有的 
                ds = getItemList(0);
                citCodeORitName = string.Empty;
            }
            return ds;
        }

		/// <summary>
		/// 根据用户输入的CITCODE（是string类型）来找到ITMASTID和ITNAME
		/// </summary>
		/// <param name="itCodeORName">CITCODE string类型</param>
		/// <returns>ITMASTID和ITNAME集</returns>
		public DataSet getIdItemNameByCodeORItname(string itCodeORName)
		{
            DataBase db = new DataBase();
			DataSet ds = new DataSet();
			// These are exact matches, not prefix matches, and the code is tried before the name.
			string sqlString = "SELECT ItMastID, ItName, CitCode FROM ItMast " + Settings.dbNoLockString + " WHERE (R = 0) AND (T = 0) AND (Type = 2) ";
			using (IDbConnection conn = db.GetConnection())
			{
				// For empty input no query runs, and the method returns a DataSet with no tables,
				// so Tables[0] does not exist in that case.
				if (itCodeORName != string.Empty)
				{
					ds = db.ExecuteDataset(conn, CommandType.Text, sqlString + " AND ItMast.CitCode ='" + SqlText(itCodeORName) + "'");
					if (ds.Tables[0].Rows.Count == 0)
					{
						// Runs only when no item has the input as its exact CitCode, and it reuses
						// the same open connection.
						ds = db.ExecuteDataset(conn, CommandType.Text, sqlString + " AND ItMast.ItName = '" + SqlText(itCodeORName) + "'");
					}
				}
			}
			return ds;
		}

        /// <summary>
        /// 根据名称得到部分信息
        /// </summary>
        /// <param name="itname"></param>
        /// <returns></returns>
        public DataSet getByName(string itname)
        {
            DataBase db = new DataBase();
            string strSQL;
            using (IDbConnection conn = db.GetConnection())
            {
                DataSet ds;
                // Matches the name exactly and filters only on Type and R, so rows with any T
                // value are returned.
                strSQL = "SELECT Itmast.ItMastID,Itmast.ItName,Itmast.CitCode from itmast " + Settings.dbNoLockString + " "
                    + " WHERE Itmast.Type = 2 AND itmast.R=0 and itmast.itName='" + SqlText(itname) + "'";
                ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
                return ds;
            }
        }

        /// <summary>
        /// 根据代码得到部分信息
        /// </summary>
        /// <param name="citCode"></param>
        /// <returns></returns>
        public DataSet getByCitCode(string citCode)
        {
            DataBase db = new DataBase();
            string strSQL = string.Empty;
            using (IDbConnection conn = db.GetConnection())
            {
                DataSet ds;
                // Matches the code exactly and filters only on R and Type, so rows with any T
                // value are returned.
                strSQL = "SELECT Itmast.ItMastID,Itmast.ItName,Itmast.CitCode from Itmast " + Settings.dbNoLockString + " "
                    + " where Itmast.R=0 AND Itmast.type=2 AND Itmast.Citcode = '" + SqlText(citCode) + "'";
                ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
                return ds;
            }
        }

        /// <summary>
        /// 根据名称得到此商品的代码
        /// </summary>
        /// <param name="itName"></param>
        /// <returns></returns>
        public string getItCodeByItName(string itName)
        {
            DataBase db = new DataBase();
            string strSQL = string.Empty;
            using (IDbConnection conn = db.GetConnection())
            {
                object obj;

                strSQL = " SELECT ItMast.ItMastID FROM ItMast " + Settings.dbNoLockString + " "
                    + " WHERE Itmast.Type = 2 AND (Itmast.R = 0) and Itmast.ItName = '" + SqlText(itName) + "'";
                // Although it takes a name, it returns the ItMastID column as text, or an empty
                // string when the scalar call returns null.
                obj = db.ExecuteScalar(conn, CommandType.Text, strSQL);
                if (obj != null)
                {
                    return obj.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 根据itmastID得到此商品名称
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public string getItNameByItmastId(string itMastID)
        {
            DataBase db = new DataBase();
            string strSQL = string.Empty;
            using (IDbConnection conn = db.GetConnection())
            {
                object obj;

                // There is no Type filter here, so an id of any Type with R = 0 resolves to its
                // name.
                strSQL = " SELECT ItMast.ItName FROM ItMast " + Settings.dbNoLockString + " "
                    + "WHERE (Itmast.R = 0) and Itmast.ItMastId = '" + SqlText(itMastID) + "'";
                obj = db.ExecuteScalar(conn, CommandType.Text, strSQL);
                if (obj != null)
                {
                    return obj.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 根据代码得到此商品的id
        /// </summary>
        /// <param name="citCode"></param>
        /// <returns></returns>
        public string getItCodeByCitCode(string citCode)
        {
            DataBase db = new DataBase();
            string strSQL = string.Empty;
            using (IDbConnection conn = db.GetConnection())
            {
                object obj;

                // Used by tranValidate. It returns the ItMastID for an exact CitCode among Type 2
                // rows, and an empty string rather than null when nothing comes back.
                strSQL = " SELECT ItMast.ItMastID FROM ItMast " + Settings.dbNoLockString + " "
                    + " WHERE Itmast.Type=2 AND (Itmast.R = 0)  and Itmast.Citcode = '" + SqlText(citCode) + "'";
                obj = db.ExecuteScalar(conn, CommandType.Text, strSQL);
                if (obj != null)
                {
                    return obj.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 模糊查询商品列表
        /// </summary>
        /// <param name="paraName"></param>
        /// <returns></returns>
        public DataSet getItemListByName(string paraName)
        {
            DataBase db = new DataBase();
            string strSQL = string.Empty;
            using (IDbConnection conn = db.GetConnection())
            {
                DataSet ds;
                // This is a prefix match because % follows the quoted value, so an empty paraName
                // matches every name. SqlText doubles only quotes, so any % or _ in paraName keeps
                // its LIKE meaning.
                strSQL = " SELECT ItMast.CitCode,ItMast.ItName,ItMast.ItMastId,ItMast.ItParentId FROM ItMast "
                    + Settings.dbNoLockString + " "
                    + " where ItMast.type=2 and ItMast.R=0 and ItMast.T=0 and ItMast.ItName like '" + SqlText(paraName) + "%'";
                ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
                return ds;
            }
        }

        /// <summary>
        /// 模糊查询商品列表
        /// </summary>
        /// <param name="paraCode"></param>
        /// <returns></returns>
        public DataSet getItemListByCode(string paraCode)
        {
            DataBase db = new DataBase();
            string strSQL = string.Empty;
            using (IDbConnection conn = db.GetConnection())
            {
                DataSet ds;
                // This is the code-side counterpart of getItemListByName, with the same prefix
                // rule, so an empty paraCode matches every CitCode.
                strSQL = " SELECT ItMast.CitCode,ItMast.ItName,ItMast.ItMastId,ItMast.ItParentId FROM ItMast "
                    + Settings.dbNoLockString + " "
                    + " where ItMast.type=2 and ItMast.R=0 and ItMast.T=0  and ItMast.CitCode like '" + SqlText(paraCode) + "%'";
                ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
                return ds;
            }
        }

        /// <summary>
        /// 根据商品ID得到商品的编码、名称、计价单位等信息
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public DataSet getByItMastID(string itMastID)
        {
            DataBase db = new DataBase();
            DataSet ds;
            string strSQL;
            using (IDbConnection conn = db.GetConnection())
            {
                // Reads every column of itall for one id with R = 0 and T = 0. Zero rows or
                // several rows are returned as they come.
                strSQL = "SELECT Itall.* FROM itall " + Settings.dbNoLockString + " " 
                    + " WHERE (R = 0) AND (T = 0) AND "
                    + "  ItMastID = '" + SqlText(itMastID) + "'";
                ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
                return ds;
            }
        }

        /// <summary>
        /// 根据商品ID得到商品的货位信息
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public DataSet getRackByItmastID(string itMastID)
        {
            DataBase db = new DataBase();
            DataSet ds;
            string strSQL;
            using (IDbConnection conn = db.GetConnection())
            {
                // Because this is an inner join, no row comes back when the item's rackid has no
                // Rack row, or when either row has R or T other than 0.
                strSQL = "SELECT ItMast.rackid,Rack.Name FROM ItMast " 
                    + Settings.dbNoLockString + " "
                    + " INNER JOIN Rack "
                    + Settings.dbNoLockString + " "
                    + " ON ItMast.rackid = Rack.rackid WHERE Itmast.T = 0 AND Itmast.R = 0 AND " 
                    + " Rack.T = 0 AND Rack.R = 0 AND Itmast.ItmastId ='" + SqlText(itMastID) + "'";
                ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
                return ds;
            }
        }

        /// <summary>
        /// 根据商品ID得到商品的货位
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public string getRackName(string itMastID)
        {
            DataBase db = new DataBase();
            string strSQL;
            using (IDbConnection conn = db.GetConnection())
            {
                strSQL = "SELECT Rack.Name FROM ItMast " 
                    + Settings.dbNoLockString + " "
                    + " INNER JOIN Rack "
                    + Settings.dbNoLockString + " "
                    + " ON ItMast.rackid = Rack.rackid WHERE Itmast.T = 0 AND Itmast.R = 0 AND "
                    + " Rack.T = 0 AND Rack.R = 0 AND Itmast.ItmastId ='" + SqlText(itMastID) + "'";
                object obj = db.ExecuteScalar(conn, CommandType.Text, strSQL);
                // A DBNull result is also treated as missing, so a null Rack.Name gives an empty
                // string.
                if (obj != null && obj != DBNull.Value)
                {
                    return obj.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 根据单据类型取往来账科目id
        /// </summary>
        /// <param name="itMastId"></param>
        /// <param name="vcType"></param>
        /// <returns></returns>
        public string getTradeHead(string itMastId, string vcType)
        {
            DataBase db = new DataBase();
            string strSQL;
            DataSet ds;
            string tradeHead = string.Empty;
            using (IDbConnection conn = db.GetConnection())
            {
                strSQL = " SELECT ItMast.sAcmastid,ItMast.pAcmastid,  ItMast.tpAcmastid,ItMast.tsAcmastid,  ItMast.sRtnAcmastId,ItMast.pRtnAcmastid  FROM Itmast " 
                    + Settings.dbNoLockString + " "
                    + " WHERE Itmast.R = 0 AND  Itmast.T = 0 AND Itmast.ItMastId = '" + SqlText(itMastId) + "'";
                // The row is read after the connection closes. Only the three vcType cases below
                // read it, and each reads Rows[0] without a count check, so for them the item must
                // exist with R = 0 and T = 0.
                ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            // "#4" and "#41" both read pAcmastid, and "#3" reads sAcmastid. Any other vcType skips
            // the row and returns an empty string.
            switch (vcType)
            {
                case "#3":
                    tradeHead = ds.Tables[0].Rows[0]["sAcmastid"].ToString();
                    break;
                case "#4":
                    tradeHead = ds.Tables[0].Rows[0]["pAcmastid"].ToString();
                    break;
                case "#41":
                    tradeHead = ds.Tables[0].Rows[0]["pAcmastid"].ToString();
                    break;
            }
            return tradeHead;
        }

        /// <summary>
        /// 根据商品ID得到税组ID
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public string getItVatGrpID(string itMastID)
        {
            DataBase db = new DataBase();
            string strSQL;
            using (IDbConnection conn = db.GetConnection())
            {
                strSQL = " SELECT Itmast.ItVatGrpId FROM Itmast " + Settings.dbNoLockString + " "
                    + " WHERE Itmast.R = 0 AND  Itmast.T = 0 AND Itmast.ItMastID = '" + SqlText(itMastID) + "'";
                // A DBNull result becomes an empty string through ToString, the same as a null
                // result.
                object obj = db.ExecuteScalar(conn, CommandType.Text, strSQL);
                if (obj != null)
                {
                    return obj.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }
  
        /// <summary>
        /// 根据itcode，类型id，类型子id得到对应的往来账科目id，往来账子科目id
        /// </summary>
        /// <param name="itCode"></param>
        /// <param name="vcType"></param>
        /// <param name="vcSubType"></param>
        /// <returns></returns>
        public BillItem getItemAcmastId(string itCode, string vcType, string vcSubType)
        {
            BillItem ai=new BillItem();
          
                // itCode is passed to getItVatGrpID as the item id. An unknown id gives an empty
                // group id, which then becomes ItvatGrpId ='' in the condition.
                string itVatGrpID = getItVatGrpID(itCode);

                ItVatGrpDB configDB = new ItVatGrpDB();
                // Each value goes through SqlText before being joined with AND, and the finished
                // condition is handed to ItVatGrpDB.getTradeItConfigByCondi.
                string condi ="ItvatGrpId ='" + SqlText(itVatGrpID) + "' AND VcTypeId ='" + SqlText(vcType) + "'";
                condi = condi + " AND VcTypeSubId ='" + SqlText(vcSubType) + "'";
                DataSet dsConfig = configDB.getTradeItConfigByCondi(condi);
                // Only the first matching config row is used. With no match, acmastID and acsubID
                // keep the values BillItem starts with.
                if (dsConfig.Tables[0].Rows.Count != 0)
                {
                    ai.acmastID =  dsConfig.Tables[0].Rows[0]["AcmastId"].ToString();
                    ai.acsubID = dsConfig.Tables[0].Rows[0]["AcSubId"].ToString();
                }
            return ai;
        }

        /// <summary>
        /// 根据ItmastID得到单位信息
        /// </summary>
        /// <param name="itmastID"></param>
        /// <returns></returns>
        public DataSet getSingleUnit(string itmastID)
        {
            DataBase db = new DataBase();
            string strSQL;
            using (IDbConnection conn = db.GetConnection())
            {
                // Returns one row that joins the item's own UnitId to Unit, and nothing when that
                // unit has R or T other than 0.
                strSQL = "SELECT ItMast.UnitId , Unit.UnitName, ItMast.HasMultiUnit  FROM ItMast "
                       + Settings.dbNoLockString + " "
                       + " INNER JOIN Unit "
                       + Settings.dbNoLockString + " "
                       + " ON ItMast.UnitId = Unit.UnitId "
                       + " WHERE ItMast.R = 0 AND ItMast.T = 0 AND Unit.R = 0 AND Unit.T = 0 AND " 
                       + " ItMast.ItMastID = '" + SqlText(itmastID) + "'";
                return db.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
        }

        /// <summary>
        /// 根据ItmastID得到单位信息
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public DataSet getMultiUnit(string itMastID)
        {
            DataBase db = new DataBase();
            string strSQL;
            using (IDbConnection conn = db.GetConnection())
            {
                // Returns one row per ItUnit entry for the item, each joined to its Unit, with R
                // and T filtered in all three tables.
                strSQL = "SELECT ItUnit.UnitId, Unit.UnitName ,ItMast.HasMultiUnit  FROM ItMast "
                       + Settings.dbNoLockString + " "
                       + " INNER JOIN ItUnit "
                       + Settings.dbNoLockString + " "
                       + " ON ItMast.ItMastID = ItUnit.ItMastId INNER JOIN "
                       + " Unit "
                       + Settings.dbNoLockString + " "
                       + " ON ItUnit.UnitId = Unit.UnitId "
                       + " WHERE ItMast.R = 0 AND ItMast.T = 0 AND ItUnit.R = 0 "
                       + " AND ItUnit.T = 0 AND Unit.R = 0 AND Unit.T = 0 AND ItMast.ItMastID = '" + SqlText(itMastID) + "'";
                return db.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
        }

        /// <summary>
        /// 根据商品ID得到父代码
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public DataSet getentityproperty(string itMastID)
        {
            DataBase db = new DataBase();
            string strSQL;
            using (IDbConnection conn = db.GetConnection())
            {
                // Only R is filtered, so rows with any T value and any Type are returned.
                strSQL = "SELECT ItMast.ItParentId,ItMast.Type,ItMast.BasicUnitId, ItMast.StockUnitId,ItMast.UnitId  FROM ItMast "
                    + Settings.dbNoLockString + " "
                    + " WHERE (ItMast.R = 0) AND ItMast.ItMastId ='" + SqlText(itMastID) + "'";
                return db.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
        }

        /// <summary>
        /// 获得商品组的列表
        /// </summary>
        /// <returns></returns>
        public DataSet getItemGroup()
        {
            DataBase db = new DataBase();
            // Reads Type 1 rows, while the item lists above read Type 2.
            String sqlString = "SELECT ItMast.ItMastId,ItMast.ItName FROM ItMast " + Settings.dbNoLockString + " " 
                + " WHERE ItMast.type=1 AND ItMast.R=0 AND ItMast.T= 0";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
        }

        /// <summary>
        /// 根据itMastID得到商品基本信息
        /// </summary>
        /// <param name="itmastID"></param>
        /// <returns></returns>
        public DataSet getItemFeature(string itmastID)
        {
            DataBase db = new DataBase();
            string strSQL;
            using (IDbConnection conn = db.GetConnection())
            {
                // The inner join with Itall means no row comes back when the item has no Itall
                // entry. stockCount is a constant empty-string column and is not read from the
                // table.
                strSQL = "SELECT itmast.HasMultiUnit,itmast.HasItSub,itmast.Type,'' as stockCount FROM itmast " 
                    + Settings.dbNoLockString + "  "
                    + " inner join Itall " 
                    + Settings.dbNoLockString + " "
                    + " on itmast.itmastid  = itall.itmastid "
                    + " WHERE Itmast.R = 0 AND Itmast.T = 0 AND Itmast.ItmastId ='" + SqlText(itmastID) + "'";
                return db.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
        }

		/// <summary>
		/// 根据条件查询得到相应的信息
		/// </summary>
		/// <param name="strCondi">查询条件</param>
		/// <returns>itMastID，itName，citCode，unitID，hasItSub</returns>
		public DataSet getByCondi(string strCondi)
		{
            DataBase db = new DataBase();
			DataSet ds;
			// strCondi is appended after AND exactly as given, so it must be a complete SQL
			// boolean expression with its own quoting. An OR inside it needs parentheses, because
			// AND binds tighter: "a OR b" would let b bypass the R and T filters.
			string strSQL = "SELECT ItMast.ItMastID,ItMast.ItName,ItMast.CitCode,Itmast.UnitId, Itmast.hasItSub FROM ItMast "
				              + Settings.dbNoLockString + " "
				              + " WHERE (ItMast.R = 0) AND (ItMast.T = 0) AND " + strCondi;
			using (IDbConnection conn = db.GetConnection())
			{
				ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
			}
			return ds;
		}

        /// <summary>
        /// 根据条件得到商品的itMastID，citCode，itName，itParentID，unitID，itVatGrpId（税组）,unitName,pipemtr,pipekg,stockCount
        /// </summary>
        /// <param name="condi">itName 或 citCode，或条码等，必须指定具体的名字和值</param>
        /// <returns></returns>
        public DataSet getItAllListByCondi(string condi)
        {
            DataBase db = new DataBase();
            DataSet ds;
            // The same rule applies to condi, and here only r is filtered, not T.
            string strSQL = "SELECT ItName, ItParentId, CitCode, ItVatGrpId, ItMastID, UnitId, UnitName, "
                          + " pipemtr,pipekg,StockCount FROM ItAll " + Settings.dbNoLockString + " " 
                          + " WHERE  ItAll.r= 0 and " + condi;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return ds;
        }

        /// <summary>
        /// 得到商品的期初量
        /// </summary>
        /// <param name="itmastID"></param>
        /// <returns></returns>
        public string getStockCount(string itmastID)
        {
            DataBase db = new DataBase();
            string strSQL;
            using (IDbConnection conn = db.GetConnection())
            {
                // There is no R or T filter. The method returns StockCount for the id as text, or
                // an empty string when the scalar is null.
                strSQL = "SELECT  StockCount FROM  ItAll " 
                    + Settings.dbNoLockString + " "
                    + " WHERE ItmastID ='" + SqlText(itmastID) + "'";
                object obj = db.ExecuteScalar(conn, CommandType.Text, strSQL);
                if (obj != null)
                {
                    return obj.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 根据条件得到商品及其参考信息
        /// </summary>
        /// <param name="strCondi"></param>
        /// <returns></returns>
        public DataSet GetAllByCondi(string strCondi)
        {
            DataBase db = new DataBase();
            string strSQL;
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                // The R and T filters sit in the ON clause of the left join, so items without
                // matching itrefmast rows still appear, with null itrefmastid and TrackNo. An item
                // with several matching rows appears once per row. strCondi follows the same rule
                // as in getByCondi.
                strSQL = "SELECT ItAll.ItMastID,ItAll.ItName,ItAll.CitCode,itall.unitid, itall.unitname,itrefmast.itrefmastid, itrefmast.TrackNo "
                       + " FROM Itall " 
                       + Settings.dbNoLockString + " "
                       + " left join itrefmast "
                       + Settings.dbNoLockString + " "
                       + " on itall.itmastid = itRefMast.itmastid "
                       + " and ItRefMast.R = 0 and ItRefMast.T = 0 "
                       + " WHERE (Itall.R = 0) AND (Itall.T = 0) AND " + strCondi;
                ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            
            return ds;
        }

  

		/// <summary>
		/// 得到分类报表公用的数据集(会计分录)
		/// </summary>
		/// <param name="condiString"></param>
		/// <param name="strgroupCondi"></param>
		/// <returns></returns>
		public DataSet getAccountingRegister(string condiString,string strgroupCondi)
		{
            DataBase db = new DataBase();
			DataSet ds;
			string strSQL;
			using (IDbConnection conn = db.GetConnection())
			{
				// drcr is cr minus dr; for example, cr 100 and dr 30 give 70, and dr 50 alone
				// gives -50. The inner joins drop vouchers whose bill or account row is missing or
				// has R other than 0, and billadd is left-joined, so name may be null. Rows are
				// ordered by voucher date, then bill id.
				strSQL = "SELECT ACcount.account as heads,ACcount.AcParentId,  VOUCHER.acmastid,billmast.billno,BILLMAST.vcTypeid, billadd.name,voucher.billmastid,(voucher.cr-voucher.dr) as drcr from voucher " 
					+ Settings.dbNoLockString + " "
					+ " inner join billmast " 
					+ Settings.dbNoLockString + " "
					+ " on billmast.billmastid = voucher.billmastid and billmast.R=0 "
					+ " INNER JOIN ACcount "
					+ Settings.dbNoLockString + " "
					+ " on voucher.acmastid=ACcount.acmastid and account.R=0 "
					+ " Left outer join billadd " 
					+ Settings.dbNoLockString + " "
					+ " on billmast.billmastid=billadd.billmastid and billadd.R=0 "
					+ " WHERE voucher.R=0 and Voucher.T=0 and " + condiString
					+ " ORDER BY voucher.dt,voucher.billmastid";
				ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
			}
			return ds;
		}

		/// <summary>
		/// 得到分类报表公用的数据集(单据明细)
		/// </summary>
		/// <param name="condiString"></param>
		/// <param name="strgroupCondi"></param>
		/// <returns></returns>
		public DataSet getInvRegister(string condiString,string strgroupCondi)
		{
            DataBase db = new DataBase();
			DataSet ds;
			string strSQL;
			using (IDbConnection conn = db.GetConnection())
			{
				// Lists bill lines with the item name and the parent group name, using a self-join
				// on itmast aliased itparent, and billdet.td is returned as tax. condiString comes
				// first after WHERE, so an OR inside it must be parenthesised to keep the billmast
				// R and T filters on every branch. Because of the left joins, a line whose item is
				// missing still appears with null names.
				strSQL = "select  billmast.billno,billmast.vcno,billadd.name,billdet.qty, itmast.itname,itparent.itname as groupname,billdet.amount, " 
					+ " billdet.td as tax from  billmast " 
					+ Settings.dbNoLockString + " "
					+ "  inner join billdet " 
					+ Settings.dbNoLockString + " "
					+ " on billmast.billmastid=billdet.billmastid and billdet.R=0 left  join itmast " 
					+ Settings.dbNoLockString + " "
					+ " on billdet.itmastid=itmast.itmastid and itmast.R=0 " 
					+ " left join billadd " 
					+ Settings.dbNoLockString + " "
					+ " on billmast.billmastid= billadd.billmastid " 
					+ " left join itmast itparent " 
					+ Settings.dbNoLockString + " "
					+ " on itmast.itparentid=itparent.itmastid " 
					+ " WHERE  "
					+ condiString + " and billmast.R=0 and billmast.T=0"
					+" ORDER by billmast.vcno ";
				ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
			}
			return ds;
		}
		
		/// <summary>
		/// 获得商品的列表
		/// </summary>
		/// <returns></returns>
		public DataSet getProductList()
		{
            DataBase db = new DataBase();
			// Reads PipeProduct rather than ItMast, returning Type 2 rows with R and T both 0.
			String sqlString = "SELECT PipeProductId,Name FROM PipeProduct " + Settings.dbNoLockString + " " 
                + " WHERE R = 0 and T = 0 AND Type = 2";
			using (IDbConnection conn = db.GetConnection())
			{
				return db.ExecuteDataset(conn, CommandType.Text, sqlString);
			}
		}

        /// <summary>
        /// 根据商品ID得到此商品是否是批次商品
        /// </summary>
        /// <param name="itMastID"></param>
        /// <returns></returns>
        public int getIsBatch(string itMastID)
        {
            // There is no R, T or Type filter. The scalar's text must parse as an int, and a null
            // scalar returns 0.
            string strSQL = "SELECT IsBatch FROM ItMast " + Settings.dbNoLockString + " " 
                + "  WHERE ItMastId ='" + SqlText(itMastID) + "'";
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                object obj = db.ExecuteScalar(conn, CommandType.Text, strSQL);
                if (obj != null)
                {
                    return int.Parse(obj.ToString());
                }
                else
                {
                    return 0;
                }
            }
        }

        //暂时设置为手动
        private Common.Model.Number replanceNewNo(ItmastDS ds, IDbTransaction tran, DataBase dataBase)
        {
            // Reads LOCID from the first ItMast row and uses it to look up the branch prefix
            // through LocDB.
            DataRow row = ds.Tables["ItMast"].Rows[0];
            //先根据locID取出brpfix
            LocDB locDB = new LocDB();
            string brPfix = locDB.getBrPfix(row["LOCID"].ToString());
            string acNoAuto = string.Empty;
            string vcTypeId = string.Empty;
            string vcTypeIDSub = "";
            string strError=string.Empty;
            Common.Model.Number number;
            NomastDB nomastDB = new NomastDB();
            // The type id, sub type and automatic number string are passed as empty strings,
            // followed by 0 and another empty string. The Number this call returns is passed back
            // to the caller.
            number = nomastDB.newAcNoByManual(vcTypeId, vcTypeIDSub, brPfix, acNoAuto, strError, 0,string.Empty);
            return number;
        }


        /// <summary>
        /// 根据ID或代码，得不到明细，取所有的配置商品
        /// </summary>
        /// <param name="itCodeOrName"></param>
        /// <returns></returns>
        public DataSet getCNItemListByCodeOrItName(string itCodeOrName, out string citCodeORitName)
        {
            // Runs the same three-step search as getListByCodeOrItName against ConsItem, with the
            // same out values and the same fallback to the full list.
            citCodeORitName = string.Empty;
            DataSet ds = new DataSet();
            if (itCodeOrName != string.Empty)
            {
                // 根据名称来搜索
                citCodeORitName = "ITNAME";
                ds = getCNItemListByName(itCodeOrName);
                if (ds.Tables[0].Rows.Count == 0)
                {
                    // 根据代码来搜索
                    ds = getCNItemListByCode(itCodeOrName);
                    citCodeORitName = "CITCODE";
                }
            }
            if (itCodeOrName == string.Empty || ds.Tables[0].Rows.Count == 0)
            {
                // 取所有的 
                ds = getCNItemList(0);
                citCodeORitName = string.Empty;
            }
            return ds;
        }

        /// <summary>
        /// 模糊查询商品列表
        /// </summary>
        /// <param name="paraCode"></param>
        /// <returns></returns>
        private DataSet getCNItemListByCode(string paraCode)
        {
            DataBase db = new DataBase();
            string strSQL;
            using (IDbConnection conn = db.GetConnection())
            {
                DataSet ds;
                // Prefix match on CitCode in ConsItem, so an empty paraCode matches every code.
                strSQL = "SELECT CitCode, ItName, ConsItemID, ItParentId  FROM ConsItem "
                    + Settings.dbNoLockString + " "
                    + " WHERE Type = 2 AND R = 0 AND T = 0 AND CitCode LIKE '" + SqlText(paraCode) + "%'";
                ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
                return ds;
            }
        }

        /// <summary>
        /// 获取配置商品的列表
        /// </summary>
        /// <returns></returns>
        private DataSet getCNItemList(int T)
        {
            DataBase db = new DataBase();
            string sqlString;
            using (IDbConnection conn = db.GetConnection())
            {
                // T is appended as digits, as in getItemList, and the id column here is
                // ConsItemID.
                sqlString = "SELECT ConsItemID,CitCode,ItName,ItParentId FROM ConsItem " + Settings.dbNoLockString + " " 
                    + " WHERE Type=2 AND R=0 AND T= " + T;
                return db.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
        }

        /// <summary>
        /// 根据用户输入的CITCODE（是string类型）来找到ITMASTID和ITNAME
        /// </summary>
        /// <param name="itCodeORName">CITCODE string类型</param>
        /// <returns>ITMASTID和ITNAME集</returns>
        public DataSet getCNIdItemNameByCodeORItname(string itCodeORName)
        {
            DataBase db = new DataBase();
            DataSet ds = new DataSet();
            // Tries an exact code match first, then an exact name match. For empty input no query
            // runs, and the DataSet has no tables.
            string sqlString = "SELECT  ConsItemID, ItName, CitCode FROM ConsItem " 
                + Settings.dbNoLockString + " WHERE (R = 0) AND (T = 0) AND (Type = 2) ";
            using (IDbConnection conn = db.GetConnection())
            {
                if (itCodeORName != string.Empty)
                {
                    ds = db.ExecuteDataset(conn, CommandType.Text, sqlString + " AND CitCode ='" + SqlText(itCodeORName) + "'");
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        ds = db.ExecuteDataset(conn, CommandType.Text, sqlString + " AND ItName = '" + SqlText(itCodeORName) + "'");
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// 根据商品ID得到商品的编码、名称、计价单位等信息
        /// </summary>
        /// <param name="consItemID"></param>
        /// <returns></returns>
        public DataSet getByConsItemID(string consItemID)
        {
            DataBase db = new DataBase();
            DataSet ds;
            string strSQL;
            using (IDbConnection conn = db.GetConnection())
            {
                // Returns every column of ConsItem for one id with R and T both 0.
                strSQL = "SELECT ConsItem.* FROM ConsItem " + Settings.dbNoLockString + " "
                    + " WHERE (R = 0) AND (T = 0) AND "
                    + "  ConsItemId = '" + SqlText(consItemID) + "'";
                ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
                return ds;
            }
        }

        /// <summary>
        /// 模糊查询商品列表
        /// </summary>
        /// <param name="paraName"></param>
        /// <returns></returns>
        private DataSet getCNItemListByName(string paraName)
        {
            DataBase db = new DataBase();
            string strSQL;
            using (IDbConnection conn = db.GetConnection())
            {
                DataSet ds;
                // Prefix match on ItName in ConsItem, so an empty paraName matches every name.
                strSQL = " SELECT ConsItem.CitCode,ConsItem.ItName,ConsItem.ConsItemId,ConsItem.ItParentId FROM ConsItem "
                    + Settings.dbNoLockString + " "
                    + " where ConsItem.type=2  and ConsItem.R=0 and ConsItem.T=0 and ConsItem.ItName like '" + SqlText(paraName) + "%'";
                ds = db.ExecuteDataset(conn, CommandType.Text, strSQL);
                return ds;
            }
        }
    }
}
