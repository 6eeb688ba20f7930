/*
 * Builds SQL text for pending goods-receipt and goods-track queries, runs each through a new
 * DataBase helper, and returns the result as a DataSet. Filters arrive as strings and are spliced
 * into the command. Single values go through escape and lists through escapeList, which double
 * single quotes; methods that take a ready-made condition insert it as given. createCondition
 * builds the shared voucher-type, account and item filters for PendingGrn queries, and asks
 * AccountDB whether a sub-account filter applies. Each query opens its connection in a using
 * block, so the connection is closed before the DataSet is returned, and no state is shared
 * between calls.
 */
#region NameSpaces 
using System;
using System.Data;

#endregion

namespace DataAccess
{
    public class GoodsTrackDB
    {
        #region Constructor

        public GoodsTrackDB()
        {

        }
        #endregion

        #region Methods for GrnDn

        /// <summary>
        /// Lists bills that still have pending receipt lines for one voucher type, skipping each
        /// optional filter when it is null or empty. If an account is given without a sub-account,
        /// the sub-account filter is still added when AccountDB reports that the account has
        /// sub-accounts. escape passes a null sub-account through, and string concatenation turns
        /// it into an empty literal, so the filter compares AcSubId with ''.
        /// </summary>
        public DataSet getGrnDnNoPendingList(string vcTypeId, string acmastId, string acsubId, string locID, string secID)
        {
            string condi = "GoodsMast.VcTypeId ='" + escape(vcTypeId) + "'";

            if (acmastId != null && acmastId != string.Empty)
            {
                condi += " AND GoodsMast.AcmastId ='" + escape(acmastId) + "'";

                if (acsubId == null || acsubId == string.Empty)
                {
                    AccountDB accounts = new AccountDB();

                    if (accounts.isHasSubAc(acmastId))
                    {
                        condi += " AND GoodsMast.AcSubId  ='" + escape(acsubId) + "'";
                    }
                }
                else
                {
                    condi += " AND GoodsMast.AcSubId  ='" + escape(acsubId) + "'";
                }
            }
            if (locID != null && locID != string.Empty)
            {
                condi += " AND Goodsmast.LocId ='" + escape(locID) + "'";
            }

            if (secID != null && secID != string.Empty)
            {
                condi += " AND GoodsMast.SecId ='" + escape(secID) + "'";
            }


            // DISTINCT removes duplicate rows the joins can produce. The outer join keeps bills
            // that have no GoodsAdd row with R and T both zero, and leaves PartyBillNo null for
            // them.
            string str = "SELECT DISTINCT GoodsMast.GoodsMastId,GoodsMast.BillNo,GoodsAdd.PartyBillNo,GoodsMast.Dt FROM pendingGrn inner join GoodsMast on pendingGrn.Goodsmastid=goodsmast.goodsmastid  LEFT OUTER JOIN GoodsAdd ON GoodsMast.GoodsMastId = GoodsAdd.GoodsMastId and goodsadd.r=0 and goodsadd.t = 0 WHERE " + condi;

            DataBase db = new
            DataBase();

            // Returning from inside the using block still disposes the connection; the DataSet is
            // already filled by then and stays usable.
            using (IDbConnection connection = db.GetConnection())
            {
                DataSet dS = db.ExecuteDataset(connection, CommandType.Text, str);
                return dS;

            }

        }


