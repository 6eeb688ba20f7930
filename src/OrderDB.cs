/*
 * Saves orders held in an OrderDS and reads order headers and lines from OrderMast, OrderDet and
 * joined item, unit and batch tables. For a new order, post first writes a tno from
 * TranDB.getTranNo and then prepares the dataset. Inside one ReadCommitted transaction it then
 * tracks the update, assigns the bill number, copies that bill number into every live OrdtrackMast
 * row and the log description, and writes the dataset. The read methods each open their own
 * connection. Quoted ids go through escapeSql, while getByCondi and getReccountByOrderTrackMastId
 * splice caller text in unquoted.
 */
using System;
using System.Data;
using Common;
using Common.Model;

namespace DataAccess
{
    public class OrderDB
    {
        public OrderDB()
        {
        }

        /// <summary>
        /// Doubles single quotes so a value fits in a quoted SQL literal, as a'b becomes a''b. Null
        /// stays null and concatenates as nothing.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region Add/Update Ord
        /// <summary>
        /// Returns true after commit; otherwise it throws a DALException with a fixed message, the
        /// cause as inner exception, and the dataset.
        /// </summary>
        public bool post(OrderDS ds, EntryEnum entry)
        {
            DataBase dataBase;
            IDbTransaction tran;
            try
            {
                dataBase = new DataBase();
                // For a new order, tno is written to the header row before preparation and before
                // any transaction exists.
                if (entry == EntryEnum.New)
                {
                    replanceTranNo(ds);
                }
                dataBase.prepareDsForUpdation(ds, "OrderMast", entry);
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dataBase.TrackUpdate(ds, entry, tran, "OrderMast", "OrderMastId");
                    // Bill numbering runs after TrackUpdate and receives the same transaction and
                    // DataBase instance, so it takes part in the open transaction.
                    if (entry == EntryEnum.New)
                    {
                        replanceNewNo(ds, tran, dataBase);
                    }
                    // Every tracking row that is not deleted gets the header's final BillNo as its
                    // TrackNo. Deleted rows are skipped because writing a field of a deleted
                    // DataRow throws.
                    foreach (DataRow dr in ds.Tables["OrdtrackMast"].Rows)
                    {
                        if (dr.RowState != DataRowState.Deleted)
                        {
                            dr["TrackNo"] = ds.Tables["OrderMast"].Rows[0]["BillNo"];
                        }
                    }

                    // The log row is optional here, unlike the other post methods, which write
                    // LogMast row 0 unconditionally.
                    if (ds.Tables["LogMast"].Rows.Count > 0)
                    {
                        ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["OrderMast"].Rows[0]["BillNo"];
                    }
                    // Runs after the BillNo, TrackNo and LogDesc values are set, so the write
                    // includes them.
                    dataBase.UpdateDataset(ds, entry, tran, "OrderMast", "OrderMastId");
                    tran.Commit();//commint transaction
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException("Updataion failure", ex, ds);
            }

        }

        /// <summary>
        /// Writes the number from TranDB.getTranNo into tno on the first OrderMast row. The dataset
        /// must already hold a header row.
        /// </summary>
        private void replanceTranNo(OrderDS ds)
        {
            string tNo = TranDB.getTranNo();
            DataRow dr = ds.Tables["OrderMast"].Rows[0];
            dr["tno"] = tNo;
        }

        /// <summary>
        /// Sets BillNo on the first OrderMast row of a new order. Both branch prefixes are looked
        /// up first, whatever the entry type, and those LocDB calls are not given tran.
        /// </summary>
        private void replanceNewNo(OrderDS ds, IDbTransaction tran, DataBase dataBase)
        {
            DataRow dr = ds.Tables["OrderMast"].Rows[0];
            LocDB locDB = new LocDB();
            string locBrPfix = locDB.getBrPfix(dr["LOCID"].ToString());
            string secBrPfix = locDB.getBrPfix(dr["SECID"].ToString());

            // NoEntryType "0" takes BillNo, Pfix, Vcno and Sfix from NomastDB.newBillNo for the
            // row's NoMastId, location, section, date and both prefixes. Any other value builds
            // BillNo from parts already on the row.
            if (dr["NoEntryType"].ToString() == "0")
            {

                string nomasID = dr["NoMastId"].ToString();
                string locID = dr["LocId"].ToString();
                string secID = dr["SecId"].ToString();
                // DateTime.Parse reads the text of dt under the current culture. A DBNull dt gives
                // empty text and throws.
                DateTime date = DateTime.Parse(dr["dt"].ToString());

                NomastDB nomastDB = new NomastDB();
                Number num = nomastDB.newBillNo(nomasID, locID, secID, locBrPfix, secBrPfix, date, tran, dataBase);
                dr["BillNo"] = num.no;
                dr["Pfix"] = num.pPfix;
                dr["Vcno"] = num.vcNo;
                dr["Sfix"] = num.sPfix;
            }
            else
            {
                // Trims each part and joins them, so Pfix "A ", Vcno " 12" and Sfix "" give BillNo
                // A12.
                dr["BillNo"] = dr["Pfix"].ToString().Trim() + dr["Vcno"].ToString().Trim() + dr["Sfix"].ToString().Trim();
            }

        }
        #endregion Add/Update Ord

