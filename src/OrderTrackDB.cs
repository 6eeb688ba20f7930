/*
 * Lists orders and order-tracking rows that still have a positive BalQty in PendingOrdListView,
 * and reads tracking rows tied to bills through OrdtrackMast and OrdtrackDet. Filters are
 * assembled as SQL text. createCondition composes the voucher type, account, sub-account and item
 * tests shared by getOrdPendingList and getOrdTrackNo. AccountDB.isHasSubAc decides whether an
 * empty sub-account is still added as a test. Single values are quote-escaped before going into
 * literals, escapeSqlList handles the id lists placed in IN clauses, and each public method opens
 * and releases its own connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;
using Common.Model;

namespace DataAccess
{
    public class OrderTrackDB
    {
        public OrderTrackDB()
        {
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted literal. Null returns null.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Escapes a list already joined with the quote-comma-quote separator without breaking
        /// those separators. It splits on the separator, doubles quotes inside each id, then
        /// rejoins. For a','b'c it returns a','b''c, and the caller adds the outer quotes.
        /// </summary>
        private static string escapeSqlList(string value)
        {
            if (value == null)
            {
                return null;
            }
            string[] ids = value.Split(new string[] { "','" }, StringSplitOptions.None);
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = escapeSql(ids[i]);
            }
            return string.Join("','", ids);
        }

        #region OrderNO Dropdown List
        /// <summary>
        /// Lists headers of the voucher type that have at least one view row with BalQty above 0.
        /// An empty acmastId skips both account tests. Arguments are compared with string.Empty, so
        /// a null counts as present and tests against ''.
        /// </summary>
        public DataSet getOrdNoPendingList(string vcTypeId, string acmastId, string acsubId)
        {
            string sqlString;
            DataBase dataBase = new DataBase();

            string condition = "OrderMast.VcTypeId ='" + escapeSql(vcTypeId) + "'";
            if (acmastId != string.Empty)
            {
                condition = condition + " AND OrderMast.AcmastId ='" + escapeSql(acmastId) + "'";
                // With an account but no sub-account, AcSubId = '' is added only when isHasSubAc
                // is true for that account. Otherwise the sub-account is not tested at all.
                if (acsubId == string.Empty)
                {
                    AccountDB accDB = new AccountDB();
                    if (accDB.isHasSubAc(acmastId))
                    {
                        condition = condition + " AND OrderMast.AcSubId ='" + escapeSql(acsubId) + "'";
                    }
                }
                else
                {
                    condition = condition + " AND OrderMast.AcSubId ='" + escapeSql(acsubId) + "'";
                }
            }

            sqlString = "SELECT OrderMast.OrderMastId,OrderMast.BillNo,OrderMast.PartyBillNo " +
            " FROM OrderMast WHERE " + condition +

            " AND EXISTS (SELECT PendingOrdListView.* FROM  PendingOrdListView " +
            "WHERE OrderMast.OrderMastId = PendingOrdListView.OrderMastId  AND PendingOrdListView.BalQty > 0)";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }
        #endregion OrderNoDDList

        /// <summary>
        /// Returns pending lines with positive balance plus item name, code, unit name and batch
        /// number. Unit and batch use outer joins, so lines without them come back with nulls. A
        /// line with no live Item row is dropped.
        /// </summary>
        public DataSet getOrdPendingList(string vctypeID, string orderMastIDlist, string acmastID, string acSubID, string itMastID)
        {
            DataBase dataBase = new DataBase();

            // An empty order id means createCondition adds no single-order test; the id list below
            // filters orders instead.
            string condition = createCondition(vctypeID, string.Empty, acmastID, acSubID, itMastID);


            // The list is expected without outer quotes, such as a','b, which becomes IN
            // ('a','b').
            if (orderMastIDlist != string.Empty)
            {
                condition = condition + " AND pendingOrdlistview.OrderMastId IN ('" + escapeSqlList(orderMastIDlist) + "')";
            }

            DataSet ds;
            string sqlString = "SELECT PendingOrdListView.OrdtrackMastId, PendingOrdListView.OrderMastId, " +
                "PendingOrdListView.BalQty,PendingOrdListView.itmastid, PendingOrdListView.unitIdtoCovert, " +
                "PendingOrdListView.ItBatchMastId, PendingOrdListView.TrackNo, PendingOrdListView.PartyBillNo," +
                " Item.ItName, Item.CitCode , Unit.UnitName , ItBatchMast.BatchNo FROM PendingOrdListView" +
                " INNER JOIN Item ON PendingOrdListView.itmastid = Item.ItMastID AND Item.R=0" +
                " LEFT OUTER JOIN Unit ON PendingOrdListView.UnitIdtoCovert = Unit.UnitId AND Unit.R = 0" +
                " LEFT OUTER JOIN ItBatchmast ON PendingOrdListView.ItBatchMastId = ItBatchMast.ItBatchMastId AND ItBatchMast.R = 0" +
                " WHERE PendingOrdListView.BalQty > 0 AND " + condition;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }

        /// <summary>
        /// Uses the same filters as getOrdPendingList but returns only the tracking id, track
        /// number, party bill number and balance, without joins. The order list is appended after
        /// the shared condition.
        /// </summary>
        public DataSet getOrdTrackNo(string vcTypeID, string acmastID, string acSubID, string itMastID, string orderMastIDList)
        {
            DataBase dataBase = new DataBase();
            string condition = createCondition(vcTypeID, string.Empty, acmastID, acSubID, itMastID);
            string sqlString = "SELECT pendingOrdlistview.OrdTrackMastId,pendingOrdlistview.trackno,pendingOrdlistview.partybillno, pendingOrdlistview.balqty" +
            " FROM pendingOrdlistview WHERE balqty > 0 AND " + condition;

            if (orderMastIDList != string.Empty)
            {
                sqlString = sqlString + " AND pendingOrdlistview.OrderMastId IN ('" + escapeSqlList(orderMastIDList) + "')";
            }

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }
        /// <summary>
        /// Returns the tracking master id, party bill number and track number for each tracking
        /// detail of one bill detail. Neither table is filtered on R or T.
        /// </summary>
        public DataSet getOrdTrackNoByBillDetId(string billDetID)
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT OrdtrackDet.ordTrackMastId,OrdtrackMast.PartyBillNo,OrdtrackMast.TrackNo " +
                " FROM OrdtrackDet INNER JOIN OrdtrackMast ON OrdtrackDet.ordTrackMastId = OrdtrackMast.OrdtrackMastId " +
                " WHERE OrdtrackDet.BilldetId ='" + escapeSql(billDetID) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;

        }

        #region getByCondi
        /// <summary>
        /// dCondi is the whole WHERE clause, so it must be non-empty SQL. No BalQty or R filter is
        /// added.
        /// </summary>
        public DataSet getByCondi(string dCondi)
        {
            DataBase dataBase = new DataBase();

            string sqlString = "SELECT PendingOrdListView.OrdtrackMastId,PendingOrdListView.BalQty,PendingOrdListView.unitIdtoCovert,PendingOrdListView.ItBatchMastId" +
                " FROM PendingOrdListView  WHERE " + dCondi;

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }
        #endregion getByCondi
        #region getByBillMastID
        /// <summary>
        /// Returns the tracking id, bill detail and quantity for each tracking detail of one bill,
        /// with only R = 0 filtered.
        /// </summary>
        public DataSet getByBillMastID(string billmastID)
        {
            DataBase dataBase = new DataBase();
            string sqlString = " SELECT OrdtrackDet.ordTrackMastId, OrdtrackDet.BilldetId, OrdtrackDet.Qty " +
            " FROM OrdtrackDet WHERE (OrdtrackDet.R = 0) AND OrdtrackDet.BillMastId = '" + escapeSql(billmastID) + "'";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }
        #endregion getByBillMastID
        #region getByOrderTrackMastID
        /// <summary>
        /// Returns the account, sub-account, unit and batch ids of one tracking master with R = 0.
        /// </summary>
        public DataSet getByOrderTrackMastID(string ordTrackMastID)
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT OrdtrackMast.acmastid,OrdtrackMast.AcSubId, OrdtrackMast.UnitId,OrdtrackMast.ItBatchMastId" +
                " FROM OrdtrackMast WHERE (OrdtrackMast.R = 0) AND OrdtrackMast.OrdtrackMastId = '" + escapeSql(ordTrackMastID) + "'";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }
        #endregion getByOrderTrackMastID

        #region CreateConditionByCriteria
        /// <summary>
        /// Builds the shared WHERE fragment for PendingOrdListView. The voucher type test is always
        /// present, and each other non-empty argument adds an equality test. For V1, no order,
        /// account A1 with sub-accounts, no sub-account and item I1, it yields VcTypeId ='V1' AND
        /// AcmastId ='A1' AND AcSubId ='' AND ItmastId ='I1'.
        /// </summary>
        private string createCondition(string vctypeID, string orderMastID, string acmastID, string acSubID, string itMastID)
        {
            DataBase dataBase = new DataBase();

            string condition = "PendingOrdListView.VcTypeId ='" + escapeSql(vctypeID) + "'";
            // Tests compare with string.Empty, so null arguments count as present and add
            // comparisons with ''.
            if (orderMastID != string.Empty)
            {
                condition = condition + " AND PendingOrdListView.OrderMastId ='" + escapeSql(orderMastID) + "'";
            }
            if (acmastID != string.Empty)
            {
                condition = condition + " AND PendingOrdListView.AcmastId ='" + escapeSql(acmastID) + "'";
                // The sub-account rule matches getOrdNoPendingList: an empty sub-account is tested
                // only when the account has sub-accounts.
                if (acSubID == string.Empty)
                {
                    AccountDB accDB = new AccountDB();
                    if (accDB.isHasSubAc(acmastID))
                    {
                        condition = condition + " AND PendingOrdListView.AcSubId ='" + escapeSql(acSubID) + "'";
                    }
                }
                else
                {
                    condition = condition + " AND PendingOrdListView.AcSubId ='" + escapeSql(acSubID) + "'";
                }
            }
            if (itMastID != string.Empty)
            {
                condition = condition + " AND PendingOrdListView.ItmastId ='" + escapeSql(itMastID) + "'";
            }

            return condition;
        }
        #endregion CreateConditionByCriteria
    }
}