        /// <summary>
        /// Returns pending receipt lines for a voucher type, optionally narrowed by account, item
        /// and a list of bills. goodsMastIDlist is expected as ids joined by ',' without the outer
        /// quotes, so 12','15 becomes IN ('12','15'). An empty string skips the bill filter.
        /// </summary>
        public DataSet getGRNDNPendingList(string vctypeID, string goodsMastIDlist, string acmastID, string acSubID, string itMastID)
        {
            DataBase db = new DataBase();
             string condi = createCondition("PendingGrn", vctypeID, string.Empty, acmastID, acSubID, itMastID);

             if (goodsMastIDlist != string.Empty)
             {
                 condi += " AND PendingGrn.GoodsMastId IN ('" + escapeList(goodsMastIDlist) + "')";
             }

             // Each group is one reference, bill, item, batch and tax-rate combination. Its three
             // balance columns are summed, its rate is averaged, and its highest slno both labels
             // the row and sets the output order.
             string strCmd = "SELECT PendingGrn.ItRefMastId,PendingGrn.ItRefBaseId,PendingGrn.GoodsMastId, SUM(PendingGrn.BalQty) As Balqty,SUM(PendingGrn.BalMQty) AS BalMQty,  SUM(PendingGrn.BalTQty) As BalTqty, AVG(PendingGrn.AvgRate) As AvgRate,PendingGrn.itmastid, PendingGrn.TrackNo, PendingGrn.PartyBillNo,PendingGrn.ItSubId,PendingGrn.StockBookId,  PendingGrn.AcmastId,PendingGrn.AcSubId,PendingGrn.TradeCode, PendingGrn.LocId,MAX(PendingGrn.slno) AS Slno, PendingGrn.Itname,PendingGrn.CitCode,PendingGrn.BasicUnitId,PendingGrn.UnitName, ItSub.BatchNo,ItVatGrp.TaxRate  FROM PendingGrn  LEFT OUTER JOIN ItSub ON PendingGrn.ItSubId = ItSub.ItSubId AND ItSub.R = 0  LEFT OUTER JOIN ItVatGrp ON PendingGrn.ItVatGrpId = ItVatGrp.ItVatGrpId AND ItVatGrp.R = 0  WHERE " + condi +
                 " GROUP BY   PendingGrn.ItRefMastId,PendingGrn.ItRefBaseId,PendingGrn.GoodsMastId, PendingGrn.itmastid, PendingGrn.TrackNo, PendingGrn.PartyBillNo,PendingGrn.ItSubId,PendingGrn.StockBookId,  PendingGrn.AcmastId,PendingGrn.AcSubId,PendingGrn.TradeCode,PendingGrn.LocId, PendingGrn.Itname,PendingGrn.CitCode,PendingGrn.BasicUnitId,PendingGrn.UnitName,ItSub.BatchNo,ItVatGrp.TaxRate  Order by Max(PendingGrn.slno)";
             DataSet ds;
             using (IDbConnection conn = db.GetConnection())
             {
                 ds = db.ExecuteDataset(conn, CommandType.Text, strCmd);
             }
             return ds;

        }

        /// <summary>
        /// Returns pending track numbers with summed balances. The location and section filters are
        /// always applied, unlike the other filters, so an empty value matches only rows whose
        /// LocId or SecId equals ''.
        /// </summary>
        public DataSet getGrnDnTrackNo(string vcTypeID, string acmastID, string acSubID, string itMastID, string locID, string secID,string goodsMastIDList)
        {
            DataBase db = new DataBase();
            string condi = createCondition("PendingGrn", vcTypeID, string.Empty, acmastID, acSubID, itMastID);
            ItmastDB itmast = new ItmastDB();
            itmast.getStockCount(itMastID);
            string strCmd = "SELECT PendingGrn.itrefmastid, PendingGrn.trackno, PendingGrn.partybillno, SUM(PendingGrn.balqty) As BalQty,SUM(PendingGrn.balmqty) AS BalMqty,SUM(PendingGrn.baltqty) AS BalTqty, PendingGrn.dt, StockBook.name As stockbookName, PendingGrn.stockbookid, PendingGrn.itrefbaseid,PendingGrn.acmastid,PendingGrn.acsubid, PendingGrn.VcPfix  FROM PendingGrn LEFT OUTER JOIN StockBook ON PendingGrn.stockbookid = StockBook.StockBookId  WHERE PendingGrn.locId = '" + escape(locID) + "' AND PendingGrn.SecId ='" + escape(secID) + "' AND " + condi;

            if (goodsMastIDList != string.Empty)
            {
                strCmd += " AND PendingGrn.GoodsMastId IN ('" + escapeList(goodsMastIDList) + "')";
            }

            // The GROUP BY is appended after the optional bill-list filter because the WHERE
            // clause must be complete before grouping starts.
            strCmd += " GROUP BY PendingGrn.itrefmastid,PendingGrn.trackno,PendingGrn.partybillno, PendingGrn.dt, StockBook.name, PendingGrn.stockbookid, PendingGrn.itrefbaseid,PendingGrn.acmastid,PendingGrn.acsubid, PendingGrn.VcPfix ";

            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;

        }

        #endregion

        #region Methods for GoodsTrack

