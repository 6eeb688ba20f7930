/*
 * Data access for trade bills. The bill header is the single row in the dataset's Billmast table,
 * and post saves it in the caller's transaction. It runs tracking, assigns the bill number for new
 * entries, copies the header's TNO to the ItRefMast, LogMast and GoodsMast rows, checks manual
 * numbers, copies the number onto GoodsMast, AcRefMast and ItRefMast rows, and then writes the
 * dataset. The remaining public methods each create their own DataBase, open a connection in a
 * using block, and run one SQL string built by concatenation, with escapeSql or escapeSqlList
 * applied to single id or list arguments. Condition arguments are inserted unchanged.
 */
using System;
using Common;
using Common.Model;
using System.Data;
using System.Data.SqlClient;

namespace DataAccess
{
    /// <summary>
    /// Stateless: it has no fields, and every method gets its DataBase either from the caller or by
    /// creating a new one.
    /// </summary>
    public class TradeDB
    {
        public TradeDB()
        { }
        /// <summary>
        /// The order of steps matters. BillNo must be set by replanceNewNo before validateNumber
        /// checks it and before updateNewNo copies it to child rows. Any failure, including the
        /// duplicate-number check, is rethrown as DALException with " [Updatefailure]" appended to
        /// the message, so a rejected manual number surfaces as "Duplicate Number [Updatefailure]".
        /// The method returns true or throws; it never returns false.
        /// </summary>
        public bool post(TradeDS ds, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            try
            {
                // Runs against Billmast with key column BillmastId, before numbering. The TNO
                // values copied later are whatever the header row holds after this call.
                dataBase.TrackUpdate(ds, entry, tran, "Billmast", "BillmastId");                
                // Numbers are assigned only for new entries; on edit the stored BillNo, Pfix, Vcno
                // and Sfix are kept but still validated and propagated below.
                if (entry == EntryEnum.New)
                {
                    replanceNewNo(ds, tran, dataBase);
                }
                replanceTranNoToOthers(ds);
                if (!validateNumber(ds, tran, dataBase))
                { throw new Exception("Duplicate Number"); };
                updateNewNo(ds, tran, dataBase);
                // Requires at least one LogMast row. If the table is empty, the index throws, and
                // the exception is wrapped like any other failure.
                ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
                // The final write uses the same transaction, so the numbering and validation work
                // done above commits or rolls back together with the save.
                dataBase.UpdateDataset(ds, entry, tran, "Billmast", "BillmastId");
                return true;
            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Brien
        /// becomes O''Brien. Null stays null.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Treats the value as a list of items separated by ',' and escapes each item while keeping
        /// the separators. For example, a','b'c splits into a and b'c and becomes a','b''c. The
        /// callers wrap the result in (' and ') to form an IN list. Null is returned as null.
        /// </summary>
        private static string escapeSqlList(string value)
        {
            if (value == null)
            {
                return null;
            }
            string[] parts = value.Split(new string[] { "','" }, StringSplitOptions.None);
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = escapeSql(parts[i]);
            }
            return string.Join("','", parts);
        }
        /// <summary>
        /// Each row is checked for Deleted state because reading or writing a deleted DataRow's
        /// current values throws. Deleted rows keep their old TNO.
        /// </summary>
        private void replanceTranNoToOthers(TradeDS ds)
        {

            foreach (DataRow row in ds.Tables["ItRefMast"].Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                {
                    row["TNO"] = ds.Tables["Billmast"].Rows[0]["TNO"];
                }
            }

            foreach (DataRow row in ds.Tables["LogMast"].Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                {
                    row["TNO"] = ds.Tables["Billmast"].Rows[0]["TNO"];
                }
            }
            foreach (DataRow row in ds.Tables["GoodsMast"].Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                {
                    row["TNO"] = ds.Tables["Billmast"].Rows[0]["TNO"];
                }
            }
        }
        /// <summary>
        /// Loads the whole TradeDS for one bill through its own connection, outside any
        /// transaction. FillDatasetByID decides which tables are filled.
        /// </summary>
        public void fillByID(TradeDS ds, string billmastID)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, conn, "BillmastId", billmastID);
            }
        }
        /// <summary>
        /// Looking up "BillMast" finds the Billmast table because DataTable name lookup falls back
        /// to a case-insensitive match when only one table matches.
        /// </summary>
        private void replanceNewNo(TradeDS ds, IDbTransaction tran, DataBase dataBase)
        {

            DataRow row = ds.Tables["BillMast"].Rows[0];

            LocDB prefixDB = new LocDB();
            // Branch prefixes for the location and the section are passed to the number generator
            // as the prefix and suffix sources.
            string pfix = prefixDB.getBrPfix(row["LOCID"].ToString());
            string spfix = prefixDB.getBrPfix(row["SECID"].ToString());
            // NoEntryType "0" means automatic numbering: the generator returns the full number and
            // its parts, and all four columns are overwritten. Any other value keeps the
            // user-entered parts.
            if (row["NoEntryType"].ToString() == "0")
            {
                string strNoMastId = row["NoMastId"].ToString();
                string strLocId = row["LocId"].ToString();
                string strSecId = row["SecId"].ToString();
                // The bill date is read back by parsing the row value's string form, so the number
                // generator sees the bill's own date rather than the current date.
                DateTime dt = DateTime.Parse(row["dt"].ToString());
                NomastDB numastDB = new NomastDB();
                Common.Model.Number number = numastDB.newBillNo(strNoMastId, strLocId, strSecId, pfix, spfix, dt, tran, dataBase);
                row["BillNo"] = number.no;
                row["Pfix"] = number.pPfix;
                row["Vcno"] = number.vcNo;
                row["Sfix"] = number.sPfix;
            }
            else
            {
                // For manual numbers the bill number is the trimmed parts joined together, e.g.
                // Pfix "INV/ ", Vcno "42", Sfix " /A" give "INV/42/A".
                row["BillNo"] = row["Pfix"].ToString().Trim() + row["Vcno"].ToString().Trim() + row["Sfix"].ToString().Trim();
            }
        }
        /// <summary>
        /// Copies the final bill number to the child rows, skipping deleted rows as in
        /// replanceTranNoToOthers. GoodsMast rows receive all four number columns, and AcRefMast
        /// rows receive it as RefNo.
        /// </summary>
        private void updateNewNo(TradeDS ds, IDbTransaction tran, DataBase dataBase)
        {
            for (int i = 0; i < ds.Tables["GoodsMast"].Rows.Count; i++)
            {
                if (ds.Tables["GoodsMast"].Rows[i].RowState != DataRowState.Deleted)
                {
                    ds.Tables["GoodsMast"].Rows[i]["BillNo"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
                    ds.Tables["GoodsMast"].Rows[i]["Pfix"] = ds.Tables["Billmast"].Rows[0]["Pfix"];
                    ds.Tables["GoodsMast"].Rows[i]["Vcno"] = ds.Tables["Billmast"].Rows[0]["Vcno"];
                    ds.Tables["GoodsMast"].Rows[i]["Sfix"] = ds.Tables["Billmast"].Rows[0]["Sfix"];
                }
            }
            if (ds.Tables["AcRefMast"].Rows.Count != 0)
            {
                for (int i = 0; i < ds.Tables["AcRefMast"].Rows.Count; i++)
                {
                    if (ds.Tables["AcRefMast"].Rows[i].RowState != DataRowState.Deleted)
                    {
                        ds.Tables["AcRefMast"].Rows[i]["RefNo"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
                    }
                }
            }
            for (int i = 0; i < ds.Tables["ItRefMast"].Rows.Count; i++)
            {
                if (ds.Tables["ItRefMast"].Rows[i].RowState != DataRowState.Deleted)
                {
                    // An ItRefMast row keeps its own trackno only when RefType is "1" and trackno
                    // is non-empty. For example, RefType "1" with trackno "GRN-5" is left alone,
                    // while RefType "2", or RefType "1" with an empty trackno, gets the bill
                    // number.
                    if (ds.Tables["ItRefMast"].Rows[i]["RefType"].ToString() != "1" || 
                        ds.Tables["ItRefmast"].Rows[i]["trackno"] == System.DBNull.Value || 
                        ds.Tables["ItRefmast"].Rows[i]["trackno"].ToString() == string.Empty || 
                        ds.Tables["ItRefmast"].Rows[i]["trackno"].ToString() == "")
                    {
                        ds.Tables["ItRefMast"].Rows[i]["trackno"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
                    }
                }
            }
        }
        /// <summary>
        /// Only manual numbers are checked; automatically generated ones are treated as correct.
        /// validateMannualNo receives the header row, its table, and the BillNo and Dt column
        /// names, and runs inside the transaction.
        /// </summary>
        private bool validateNumber(TradeDS ds, IDbTransaction tran, DataBase dataBase)
        {
            bool correct = true;
            if (ds.Tables["Billmast"].Rows[0]["NoEntryType"].ToString()!="0")
            {
                NomastDB numDB = new NomastDB();
                correct = numDB.validateMannualNo(ds.Tables["Billmast"].Rows[0], ds.Tables["Billmast"], "BillNo", "Dt", tran, dataBase);
            }
            return correct;
        }
        /// <summary>
        /// The argument is placed unchanged inside IN(...), so the caller must pass a ready SQL
        /// list such as 'id1','id2'. The filter is on EntryRefId, and only rows with R = 0 are
        /// returned.
        /// </summary>
        public DataSet getEntryRefIdListByItRefmastIdList(string itRefMastIdList)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT itRefDetId, EntryRefId, ItRefBaseId, itRefMastId FROM ItRefDet WHERE ItRefDet.R = 0 AND ItRefDet.EntryRefId IN(" + itRefMastIdList + ")";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Counts active ItRefDet rows whose ItRefMastId is in the caller-built list, which is
        /// inserted unchanged like the one above. A null scalar yields 0; otherwise the value is
        /// parsed through its string form.
        /// </summary>
        public int getReccountByItRefMastId(string strItRefMastIdList)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT COUNT(ItRefDet.ItRefMastId) AS totcntRec "
                + " FROM ItRefDet WHERE ItRefDet.R = 0 AND "
                + " ItRefDet.ItRefMastId IN (" + strItRefMastIdList + ")";

            object returnValue;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                returnValue = dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
            }
            if (returnValue != null)
            {
                return int.Parse(returnValue.ToString());
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// dCondi is appended after "WHERE Billmast.R = 0 AND", so it must be a complete SQL
        /// boolean expression. The inner join to Narration leaves out bills with no active
        /// narration row, while missing BillAdd, Account or party account rows give nulls. Results
        /// are newest first by TNO.
        /// </summary>
        public DataSet getTradeListByCondi(string dCondi)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT Billmast.BillmastId, " +
                    "Billmast.BillNo,Billmast.VcNo," +
                    "Billmast.Dt, " +
                    "Billmast.TotDr, " +
                    "partyaccount.Account as PartyAcno, " +
                    "Billmast.SecId," +
                    "Billmast.LocId," +
                    "Billmast.TotCr, Billmast.VcTypeSubId, " +
                    "BillAdd.PartyBillNo, " +
                    "BillAdd.PartyDt, " +
                    "BillAdd.Name, " +
                    "BillAdd.Add1, BillAdd.Add2, BillAdd.Add3, " +
                    "BillAdd.Post, BillAdd.PinCode, BillAdd.TinNo, " +
                    "Account.Account, " +
                    "Account.Pfix, Narration.Narration " +
                    "FROM  Billmast " +
                    "LEFT OUTER JOIN BillAdd ON Billmast.BillmastId = BillAdd.BillmastId AND BillAdd.R=0 LEFT OUTER JOIN  Account ON Billmast.AcmastId = Account.Acmastid " +
                    "INNER JOIN Narration ON Billmast.BillmastId = Narration.BillmastId and Narration.R = 0 " +
                    "left Join acmast partyaccount on billmast.acsubid = partyaccount.acmastid " +
                    "WHERE Billmast.R = 0 "
                    + " AND "
                    + dCondi
                    + " ORDER BY Billmast.TNO DESC";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Returns the voucher type, voucher subtype and mid of one active bill. The table is empty
        /// if the id matches no active bill.
        /// </summary>
        public DataSet getentityproperty(string billmastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT Billmast.VcTypeId, Billmast.VcTypeSubId ,Billmast.mid "
                    + " FROM  Billmast WHERE Billmast.R = 0 AND Billmast.BillmastId ='" + escapeSql(billmastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Unlike getentityproperty, this also requires T = 0. An empty string is returned when the
        /// query yields a null scalar.
        /// </summary>
        public string getMid(string billMastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT mid FROM BillMast "
                + " WHERE (R = 0) AND (T = 0) AND BillMastId = '" + escapeSql(billMastID) + "'";
            object returnValue;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                returnValue = dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
            }
            if (returnValue != null)
            {
                return returnValue.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Lists the item id, name and code for each active detail line of the bill, skipping lines
        /// whose item is inactive.
        /// </summary>
        public DataSet getItemnNoValueListByBillmastId(string billmastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = " SELECT BillDet.ItmastId, "
                + " ItMast.ItName, ItMast.CitCode "
                + "  FROM BillDet "
                + " INNER JOIN ItMast ON BillDet.ItmastId = ItMast.ItMastID "
                + "  WHERE BillDet.R = 0 AND Itmast.R = 0 AND Itmast.T = 0  "
                + " AND BillDet.BillMastId = '" + escapeSql(billmastID) + "'";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Returns the unit of each active detail line of the bill, joined to active Unit rows
        /// only.
        /// </summary>
        public DataSet getUnitListByBillmastId(string billmastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT BillDet.BillDetId,BillDet.UnitId,Unit.UnitName"
                + " FROM BillDet "
                + " INNER JOIN Unit "
                + " ON BillDet.UnitId = Unit.UnitId "
                + " WHERE Unit.T = 0 AND Unit.R = 0 AND BillDet.R = 0 "
                + " AND BillDet.BillmastId ='" + escapeSql(billmastID) + "'";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;

        }
        /// <summary>
        /// The bill is expected to exist as an active row. The date is read by parsing the scalar's
        /// string form, so a null result fails before DateTime.Parse.
        /// </summary>
        public DateTime getBillDt(string billmastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT Dt "
                + " FROM  Billmast WHERE R = 0 AND Billmastid ='" + escapeSql(billmastID) + "'";

            object returnValue;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                returnValue = dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
            }
            return DateTime.Parse(returnValue.ToString());

        }
        /// <summary>
        /// Returns the batch number of each active detail line of the bill, through its ItSub row.
        /// Lines whose ItSub row is inactive drop out.
        /// </summary>
        public DataSet getBatchNoListByBillmastId(string billmastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT BillDet.BillDetId,BillDet.ItSubId,ItSub.BatchNo,BillDet.ItmastId "
                + " FROM BillDet "
                + " INNER JOIN ItSub "
                + " ON BillDet.ItSubId = ItSub.ItSubId "
                + " WHERE ItSub.T = 0 AND ItSub.R = 0 AND BillDet.R = 0 "
                + " AND BillDet.BillmastId ='" + escapeSql(billmastID) + "'";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Returns the sub-account and account name of each active detail line of the bill, plus
        /// its AcHeadId. Only lines whose AcSubId matches an active Acmast row are included.
        /// </summary>
        public DataSet getAcSubNoListByBillmstId(string billmastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = " SELECT "
                + " BillDet.AcSubId, AcMast.Account "
                + " ,BillDet.AcHeadId "
                + " FROM BillDet "
                + " INNER JOIN Acmast ON BillDet.AcSubId = AcMast.AcMastId "
                + " WHERE Acmast.T = 0 AND Acmast.R = 0 AND BillDet.R = 0 "
                + " AND Billdet.BillMastId = '" + escapeSql(billmastID) + "'";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Lists the ids of active AcRefDet rows for one AcRefMast.
        /// </summary>
        public DataSet getAcRefDetListByAcRefMastId(string acRefMastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT AcRefDet.AcRefDetId "
                + " FROM AcRefDet WHERE (AcRefDet.R = 0) AND AcRefDet.AcRefMastid = '" + escapeSql(acRefMastID) + "'";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Returns the orders linked to the bill with their numbers. BillOrder rows are not
        /// filtered on R here.
        /// </summary>
        public DataSet getBillOrderNoByBillmastID(string billmastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT BillOrder.OrderMastId, OrderMast.PartyBillNo, OrderMast.BillNo "
                + " FROM	BillOrder "
                + " INNER JOIN OrderMast ON BillOrder.OrderMastId = OrderMast.OrderMastId "
                + " WHERE BillOrder.BillmastId ='" + escapeSql(billmastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }

            return ds;
        }
        /// <summary>
        /// Returns the goods documents linked to the bill through active BillGoods rows. GoodsAdd
        /// is outer-joined, so PartyBillNo may be null.
        /// </summary>
        public DataSet getBillGRNDNNoByBillmastID(string billmastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT BillGoods.GoodsMastId, GoodsMast.BillNo, GoodsAdd.PartyBillNo "
                + "FROM   BillGoods "
                + " INNER JOIN "
                + " GoodsMast ON BillGoods.GoodsMastId = GoodsMast.GoodsMastId "
                + " LEFT OUTER JOIN "
                + " GoodsAdd ON BillGoods.GoodsMastId = GoodsAdd.GoodsMastId "
                + " WHERE BillGoods.R = 0 AND BillGoods.BillmastId = '" + escapeSql(billmastID) + "'";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }

            return ds;
        }
        /// <summary>
        /// Returns only the id and quantity of each active detail line of the bill.
        /// </summary>
        public DataSet getBillDetListByBillmastID(string billmastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = " SELECT BillDet.BillDetId,BillDet.Qty FROM "
                + " BillDet WHERE (BillDet.R = 0) AND BillDet.BillmastId = '" + escapeSql(billmastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Looks up an active bill by its full number. The scalar is cast straight to string, so
        /// the id column must come back as a string.
        /// </summary>
        public string getByBillNo(string billNo)
        {
            DataBase dataBase = new DataBase();
            string strSql = " SELECT Billmast.BillmastId FROM Billmast "
                         + " WHERE  BillMast.R = 0 AND Billmast.T = 0 AND Billmast.BillNo = '" + escapeSql(billNo) + "'";
            string strBillmastId;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                strBillmastId = (string)dataBase.ExecuteScalar(conn, CommandType.Text, strSql);
            }
            return strBillmastId;
        }
        /// <summary>
        /// billmastID may hold several ids joined by ',', which become one IN list. Although the
        /// joins are LEFT joins, the WHERE clause requires T = 0 and R = 0 on billdet, unit and
        /// itmast, so lines without a matching unit or item are dropped. Rows are ordered by bill,
        /// then line serial number.
        /// </summary>
        public DataSet getBillDetailByID(string billmastID)
        {
            DataBase dataBase = new DataBase();
            DataSet ds = new DataSet();
            string strSql = "select billmast.billmastid,billdet.billdetid,billdet.rate,BillDet.StdRate,billdet.amount,billdet.discount,billdet.disrate,billdet.qty,billdet.sdrate,billdet.sd " +
                ",BillDet.EdRate,BillDet.EdAmount,BillDet.CessRate,BillDet.CessAmt,BillDet.OtherAmt,billdet.TaxRate,billdet.Tax,billdet.remark,itmast.itname,itmast.citcode,unit.unitname " +
                "from billmast " +
                "left join billdet on billmast.billmastid=billdet.billmastid " +
                "left join unit on unit.unitid=billdet.unitid " +
                " left join itmast on billdet.itmastid=itmast.itmastid where billmast.T=0 and billmast.R=0 and billdet.T=0 and billdet.R=0 and unit.T=0 and unit.R=0 and itmast.T=0 and itmast.R=0 and Billmast.BillmastId in ('" + escapeSqlList(billmastID) + "') " +
                "order by billdet.billmastid, billdet.slno " ;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Accepts the same ','-separated list as getBillDetailByID and returns the ids that belong
        /// to bills with R = 0 and T = 0.
        /// </summary>
        public DataSet getByBillMastID(string billMastID)
        {
            DataBase dataBase = new DataBase();
            string strSql = " SELECT Billmast.BillmastId FROM Billmast "
                         + " WHERE  BillMast.R = 0 AND Billmast.T = 0 AND Billmast.billmastid in ('" + escapeSqlList(billMastID) + "')";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Returns at most 20 detail rows, newest bill date first. dCondi is inserted unchanged
        /// right before ORDER BY.
        /// </summary>
        public DataSet showHistory(string dCondi)
        {
            DataBase dataBase = new DataBase();
            string sql = "SELECT TOP 20 billmast.billmastid,BILLMAST.DT,BILLMAST.BILLNO,billdet.qty,billdet.mqty,billdet.tqty,billdet.amount,billdet.discount as discount,billdet.rate,billdet.tax " +
                "from billmast INNER JOIN billdet ON billmast.billmastid = billdet.billmastid AND billdet.r = 0 " +
                " WHERE Billmast.T = 0 AND Billmast.R = 0 " +
                " AND " + dCondi + "ORDER BY billmast.DT DESC ";


            DataSet ds;


            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sql);
            }


            return ds;
        }
        /// <summary>
        /// "#ALL" for location or section skips that filter. strCondi starts as "1=1" so each
        /// addition can begin with AND; for example, L1 and #ALL give "1=1 AND Billmast.LOCID
        /// ='L1'".
        /// </summary>
        public DataSet getTradeTranList(string fromDate, string toDate, string strLocID, string strSecID, string condiString, string orderString)
        {
            DataBase dataBase = new DataBase();
            string strCondi = "1=1";
            if (strLocID != "#ALL")
            {
                strCondi += " AND Billmast.LOCID ='" + escapeSql(strLocID) + "'";
            }
            if (strSecID != "#ALL")
            {
                strCondi += " AND Billmast.SECID ='" + escapeSql(strSecID) + "'";
            }

            // Because every join is an inner join, a line appears only if its bill has an active
            // Account, BillAdd, Narration and NoMast row plus matching ItAll and VoucherBillType
            // rows. GoodsmastId is returned as an empty string. The dates are compared as quoted
            // literals, and results are ordered by subtype, date and number parts.
            string strSql = "SELECT Billmast.BillmastId,'' As GoodsmastId, Billmast.Dt, Billmast.BillNo, Billmast.RefNo, Billmast.VcTypeSubId,Billmast.AcmastId,Billmast.AcSubId, BillDet.ItmastId,BillDet.Rate, BillDet.Amount,BillDet.Qty, BillDet.MQty, BillDet.Tqty, BillDet.PurchQty,BillDet.MPurchQty,BillDet.TPurchQty,BillDet.SalesQty,BillDet.MSalesQty,BillDet.TSalesQty,ItAll.ItName, ItAll.UnitName, Account.Account,Account.Pfix As AcPfix,BillAdd.Name, BillAdd.PartyBillNo, BillAdd.PartyDt,NoMast.Abrv,VoucherBillType.Pfix As VcSubTypePfix,Narration.Narration As Remark "
                + "FROM Billmast "
                + "INNER JOIN BillDet "
                + "ON Billmast.BillmastId = BillDet.BillMastId AND BillDet.R = 0 "
                + "INNER JOIN Account "
                + "ON Billmast.AcmastID = Account.AcMastId AND Account.R = 0 "
                + "INNER JOIN BillAdd "
                + "ON Billmast.BillmastId = BillAdd.BillMastId AND BillAdd.R = 0 "
                + "INNER JOIN Narration "
                + "ON Billmast.BillmastId = Narration.BillmastId AND Narration.R = 0 "
                + "INNER JOIN NoMast "
                + "ON Billmast.NoMastId = NoMast.NoMastId AND Nomast.R = 0 "
                + "INNER JOIN ItAll "
                + "ON BillDet.ItmastId = ItAll.ItMastID "
                + "INNER JOIN VoucherBillType "
                + "ON Billmast.VcTypeSubId = VoucherBillType.VoucherBillTypeId "
                + "WHERE Billmast.T = 0 AND Billmast.R = 0 AND "
                + condiString
                + " AND "
                + strCondi
                + " AND BILLMAST.DT >='" + escapeSql(fromDate)
                + "' AND BILLMAST.DT <='" + escapeSql(toDate)
                + "'ORDER BY BILLMAST.VCTYPESUBID,BILLMAST.DT,BILLMAST.PFIX,BILLMAST.VCNO,BILLMAST.SFIX";


            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Fills the caller's dataset into a table named "xx" with the first row after ordering by
        /// item, newest line date, bill and serial number. condi is inserted unchanged before ORDER
        /// BY.
        /// </summary>
        public void fillLastTran(DataSet ds, string condi)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT  TOP 1 "
                + "Billmast.Dt, Billmast.BillNo, BillDet.Qty, BillDet.MQty, "
                + " BillDet.Tqty,BillDet.Rate,BillDet.Amount,Billmast.BillmastId,Billmast.mid, "
                + "	Account.Account, AcSub.Name ,VoucherBillTypeGrp.Pfix As VcPfix "
                + "FROM Billmast INNER JOIN BillDet ON Billmast.BillmastId = BillDet.BillMastId AND BillDet.R = 0 "
                + " LEFT OUTER JOIN AcSub ON Billmast.AcSubId = AcSub.AcMastId "
                + " LEFT OUTER JOIN Account ON Billmast.AcmastId = Account.AcMastId "
                + " LEFT OUTER JOIN VoucherBillTypeGrp ON Billmast.VctypeId = VoucherBillTypeGrp.VoucherbilltypeId "
                + " WHERE Billmast.R = 0 AND Billmast.T = 0 AND "
                + condi
                + "ORDER BY BillDet.ItMastId,BillDet.Dt DESC,BillDet.BillmastId,BillDet.Slno";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDataset(conn, CommandType.Text, strSql, ds, new string[] { "xx" });
            }
        }
    }
}
