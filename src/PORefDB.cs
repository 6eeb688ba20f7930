/*
 * Queries PO reference data from PORefDet, PORefTrack and PendingPO, joined with PORefMast, Rack,
 * VoucherBillTypeGrp and StockBook, and returns DataSets through the shared DataBase helper. Each
 * public method builds SQL by concatenation, passing caller strings through escape, or escapeList
 * for comma lists, before quoting them. It then opens a connection, runs ExecuteDataset and
 * disposes the connection in a finally block. getPOTrackNo takes its WHERE filters from
 * createCondition, which adds clauses only for non-empty arguments and asks AccountDB whether an
 * account has sub-accounts.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{

    public class PORefDB
	{

        public PORefDB()
		{
		}

        /// <summary>
        /// Doubles single quotes so a value fits inside a quoted SQL literal; null stays null.
        /// </summary>
        private static string escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated list into the inside of a SQL IN list: each item is trimmed of
        /// spaces and surrounding single quotes, escaped, and joined with ','. For example "A,
        /// 'B',C" becomes A','B','C, which the caller wraps as ('A','B','C'). Returns null for null
        /// input.
        /// </summary>
        private static string escapeList(string list)
        {
            if (list == null)
                return null;
            string[] items = list.Split(',');
            for (int i = 0; i < items.Length; i++)
                items[i] = escape(items[i].Trim().Trim('\''));
            return string.Join("','", items);
        }

        /// <summary>
        /// Lists references for one PO detail line and item where both PORefDet and PORefMast rows
        /// have R = 0. The LEFT joins keep rows whose rack or voucher type has no match, leaving
        /// RackName or VcPfix NULL; a Rack row with R other than 0 also yields a NULL RackName.
        /// </summary>
        public DataSet getPORefListByPODetId(string poDetID, string itmastID)
        {
            DataBase dbase = new DataBase(); 
            string SqlText = @"SELECT  PoRefDet.EntryRefId, PORefMast.trackNo, PoRefMast.PartyBillNo, PoRefDet.PoRefBaseId, " +
                                       " PORefDet.RackId,PoRefDet.dt,Rack.Name As RackName,VoucherBillTypeGrp.Pfix AS VcPfix " +
                                       " FROM PoRefDet  " + Common.Settings.dbNoLockString + "  INNER JOIN PORefMast " + Common.Settings.dbNoLockString +
                                       "  ON PORefDet.EntryRefId = PORefMast.PORefMastId"+ 
                                       " LEFT OUTER JOIN Rack   " + Common.Settings.dbNoLockString +" ON PORefDet.RackId = Rack.rackId AND Rack.R = 0" +
                                       " LEFT OUTER JOIN VoucherBillTypeGrp  " + Common.Settings.dbNoLockString +
                                       "  ON PORefMast.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId" +
                                       " WHERE PORefDet.R = 0 AND PoRefMast.R = 0 AND PORefDet.PODetId = '" + escape(poDetID) + "'" +
                                       " AND PoRefDet.ItmastId = '" + escape(itmastID) + "'";
            
            IDbConnection conn = dbase.GetConnection();
            try
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, SqlText);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }
        
        /// <summary>
        /// Reads PORefTrack instead of PORefDet; this query adds no dbNoLockString, filters R only
        /// on PORefTrack, and joins Rack without an R test.
        /// </summary>
        public DataSet getPOTrackNoByPODetId(string PODetID, string itMastID)
        {
            DataBase dbase = new DataBase(); 
            string query = "SELECT POREfTrack.poRefMastId,PORefTrack.poRefBaseId,PORefTrack.RackId,poRefMast.PartyBillNo,poRefMast.TrackNo,poRefMast.Dt, Rack.name AS rackname,VoucherBillTypeGrp.Pfix AS VcPfix FROM PORefTrack INNER JOIN poRefMast ON PORefTrack.poRefMastId = poRefMast.PoRefMastId LEFT OUTER JOIN Rack ON PORefTrack.RackId = Rack.RackId LEFT OUTER JOIN VoucherBillTypeGrp ON PORefTrack.VctypeId = VoucherBillTypeGrp.VoucherBillTypeId WHERE PORefTrack.R = 0 AND PORefTrack.podetId ='" + escape(PODetID) + "' AND PORefTrack.ItmastID = '" + escape(itMastID) + "'";
            
            IDbConnection conn = dbase.GetConnection();
            try
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, query);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }
        
        /// <summary>
        /// Same query as the two-argument overload plus a PoRefDet.flag filter; flag is an int, so
        /// it is concatenated without quotes or escaping.
        /// </summary>
        public DataSet getPORefListByPODetId(string poDetID, string itmastID, int flag)
        {
            DataBase dbase = new DataBase(); 
            string SqlText = @"SELECT  poRefDet.EntryRefId, PORefMast.trackNo, PoRefMast.PartyBillNo, PORefDet.PORefBaseId," +
                                       " PORefDet.RackId,PoRefDet.dt,Rack.Name As RackName,VoucherBillTypeGrp.Pfix AS VcPfix" +
                                       " FROM PORefDet  " + Settings.dbNoLockString + "  INNER JOIN PORefMast " + Settings.dbNoLockString +
					                   "  ON PORefDet.EntryRefId = PoRefMast.PoRefMastId"+ 
                                       " LEFT OUTER JOIN Rack " + Settings.dbNoLockString +
                                       "  ON PORefDet.RackId = Rack.rackId AND Rack.R = 0" +
                                       " LEFT OUTER JOIN VoucherBillTypeGrp  " + Settings.dbNoLockString +
                                       " ON PORefMast.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId" +
                                       " WHERE PORefDet.R = 0 AND PORefMast.R = 0" +
                                       " AND PORefDet.PODetId = '" + escape(poDetID) + "'" +
                                       " AND PORefDet.ItmastId = '" + escape(itmastID) + "'" +
                                       " AND PoRefDet.flag = " + flag;

            IDbConnection conn = dbase.GetConnection();
            try
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, SqlText);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }
        
        /// <summary>
        /// Groups PendingPO rows by reference, tracking, stock-book and account columns, summing
        /// balqty, balmqty and baltqty per group, filtered by location, section and the
        /// createCondition clauses. createCondition gets an empty poMastId, so PO filtering comes
        /// only from POMastIDList.
        /// </summary>
        public DataSet getPOTrackNo(string vcTypeID, string acmastID, string acSubID, string itMastID, string locID, string secID, string POMastIDList)
        {
            DataBase dbase = new DataBase(); 
            string condition = createCondition("PendingPO", vcTypeID, string.Empty, acmastID,
                                    acSubID, itMastID);
            
            ItmastDB itmast = new ItmastDB();
            itmast.getStockCount(itMastID);

            string SqlText = "SELECT PendingPO.porefmastid, PendingPO.trackno, PendingPO.partybillno, SUM(PendingPO.balqty) As BalQty," +
                             "SUM(PendingPO.balmqty) AS BalMqty,SUM(PendingPO.baltqty) AS BalTqty, PendingPO.dt, StockBook.name As stockbookName," +
                             " PendingPO.stockbookid, PendingPO.porefbaseid,PendingPO.acmastid,PendingPO.acsubid, PendingPO.VcPfix " +
                             " FROM PendingPO "+ Common.Settings.dbNoLockString +
                             "  LEFT OUTER JOIN StockBook " + Common.Settings.dbNoLockString +
                             "  ON PendingPO.stockbookid = StockBook.StockBookId " +
                             " WHERE PendingPO.locId = '" + escape(locID) + "' AND PendingPO.SecId ='" + escape(secID) + "' AND " +
                             condition;
             // An empty POMastIDList adds no PO filter; otherwise the escaped list becomes an IN
             // clause.
             if (POMastIDList != string.Empty)
                 SqlText = SqlText + " AND PendingPO.POMastId IN ('" + escapeList(POMastIDList) + "')";

             // Every non-aggregated SELECT column, including StockBook.name from the joined table,
             // must appear in this GROUP BY for SQL to accept the SUMs.
             SqlText = SqlText + " GROUP BY PendingPO.porefmastid,PendingPO.trackno,PendingPO.partybillno, PendingPO.dt, StockBook.name, PendingPO.stockbookid, PendingPO.porefbaseid,PendingPO.acmastid,PendingPO.acsubid, PendingPO.VcPfix ";
           
            IDbConnection conn = dbase.GetConnection();
            try
            {
                return dbase.ExecuteDataset(conn, CommandType.Text, SqlText);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
        }

        /// <summary>
        /// Always begins with the VcTypeId test, then appends one AND clause, prefixed with
        /// tableName, for each filter argument that is not string.Empty.
        /// </summary>
        private string createCondition(string tableName, string vctypeID, string poMastId,
            string acmastID, string acSubID, string itMastID)
        {
            DataBase dbase = new DataBase(); 
            string condition = tableName + ".VcTypeId ='" + escape(vctypeID) + "'";
            
            if (poMastId != string.Empty)
                condition = condition + " AND " + tableName + ".poMastId ='" + escape(poMastId) + "'";

            if (acmastID != string.Empty)
            {
                condition = condition + " AND " + tableName + ".AcmastId ='" + escape(acmastID) + "'";
                
                // With no sub-account ID, the AcSubId clause is added only when AccountDB reports
                // sub-accounts for the account, and it then matches an empty AcSubId; a given
                // acSubID is always added. Both cases sit inside the acmastID branch, so acSubID
                // is ignored when acmastID is empty.
                if (acSubID == string.Empty)
                {
                    AccountDB account = new AccountDB();
                    if (account.isHasSubAc(acmastID))
                        condition = condition + " AND " + tableName + ".AcSubId ='" + escape(acSubID) + "'";
                }
                else
                    condition = condition + " AND " + tableName + ".AcSubId ='" + escape(acSubID) + "'";
            }

            if (itMastID != string.Empty)
                condition = condition + " AND " + tableName + ".ItmastId ='" + escape(itMastID) + "'";
            
            return condition;
        }
    }
}