        /// <summary>
        /// condi must be a complete SQL predicate. It is placed after WHERE without escaping, so
        /// the caller must quote its values. Balances are summed per reference, bill, item,
        /// account, location, section and track number, then sorted by track number.
        /// </summary>
        public DataSet getPendingList(string condi)
        {
            DataBase db = new DataBase();
            string strCmd = " SELECT PendingGrn.itRefMastId,PendingGrn.dt,PendingGrn.trackNo, PendingGrn.PartyBillNo,PendingGrn.Account,PendingGrn.Name,PendingGrn.ItMastId, PendingGrn.ItName,  SUM(PendingGrn.Balqty) AS BalQty, SUM(PendingGrn.BalMqty) AS BalMQty , SUM(PendingGrn.BalTqty) AS BalTqty,PendingGrn.GoodsMastId, PendingGrn.AcMastId,PendingGrn.AcSubId,PendingGrn.LocId,PendingGrn.SecId,  PendingGrn.VcTypeGrpName AS VctypeName,PendingGrn.VcPfix  FROM PendingGrn WHERE " + condi + " GROUP BY PendingGrn.itRefMastId,PendingGrn.GoodsMastId, PendingGrn.ItMastId,PendingGrn.ItName,PendingGrn.Account, PendingGrn.Name,PendingGrn.AcMastId,PendingGrn.AcSubId,  PendingGrn.LocId,PendingGrn.SecId,PendingGrn.dt,PendingGrn.trackNo,  PendingGrn.PartyBillNo, PendingGrn.VcTypeGrpName,PendingGrn.VcPfix  ORDER BY PendingGrn.trackNo ";

            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;
        }

        /// <summary>
        /// condi follows the same contract as in getPendingList and is ANDed after the
        /// GoodsTrack.R=0 test. The ISNULL wrappers turn missing fulfilled and goods quantities
        /// into 0, so callers can do arithmetic on them without null checks. The outer joins keep
        /// track rows whose item, account, voucher type, reference or rack has no match.
        /// </summary>
        public DataSet getGoodsTrackPendingList(string condi)
        {
            DataBase db = new DataBase();
            string strCmd = "SELECT GoodsTrack.GoodsTrackId,GoodsTrack.itRefMastId,GoodsTrack.dt,GoodsTrack.ItMastId,GoodsTrack.AcmastId,GoodsTrack.AcsubId,GoodsTrack.ItSubId,GoodsTrack.UnitId,GoodsTrack.RackId,GoodsTrack.VcTypeId,GoodsTrack.VcTypeSubId,GoodsTrack.PhId,GoodsTrack.TunitId,GoodsTrack.Rate,ISNULL(GoodsTrack.FulFillQty,0) as FulFillQty,ISNULL(GoodsTrack.goodsqty,0) as GoodsQty,ISNULL(GoodsTrack.tfulfillqty,0) AS TFulFillQty,ISNULL(GoodsTrack.tgoodsqty,0) AS TGoodsQty,ISNULL(GoodsTrack.Mfulfillqty,0) AS MFulFillQty,ISNULL(GoodsTrack.mgoodsqty,0) AS MGoodsQty,AcSub.Account, AcSub.Name, ItMast.ItName AS ItemName, Rack.Name AS RackName,GoodsTrack.GoodsMastId,GoodsTrack.BillMastId,GoodsTrack.LocId,GoodsTrack.SecId,VoucherBillTypeGrp.Name AS VctypeName,VoucherBillTypeGrp.Pfix AS VcPfix,ItRefMast.trackNo AS TrackNo,ItRefMast.PartyBillNo FROM GoodsTrack LEFT OUTER JOIN ItMast ON GoodsTrack.Itmastid = ItMast.ItMastID LEFT OUTER JOIN AcSub ON GoodsTrack.Acsubid = AcSub.AcMastId LEFT OUTER JOIN VoucherBillTypeGrp ON GoodsTrack.Vctypeid = VoucherBillTypeGrp.VoucherbilltypeId LEFT OUTER JOIN ItRefMast ON GoodsTrack.ItRefMastId = ItRefMast.ItRefMastId LEFT OUTER JOIN Rack ON GoodsTrack.Rackid = Rack.Rackid WHERE GoodsTrack.R=0 AND " + condi + " ORDER BY ItRefMast.trackNo ";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;

        }