        #region fillbyid
        /// <summary>
        /// Loads the dataset for one order through FillDatasetByID, using OrderMastId as the key
        /// column name.
        /// </summary>
        public void fillByID(OrderDS ds, string orderMastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, conn, "OrderMastId", orderMastId);
            }
        }
        #endregion fillbyid

        #region getItemnNoValueListByOrderMastId
        /// <summary>
        /// Returns item id, name and CitCode for the order's lines. A line is dropped when R or T
        /// is nonzero on either OrderDet or ItMast.
        /// </summary>
        public DataSet getItemnNoValueListByOrderMastId(string orderMastId)
        {
            DataBase dataBase = new DataBase();
            string sql = " SELECT OrderDet.ItmastId, ItMast.ItName, ItMast.CitCode " +
            " FROM OrderDet INNER JOIN ItMast ON OrderDet.ItmastId = ItMast.ItMastID " +
            " WHERE OrderDet.R = 0 AND OrderDet.T = 0 AND ItMast.T = 0 AND ItMast.R = 0 " +
            " AND OrderDet.OrderMastId = '" + escapeSql(orderMastId) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }
        #endregion getItemnNoValueListByOrderMastId

        #region getByCondi
        /// <summary>
        /// T is formatted into the SQL as an integer, and dCondi is appended after AND as a raw
        /// predicate that must not be empty. Rows are sorted by tno, highest first.
        /// </summary>
        public DataSet getByCondi(string dCondi, int T)
        {
            DataBase dataBase = new DataBase();

            string sqlString = "SELECT OrderMast.OrderMastId, OrderMast.BillNo, OrderMast.Dt" +
                " FROM OrderMast  WHERE OrderMast.R = 0 AND OrderMast.T = " + T + " AND " + dCondi + " ORDER BY OrderMast.tno DESC ";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }
        #endregion getByCondi

        #region getReccountByOrderTrackMastId
        /// <summary>
        /// The list goes inside IN ( ) exactly as given, so the caller supplies quoted,
        /// comma-separated ids such as 'a','b'. COUNT without GROUP BY returns one row, whose text
        /// int.Parse reads.
        /// </summary>
        public int getReccountByOrderTrackMastId(string strOrdTrackMastIdList)
        {
            DataBase dataBase = new DataBase();
            string sql = "SELECT COUNT(OrdtrackDet.ordTrackMastId) AS totcntRec  FROM OrdtrackDet WHERE OrdtrackDet.T = 0 AND OrdtrackDet.R = 0 AND  OrdtrackDet.ordTrackMastId IN (" + strOrdTrackMastIdList + ")";
            object obj;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(conn, CommandType.Text, sql);
            }
            return int.Parse(obj.ToString());
        }
        #endregion getReccountByOrderTrackMastId

        #region getUnitListByOrderMastId

        /// <summary>
        /// Returns each line's unit name. The inner join drops lines whose Unit row has R or T set,
        /// and on OrderDet only T is tested.
        /// </summary>
        public DataSet getUnitListByOrderMastId(string orderMastID)
        {
            DataBase dataBase = new DataBase();
            string sql = "SELECT OrderDet.OrderDetId,OrderDet.UnitId,Unit.UnitName FROM OrderDet" +
            " INNER JOIN Unit  ON OrderDet.UnitId = Unit.UnitId" +
            " WHERE Unit.T = 0 AND Unit.R = 0 AND OrderDet.T = 0 " +
            " AND OrderDet.OrdermastId ='" + escapeSql(orderMastID) + "'";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }

        #endregion getUnitListByOrderMastId

        #region getGodownListByOrderMastId
        /// <summary>
        /// Same shape as the unit list, but joins ItSub to return each line's BatchNo.
        /// </summary>
        public DataSet getBatchNoListByOrderMastId(string orderMastID)
        {
            DataBase dataBase = new DataBase();
            string sql = "SELECT OrderDet.OrderDetId, OrderDet.ItSubId,ItSub.BatchNo FROM OrderDet" +
            " INNER JOIN ItSub  ON OrderDet.ItSubId = ItSub.ItSubId" +
            " WHERE ItSub.T = 0 AND ItSub.R = 0 AND OrderDet.T = 0 " +
            " AND OrderDet.OrdermastId ='" + escapeSql(orderMastID) + "'";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sql);
            }
            return ds;
        }

        #endregion getGodownListByOrderMastId

        #region getentityproperty
        /// <summary>
        /// Returns VcTypeId, VcTypeSubId, PrdTypeId and mid for one header, and only when both its
        /// R and T are 0.
        /// </summary>
        public DataSet getentityproperty(string orderMastID)
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT OrderMast.VcTypeId, OrderMast.VcTypeSubId, OrderMast.PrdTypeId, OrderMast.mid" +
            " FROM OrderMast WHERE (OrderMast.R = 0) AND (OrderMast.T = 0) AND OrderMast.OrderMastId ='" + escapeSql(orderMastID) + "'";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }
        #endregion getentityproperty

        #region getByBillNo
        /// <summary>
        /// Returns the OrderMastId whose BillNo matches among rows with R and T zero, or null for a
        /// null scalar. If bill numbers repeat, the first row the server returns wins.
        /// </summary>
        public string getByBillNo(string billNo)
        {
            DataBase dataBase = new DataBase();
            string oldOrderMastID;
            string sqlString = " SELECT Ordermast.OrdermastId FROM Ordermast " +
                               " WHERE  OrderMast.R = 0 AND OrderMast.T = 0 AND OrderMast.BillNo = '" + escapeSql(billNo) + "'";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                oldOrderMastID = (string)dataBase.ExecuteScalar(conn, CommandType.Text, sqlString);
            }
            return oldOrderMastID;
        }

        #endregion getByBillNo
    }
}