        /// <summary>
        /// Finds the track references recorded against one bill detail line for one item. The inner
        /// join drops track rows with no matching ItRefMast, while the rack name and voucher prefix
        /// may be null.
        /// </summary>
        public DataSet getGrnDnTrackNoByBillDetId(string billDetID, string itMastID)
        {
            DataBase db = new DataBase();
            string strCmd = "SELECT GoodsTrack.itRefMastId,GoodsTrack.ItRefBaseId,GoodsTrack.RackId,ItRefMast.PartyBillNo,ItRefMast.TrackNo,ItRefMast.Dt, Rack.name AS rackname,VoucherBillTypeGrp.Pfix AS VcPfix FROM GoodsTrack INNER JOIN ItRefMast ON GoodsTrack.ItRefMastId = ItRefMast.ItRefMastId LEFT OUTER JOIN Rack ON GoodsTrack.RackId = Rack.RackId LEFT OUTER JOIN VoucherBillTypeGrp ON GoodsTrack.VctypeId = VoucherBillTypeGrp.VoucherBillTypeId WHERE GoodsTrack.R = 0 AND GoodsTrack.BilldetId ='" + escape(billDetID) + "' AND GoodsTrack.ItmastID = '" + escape(itMastID) + "'";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;
        }

        /// <summary>
        /// Reads current balances from goodsTrackCurSum. dCondi is inserted after WHERE unchanged,
        /// so it must be a valid predicate with its values already quoted.
        /// </summary>
        public DataSet getByCondi(string dCondi)
        {
            DataBase db = new DataBase();

            string strCmd = "SELECT goodsTrackCurSum.ItRefMastId,goodsTrackCurSum.ItRefBaseId,goodsTrackCurSum.BalQty,goodsTrackCurSum.BalMQty,goodsTrackCurSum.BalTQty,goodsTrackCurSum.ItsubId FROM goodsTrackCurSum WHERE " + dCondi;
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;

        }


        /// <summary>
        /// Returns the reference ids, bill detail id and three quantity columns of every GoodsTrack
        /// row with R = 0 that belongs to one bill.
        /// </summary>
        public DataSet getByBillMastID(string billmastID)
        {
            DataBase db = new DataBase();
            string strCmd = " SELECT GoodsTrack.ItRefMastId,GoodsTrack.ItRefBaseId, GoodsTrack.BilldetId, GoodsTrack.Qty, GoodsTrack.Mqty,GoodsTrack.Tqty  FROM GoodsTrack WHERE GoodsTrack.R = 0 AND GoodsTrack.BillMastId = '" + escape(billmastID) + "'";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;
        }

        /// <summary>
        /// Returns the account, sub-account, unit and batch ids of one ItRefMast row with R = 0; an
        /// unknown id yields an empty table.
        /// </summary>
        public DataSet getByItRefMastID(string itRefMastID)
        {
            DataBase db = new DataBase();
            string strCmd = "SELECT ItRefMast.acmastid,ItRefMast.AcSubId, ItRefMast.UnitId,ItRefMast.ItBatchMastId FROM ItRefMast WHERE ItRefMast.R = 0 AND ItRefMast.ItRefMastId = '" + escape(itRefMastID) + "'";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;
        }

        /// <summary>
        /// Summarises stock per reference, account name and voucher type for one item. A null locID
        /// or the value #ALL means every location. A null or empty toDate means no upper date
        /// bound; otherwise the date string is compared as given, so its format must suit the
        /// database.
        /// </summary>
        public DataSet getPartyWiseUnRealisedStockList(string itmastID, string locID, string toDate)
        {
            DataBase db = new DataBase();
            string strCmd = "SELECT goodsTrackSum.itRefMastId, SUM(goodsTrackSum.StockQty) AS StockQty,SUM(goodsTrackSum.StockMqty) AS StockMqty, SUM(goodsTrackSum.StockTqty) AS StockTqty, AcSub.Name, VoucherBillTypeGrp.Pfix AS VcPfix,goodsTrackSum.Vctypeid FROM goodsTrackSum LEFT OUTER JOIN VoucherBillTypeGrp ON goodsTrackSum.Vctypeid = VoucherBillTypeGrp.VoucherbilltypeId  LEFT OUTER JOIN AcSub ON goodsTrackSum.Acsubid = AcSub.AcMastId WHERE goodsTrackSum.ItmastId ='" + escape(itmastID) + "'";

            if (locID != null && locID != "#ALL")
            {
                strCmd += " AND goodsTrackSum.LocId ='" + escape(locID) + "'";
            }

            if (toDate != null && toDate != string.Empty)
            {
                strCmd += " AND goodsTrackSum.DT <='" + escape(toDate) + "'";
            }

            // HAVING drops groups whose three stock sums are all zero. For example, +5 and -5 on
            // the same reference cancel out, and that reference is omitted.
            strCmd += "GROUP BY goodsTrackSum.Vctypeid,goodsTrackSum.AcSubId,VoucherBillTypeGrp.Pfix,AcSub.Name,goodsTrackSum.itRefMastId HAVING (SUM(goodsTrackSum.Stockqty) <> 0 OR SUM(goodsTrackSum.StockMqty) <> 0 OR SUM(goodsTrackSum.StockTqty) <> 0 )";


            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;

        }

        /// <summary>
        /// Lists the individual GoodsTrack rows with R and T zero behind one reference and item,
        /// oldest first. The #ALL location rule and the optional date bound work as in
        /// getPartyWiseUnRealisedStockList.
        /// </summary>
        public DataSet getUnRealisedStockListByRefMastID(string itmastID,string itrefMastID, string locID, string toDate)
        {
            DataBase db = new DataBase();
            string strCmd = "SELECT GoodsTrack.ItRefMastId,GoodsTrack.GoodsMastId,GoodsTrack.BillMastId,GoodsTrack.MandiMastId, GoodsTrack.dt, GoodsTrack.Rate, GoodsTrack.Qty, GoodsTrack.Amount, GoodsTrack.MQty, GoodsTrack.Tqty, GoodsTrack.GoodsQty,GoodsTrack.FulfillQty, GoodsTrack.MGoodsQty, GoodsTrack.MFulfillQty, GoodsTrack.tgoodsqty,GoodsTrack.tfulfillqty, GoodsTrack.Remark, VoucherBillTypeGrp.pfix AS Vcpfix FROM  GoodsTrack LEFT OUTER JOIN VoucherBillTypeGrp ON GoodsTrack.VcTypeId = VoucherBillTypeGrp.VoucherbilltypeId WHERE GoodsTrack.R = 0 AND GoodsTrack.T = 0 AND GoodsTrack.itRefMastId ='" + escape(itrefMastID) + "'AND GoodsTrack.Itmastid ='" + escape(itmastID) + "'";

             if (locID != null && locID != "#ALL")
            {
                strCmd += " AND GoodsTrack.LocID ='" + escape(locID) + "'";
            }

            if (toDate != null && toDate != string.Empty)
            {
                strCmd += " AND GoodsTrack.Dt <='" + escape(toDate) + "'";
            }
            strCmd += " ORDER BY GoodsTrack.Dt";
            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;

        }

        /// <summary>
        /// Builds the shared WHERE predicate, prefixing each column with tableName. Unlike
        /// getGrnDnNoPendingList, only string.Empty counts as missing here: a null goodsMastID,
        /// acmastID or itMastID still adds its filter, compared against an empty literal. For
        /// example, ("PendingGrn", "5", "", "", "", "9") gives PendingGrn.VcTypeId ='5' AND
        /// PendingGrn.ItmastId ='9'.
        /// </summary>
        private string createCondition(string tableName, string vctypeID, string goodsMastID, string acmastID, string acSubID, string itMastID)
        {
            DataBase db = new DataBase();
            string condi = tableName + ".VcTypeId ='" + escape(vctypeID) + "'";

            if (goodsMastID != string.Empty)
            {
                condi += " AND " + tableName + ".GoodsMastId ='" + escape(goodsMastID) + "'";
            }

            if (acmastID != string.Empty)
            {
                condi += " AND " + tableName + ".AcmastId ='" + escape(acmastID) + "'";

                if (acSubID == string.Empty)
                {
                    AccountDB account = new AccountDB();
                    if (account.isHasSubAc(acmastID))
                    {
                        condi += " AND " + tableName + ".AcSubId ='" + escape(acSubID) + "'";
                    }
                }
                else
                {
                    condi += " AND " + tableName + ".AcSubId ='" + escape(acSubID) + "'";
                }

            }

            if (itMastID != string.Empty)
            {
                condi += " AND " + tableName + ".ItmastId ='" + escape(itMastID) + "'";
            }

            return condi;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// a'b becomes a''b. A null value is returned as null.
        /// </summary>
        private static string escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Escapes a list of values joined by ',' without the outer quotes. It splits on that
        /// separator, escapes each value and rejoins with the separator, so the separator's own
        /// quotes stay intact while quotes inside values are doubled. For example, a','b'c becomes
        /// a','b''c. A null list passes through as null.
        /// </summary>
        private static string escapeList(string values)
        {
            if (values == null)
            {
                return null;
            }
            string[] items = values.Split(new string[] { "','" }, StringSplitOptions.None);
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = escape(items[i]);
            }
            return string.Join("','", items);
        }

        #endregion
    }
}
