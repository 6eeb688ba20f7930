/*
 * Builds SQL text for item-reference records (ItRefMast, ItRefDet, ItRefSum and related views) and
 * returns the results as DataSets, or as a single string for a track number. Each public method is
 * self-contained: it creates its own DataBase helper, builds one query by concatenating string
 * values passed through EscapeSql, runs it on a connection held in a using block, and returns the
 * filled DataSet. The methods share no state, so they can be called in any order. The only call to
 * another data class is in getPendingItRefList, which asks ItmastDB for the item's stock count
 * type to decide which balance column must be nonzero.
 */
using System;
using System.Data;


namespace DataAccess
{
    /// <summary>
    /// Has no fields, and the constructor does nothing, so one instance can serve any number of
    /// calls; each call opens and disposes its own connection.
    /// </summary>
    public class ItRefDB
    {

        public ItRefDB()
        {
        }

        /// <summary>
        /// Doubles every single quote so a value can sit inside a quoted SQL literal, for example
        /// it's becomes it''s. A null input returns null, and concatenating null in C# adds an
        /// empty string, so a null id ends up as '' in the query rather than as SQL NULL.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Lists reference lots of one item at one location whose balance is nonzero in the unit
        /// the item is counted in, grouped per reference, base and rack. The stock book filter is
        /// optional, and the newest references come first.
        /// </summary>
        public DataSet getPendingItRefList(string itmastID, string stockBookID, string locID)
        {
            DataBase dbLayer = new DataBase();

            string having;

            ItmastDB itemObj = new ItmastDB();
            // The count type chosen here decides which summed balance the HAVING clause tests, so
            // the query cannot be built until it is known.
            string countType = itemObj.getStockCount(itmastID);

            // The value is upper-cased first, so "m" and "M" both select the BalMqty test; any
            // value other than M or T, including an empty string, falls back to Balqty.
            switch (countType.ToUpper())
            {
                case "M":
                    having = "SUM(BalMqty) <> 0";
                    break;
                case "T":
                    having = "SUM(BalTqty) <> 0";
                    break;
                default:
                    having = "SUM(Balqty) <> 0";
                    break;
            }

            // The derived table BaseWiseSum adds up the three balances from ItRefAgainstCurSum for
            // this item and location. For a type "M" item, a group with Balqty 5 but BalMqty 0 is
            // dropped by the HAVING clause, even though its plain quantity is nonzero.
            string sourceSum = "(SELECT ItRefMastId,ItRefBaseId,SUM(Balqty) AS Balqty, SUM(BalMqty) AS BalMqty, SUM(BalTqty) AS BalTqty,RackId,RackName FROM ItRefAgainstCurSum WHERE ItRefAgainstCurSum.ItmastId ='" + EscapeSql(itmastID) + "' AND ItRefAgainstCurSum.LocId ='" + EscapeSql(locID) + "'";
            // A stock book of null or empty adds no filter, so balances from every stock book are
            // summed together.
            if (stockBookID != string.Empty && stockBookID != null)
            {
                sourceSum = sourceSum + " AND stockbookid ='" + EscapeSql(stockBookID) + "' ";
            }
            // Grouping includes RackId and RackName, so one reference stored on two racks gives
            // two rows, each with its own balance.
            sourceSum = sourceSum + "GROUP BY ItrefmastId,ItRefBaseId,RackId,RackName HAVING " + having + ") AS BaseWiseSum";

            string strSql;
            strSql = "SELECT BaseWiseSum.ItRefmastId,BaseWiseSum.ItRefBaseId,ITREFMAST.trackno,BaseWiseSum.RackName,BaseWiseSum.Balqty,BaseWiseSum.BalMqty ,BaseWiseSum.BalTqty,ITREFMAST.PartyBillNo,Acmast.Name,ITREFMAST.dt,BaseWiseSum.RackId, ITREFMAST.stockbookid,ItRefMast.acmastid,ItRefMast.Acsubid,StockBook.Name as stockbookName,TranLoc.TranLocName,VoucherBillTypeGrp.Pfix AS VcPfix";
            // The INNER JOIN keeps only groups whose master row exists with R = 0; the LEFT OUTER
            // JOINs below only add names and can leave them null without dropping rows.
            strSql = strSql + " FROM ITREFMAST INNER JOIN " + sourceSum + " ON ITREFMAST.ITREFMASTID = BaseWiseSum.ITREFMASTID AND ITREFMAST.R = 0";
            strSql = strSql + " LEFT OUTER JOIN ACMAST ON ITREFMAST.ACSUBID = ACMAST.ACMASTID AND ACMAST.R = 0 ";
            strSql = strSql + "LEFT OUTER JOIN StockBook ON ITREFMAST.stockbookid = StockBook.StockBookId AND StockBook.R = 0 ";
            strSql = strSql + "LEFT OUTER JOIN TranLoc ON ITREFMAST.LOCID = TranLoc.TranLocId ";
            strSql = strSql + "LEFT OUTER JOIN VoucherBillTypeGrp ON ITREFMAST.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId ";
            strSql = strSql + "ORDER BY ITREFMAST.DT DESC ,ITREFMAST.trackNo";

            DataSet ds;
            // The using block disposes the connection once the call returns; the DataSet holds its
            // rows in memory, so it stays usable after that.
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Used in Report
        /// </summary>
        /// <returns>All PendingItRef List</returns>
        public DataSet getAllPendingItRefList(string asondate, string condistring, string workID, string locID)
        {
            DataBase dbLayer = new DataBase();

            string strSql;

            strSql = "SELECT ItAll.ItmastId,ItAll.CitCode,ItAll.Itname,ItAll.UnitId,ItAll.UnitName,ItRefSum.ItRefMastId,ItRefSum.ItRefBaseId,ItRefSum.Balqty,ItRefSum.BalMqty,ItRefSum.BalTqty,ItRefSum.RackId,ItRefSum.RackName FROM ItRefSum INNER JOIN ITALL ON ItRefSum.ItmastId = ItAll.ItmastId WHERE ";
            strSql = strSql + condistring;
            // The as-on date is compared as a quoted literal, so the database's own string-to-date
            // conversion decides how the value is read.
            strSql = strSql + " AND itrefsum.dt<='" + EscapeSql(asondate) + "'";
            strSql = strSql + "AND ItRefSum.WorkId = '" + EscapeSql(workID) + "' AND ItRefSum.LocId ='" + EscapeSql(locID) + "' AND (ItRefSum.BalQty<>0 OR ItRefSum.BalMqty<>0 OR ItRefSum.BalTqty <> 0)";

            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Used in Bill
        /// </summary>
        /// <returns>Itrefs Linked with Bill</returns>
        public DataSet getItRefListByRefMastID(string itmastID, string refMastID, string locID, string toDate)
        {
            DataBase dbLayer = new DataBase();

            string strSql;
            strSql = "SELECT ItRefDet.ItRefBaseId, ItRefDet.GoodsMastId, ItRefDet.BillMastId, ItRefDet.MandiMastId, ItRefDet.dt, ItRefDet.Rate, ItRefDet.Qty, ItRefDet.Amount, ItRefDet.MQty, ItRefDet.Tqty, ItRefDet.PurchQty,ItRefDet.SalesQty,ItRefDet.MPurchQty,ItRefDet.MSalesQty,ItRefDet.TpurchQty,  ItRefDet.TsalesQty,  VoucherBillTypeGrp.Pfix AS VcPfix ";
            strSql = strSql + "FROM ItRefDet LEFT OUTER JOIN  VoucherBillTypeGrp ON ItRefDet.VcTypeId = VoucherBillTypeGrp.VoucherbilltypeId ";
            strSql = strSql + " WHERE ItRefDet.R = 0 AND ItRefDet.T = 0 AND ItRefDet.ItmastId ='" + EscapeSql(itmastID) + "' AND ItRefDet.ItRefBaseId ='" + EscapeSql(refMastID) + "' AND (ItRefDet.Qty <> 0 OR ItRefDet.Mqty <> 0 OR ItRefDet.TQty <> 0 )";

            // A null location or the literal "#ALL" leaves out the location filter and returns
            // rows from every location.
            if (locID != null && locID != "#ALL")
            {
                strSql += " AND ItRefDet.LocID ='" + EscapeSql(locID) + "'";
            }

            // A null or empty toDate leaves the dates unbounded; otherwise the bound is inclusive.
            if (toDate != null && toDate != string.Empty)
            {
                strSql += " AND ItRefDet.Dt <='" + EscapeSql(toDate) + "'";
            }

            // Sorting by date, then TNO, then Slno returns the entries in order, which keeps rows
            // that share a date in a stable order.
            strSql += " ORDER BY ItRefDet.Dt,ItRefDet.TNO,ItRefDet.Slno";

            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Used in Bill
        /// </summary>
        public DataSet getListByPartyAndItem(string acmastID, string acsubID, string itmastID, string workID, string locID)
        {
            DataBase dbLayer = new DataBase();
            string strSql;
            strSql = "SELECT TOP 500  ItRefMastAll.ItRefMastId, ItRefMastAll.ItRefBaseId,ItRefMastAll.trackno,ItRefMastAll.acmastid, ItRefMastAll.Name,ItRefMastAll.stockbookName,ItRefMastAll.Acsubid, ItRefMastAll.PartyBillNo,ItRefMastAll.dt, ItRefMastAll.stockbookid, ItRefDet.Qty AS BalQty, ItRefDet.MQty AS BalMQty, ItRefDet.Tqty AS BalTqty, ItRefDet.RackId ,Rack.Name AS RackName,VoucherBillTypeGrp.Pfix AS VcPfix ";
            strSql = strSql + "FROM ItRefDet INNER JOIN ItRefMastAll ON ItRefDet.itRefMastId = ItRefMastAll.itRefMastId LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackid LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMastAll.VctypeId = VoucherBillTypeGrp.VoucherBillTypeId ";
            strSql = strSql + "WHERE ItRefMastAll.AcmastId ='" + EscapeSql(acmastID) + "' AND ItRefMastAll.AcSubId ='" + EscapeSql(acsubID) + "' AND ItRefDet.ItmastId ='" + EscapeSql(itmastID) + "' AND ItRefDet.workId ='" + EscapeSql(workID) + "' AND ItRefDet.LocId ='" + EscapeSql(locID) + "' AND ItRefDet.R = 0 AND (ItRefDet.SalesQty > 0 or ItRefDet.MSalesQty > 0 or ItRefDet.TsalesQty > 0) ORDER BY ItRefMastAll.DT DESC,ItRefMastAll.trackNo";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Used in Purchase Return
        /// </summary>
        public DataSet getPreturnListByPartyAndItem(string acmastID, string acsubID, string itmastID, string workID, string locID)
        {
            DataBase dbLayer = new DataBase();
            string strSql;
            strSql = "SELECT TOP 500  ItRefMastAll.itRefMastId,ItRefMastAll.trackno,ItRefMastAll.ItRefBaseId,ItRefMastAll.acmastid, ItRefMastAll.Name,ItRefMastAll.stockbookName,ItRefMastAll.Acsubid, ItRefMastAll.PartyBillNo,ItRefMastAll.dt, ItRefMastAll.stockbookid, ItRefDet.Qty AS BalQty, ItRefDet.MQty AS BalMQty, ItRefDet.Tqty AS BalTqty, ItRefDet.RackId ,Rack.Name AS RackName,VoucherBillTypeGrp.Pfix AS VcPfix ";
            strSql = strSql + "FROM ItRefDet INNER JOIN ItRefMastAll ON ItRefDet.itRefMastId = ItRefMastAll.itRefMastId LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackid LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMastAll.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId ";
            strSql = strSql + "WHERE ItRefMastAll.AcmastId ='" + EscapeSql(acmastID) + "' AND ItRefMastAll.AcSubId ='" + EscapeSql(acsubID) + "' AND ItRefDet.ItmastId ='" + EscapeSql(itmastID) + "' AND ItRefDet.workId ='" + EscapeSql(workID) + "' AND ItRefDet.LocID = '" + EscapeSql(locID) + "' AND ItRefDet.R = 0 AND (ItRefDet.PurchQty > 0 or ItRefDet.MPurchQty > 0 or ItRefDet.TpurchQty > 0) ORDER BY ItRefMastAll.DT DESC,ItRefMastAll.trackNo";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Used in Credit Note
        /// </summary>
        public DataSet getAgainstListByItem(string itmastID, string workID, string locID)
        {
            DataBase dbLayer = new DataBase();
            string strSql;
            strSql = "SELECT TOP 500  ItRefMastAll.itRefMastId,ItRefMastAll.trackno,ItRefMastAll.ItRefBaseId,ItRefMastAll.acmastid, ItRefMastAll.Name,ItRefMastAll.stockbookName,ItRefMastAll.Acsubid, ItRefMastAll.PartyBillNo,ItRefMastAll.dt, ItRefMastAll.stockbookid, ItRefDet.Qty AS BalQty, ItRefDet.MQty AS BalMQty, ItRefDet.Tqty AS BalTqty, ItRefDet.RackId ,Rack.Name AS RackName,VoucherBillTypeGrp.Pfix AS VcPfix ";
            strSql = strSql + "FROM ItRefDet INNER JOIN ItRefMastAll ON ItRefDet.itRefMastId = ItRefMastAll.itRefMastId LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackid LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMastAll.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId ";
            strSql = strSql + "WHERE ItRefDet.ItmastId ='" + EscapeSql(itmastID) + "' AND ItRefDet.workId ='" + EscapeSql(workID) + "' AND ItRefDet.LocId ='" + EscapeSql(locID) + "' AND ItRefDet.R = 0 AND (ItRefDet.PurchQty > 0 or ItRefDet.MPurchQty > 0 or ItRefDet.TpurchQty > 0) ORDER BY ItRefMastAll.DT DESC,ItRefMastAll.trackNo";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        //Used in BillBO
        /// <summary>
        /// Used in Bill
        /// </summary>
        /// <returns>Itrefs Linked with Bill</returns>
        public DataSet getItRefListByBillDetId(string billDetID, string itmastID)
        {
            DataBase dbLayer = new DataBase();

            string strSql;
            strSql = "SELECT  ItRefDet.EntryRefId, ItRefMast.trackNo, ItRefMast.PartyBillNo, ItRefDet.ItRefBaseId, ItRefDet.RackId,ItRefDet.dt,Rack.Name As RackName,VoucherBillTypeGrp.Pfix AS VcPfix ";
            // Rack.R = 0 sits in the ON clause, so a detail whose rack fails that test still
            // appears, with a null RackName, instead of being dropped.
            strSql = strSql + "FROM ItRefDet INNER JOIN ItRefMast ON ItRefDet.EntryRefId = ItRefMast.itRefMastId LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackId AND Rack.R = 0 ";
            strSql = strSql + "LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMast.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId ";
            strSql = strSql + "WHERE ItRefDet.R = 0 AND ItRefMast.R = 0 AND ItRefDet.BillDetId = '" + EscapeSql(billDetID) + "' AND ItRefDet.ItmastId = '" + EscapeSql(itmastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Same query as the two-argument overload plus an exact match on ItRefDet.flag; the int is
        /// written into the SQL as a number without quotes.
        /// </summary>
        public DataSet getItRefListByBillDetId(string billDetID, string itmastID, int flag)
        {
            DataBase dbLayer = new DataBase();
            string strSql;
            strSql = "SELECT  ItRefDet.EntryRefId, ItRefMast.trackNo, ItRefMast.PartyBillNo, ItRefDet.ItRefBaseId, ItRefDet.RackId,ItRefDet.dt,Rack.Name As RackName,VoucherBillTypeGrp.Pfix AS VcPfix ";
            strSql = strSql + "FROM ItRefDet INNER JOIN ItRefMast ON ItRefDet.EntryRefId = ItRefMast.itRefMastId LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackId AND Rack.R = 0 ";
            strSql = strSql + "LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMast.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId ";
            strSql = strSql + "WHERE ItRefDet.R = 0 AND ItRefMast.R = 0 AND ItRefDet.BillDetId = '" + EscapeSql(billDetID) + "' AND ItRefDet.ItmastId = '" + EscapeSql(itmastID) + "' AND ItRefDet.flag = " + flag + "";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        //Used in GoodsReceiptBO
        /// <summary>
        /// Used in Goods Receipt
        /// </summary>
        /// <returns>Itrefs Linked with goodsreceipt</returns>
        public DataSet getItRefListByGoodsDetId(string goodsDetID, string itmastID)
        {
            DataBase dbLayer = new DataBase();

            string strSql;
            strSql = "SELECT ItRefDet.EntryRefId, ItRefMast.trackNo, ItRefMast.PartyBillNo, ItRefDet.ItRefBaseId, ItRefDet.RackId,ItRefDet.dt,Rack.Name As RackName,VoucherBillTypeGrp.Pfix AS VcPfix ";
            strSql = strSql + "FROM ItRefDet INNER JOIN ItRefMast ON ItRefDet.EntryRefId = ItRefMast.itRefMastId LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackId AND Rack.R = 0 ";
            strSql = strSql + "LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMast.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId ";
            strSql = strSql + "WHERE ItRefDet.T = 0 AND ItRefDet.R = 0 AND ItRefMast.R = 0 AND ItRefMast.T = 0 AND ItRefDet.GoodsDetId = '" + EscapeSql(goodsDetID) + "' AND ItRefDet.ItmastId = '" + EscapeSql(itmastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        //Used in MandiReceiptBO
        /// <summary>
        /// Used in Mandi Receipt
        /// </summary>
        /// <returns>Itrefs Linked with mandiReceipt</returns>
        public DataSet getItRefListByMandiDetId(string mandiDetID, string itmastID)
        {
            DataBase dbLayer = new DataBase();

            string strSql;
            strSql = "SELECT ItRefDet.EntryRefId, ItRefMast.trackNo, ItRefMast.PartyBillNo, ItRefDet.ItRefBaseId, ItRefDet.RackId,ItRefDet.dt,Rack.Name As RackName,VoucherBillTypeGrp.Pfix AS VcPfix ";
            strSql = strSql + "FROM ItRefDet INNER JOIN ItRefMast ON ItRefDet.EntryRefId = ItRefMast.itRefMastId LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.rackId AND Rack.R = 0 ";
            strSql = strSql + "LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMast.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId ";
            strSql = strSql + "WHERE ItRefDet.T = 0 AND ItRefDet.R = 0 AND ItRefMast.R = 0 AND ItRefMast.T = 0 AND ItRefDet.MandiDetId = '" + EscapeSql(mandiDetID) + "' AND ItRefDet.ItmastId = '" + EscapeSql(itmastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        //Used in BillBO - billicon
        /// <summary>
        /// Used in Bill
        /// </summary>
        /// <returns>Itrefs Linked with Bill</returns>
        public DataSet getByBillMastID(string billmastID)
        {
            DataBase dbLayer = new DataBase();

            string sqlSTR;

            sqlSTR = "SELECT itRefDetId, itRefMastId, BilldetId, Qty, MQty, Tqty, ItRefBaseId, EntryRefId FROM ItRefDet WHERE ItRefDet.R = 0 AND ItRefDet.BillmastId ='" + EscapeSql(billmastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, sqlSTR);
            }
            return ds;
        }

        //Used in GoodsReceiptBO - goodsrcptIcon
        /// <summary>
        /// Used in Goods Receipt
        /// </summary>
        /// <returns>Itrefs Linked with Goods Receipt</returns>
        public DataSet getByGoodsMastID(string goodsMastID)
        {
            DataBase dbLayer = new DataBase();

            string sqlSTR;

            sqlSTR = "SELECT itRefDetId, itRefMastId, BilldetId, Qty, MQty, Tqty, ItRefBaseId, EntryRefId FROM ItRefDet WHERE ItRefDet.R = 0 AND ItRefDet.GoodsMastId ='" + EscapeSql(goodsMastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, sqlSTR);
            }
            return ds;
        }

        //Used in GenIcon
        public DataSet getByItRefmastId(string itRefMastID)
        {
            DataBase dbLayer = new DataBase();

            string sqlSTR;

            sqlSTR = "SELECT ItRefSum.* FROM ItRefSum Where ItRefMastId = '" + EscapeSql(itRefMastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, sqlSTR);
            }
            return ds;
        }

        //Used in GenIcon
        /// <summary>
        /// Used in Detail Summary
        /// </summary>
        public DataSet getItRefMastByItRefmastId(string itRefMastID)
        {
            DataBase dbLayer = new DataBase();

            string sqlSTR;

            sqlSTR = "Select ItRefMast.itRefMastId,ItRefMast.ItRefBaseId,ItRefMast.trackno,ItRefMast.itmastid,ItRefMast.stockbookid,ItRefMast.AgeDt,ItRefMast.dt,ItRefMast.partyBillNo,ItRefMast.vctypeid,stockbook.Name as StockBookName,VoucherBillTypeGrp.Pfix AS VcPfix ,ItMast.ItName from ItRefMast inner join stockbook on ItRefMast.stockbookid=stockbook.stockbookid LEFT OUTER JOIN VoucherBillTypeGrp ON itrefmast.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId left outer join ItMast ON itrefmast.itmastId = itmast.itmastId Where ItRefMast.ItRefMastId = '" + EscapeSql(itRefMastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, sqlSTR);
            }
            return ds;
        }
        //Used in Bill
        public string getTrackNoByItRefmastId(string itRefMastID)
        {
            DataBase dbLayer = new DataBase();

            string sqlSTR;

            sqlSTR = "SELECT trackNo,ItRefMastId FROM ItRefMast Where ItRefMast.r= 0 and ItRefMastId = '" + EscapeSql(itRefMastID) + "'";
            string trackNo = string.Empty;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                object obj = dbLayer.ExecuteScalar(conn, CommandType.Text, sqlSTR);
                if (obj != System.DBNull.Value && obj != null)
                    trackNo = obj.ToString();
            }
            return trackNo;
        }
        /// <summary>
        /// Returns the stock book, account and sub-account ids of one master with R = 0, or an
        /// empty table if no such master exists.
        /// </summary>
        public DataSet getByID(string itRefMastId)
        {
            DataBase dbLayer = new DataBase();

            string sqlSTR;

            sqlSTR = "SELECT stockbookid,AcmastId,AcSubId FROM ItRefMast WHERE (R = 0) AND itRefMastId = '" + EscapeSql(itRefMastId) + "'";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, sqlSTR);
            }
            return ds;
        }

        // APPLICABLE FOR CHALLANS

        public DataSet getListByParty(string acMastId, string acSubId)
        {
            return getListByParty(acMastId, acSubId, 500);
        }

        /// <summary>
        /// Lists distinct masters for a party that have a nonblank track number and at least one
        /// detail row with T = 0 and R = 0, newest first. DISTINCT over the selected master columns
        /// merges the copies the detail join produces, so a master with three detail rows appears
        /// once.
        /// </summary>
        public DataSet getListByParty(string acMastId, string acSubId, int limitList)
        {
            DataBase dbLayer = new DataBase();
            string strCondition = string.Empty;

            strCondition = " ItRefMast.acmastid='" + EscapeSql(acMastId) + "'";


            // A null sub-account matches only masters whose acsubid IS NULL, while an empty string
            // matches acsubid = '', so the two are not interchangeable.
            if (acSubId == null)
            {
                strCondition = strCondition + " AND ItRefMast.acsubid IS NULL";
            }
            else
            {
                strCondition = strCondition + " AND ItRefMast.acsubid='" + EscapeSql(acSubId) + "'";
            }

            string strSql;
            // limitList goes straight into TOP, so it must be a positive count; 500 keeps the
            // newest 500 distinct masters.
            strSql = "SELECT  DISTINCT TOP " + limitList + " ItRefMast.trackNo,ItRefMast.GoodsMastId,ItRefMast.BillMastId,ItRefMast.MandiMastId,ItRefMast.acmastid,ItRefMast.Acsubid,ItRefMast.dt,ItRefMast.PartyBillNo FROM ItRefMast INNER JOIN ItRefDet ON ItRefMast.itRefMastId=ItRefDet.itRefMastId WHERE " + strCondition + " AND ItRefMast.trackNo IS NOT NULL AND ItRefMast.trackNo!='' AND ItRefDet.T=0 AND itRefDet.R=0 ORDER BY ItRefMast.dt DESC";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }
        /// <summary>
        /// Used in Bill
        /// </summary>
        /// <returns>Data field ItRefBaseId</returns>
        public DataSet getByParentIdFiled(string parentIdFeild, string parentIdValue)
        {
            DataBase dbLayer = new DataBase();

            string strSql;
            strSql = "SELECT ItRefBaseId FROM ItRefDet WHERE R = 0 AND RefType <> 2 AND " + parentIdFeild + "='" + EscapeSql(parentIdValue) + "' AND flag = 0";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        /// <summary>
        /// Finds the detail rows of a party that belong to exactly one combination of bill, goods
        /// and mandi masters. The party and sub-account tests run on ItRefDet, while the returned
        /// acmastid and AcSubid come from ItRefMast.
        /// </summary>
        public DataSet getListByPartyAndTrack(string acMastId, string acSubId, string billMastId, string goodsMastId, string mandiMastId)
        {
            DataBase dbLayer = new DataBase();
            string strCondition = string.Empty;

            strCondition = " ItRefDet.acmastid='" + EscapeSql(acMastId) + "'";

            // Each null argument here and below becomes IS NULL, not "any value". For example, a
            // bill id with null goods and mandi ids returns only details linked to that bill that
            // carry no goods or mandi link.
            if (acSubId == null)
            {
                strCondition = strCondition + " AND ItRefDet.Acsubid IS NULL";
            }
            else
            {
                strCondition = strCondition + " AND ItRefDet.Acsubid='" + EscapeSql(acSubId) + "'";
            }

            if (billMastId == null)
            {
                strCondition = strCondition + " AND ItRefDet.BillMastId IS NULL";
            }
            else
            {
                strCondition = strCondition + " AND ItRefDet.BillMastId='" + EscapeSql(billMastId) + "'";
            }

            if (goodsMastId == null)
            {
                strCondition = strCondition + " AND ItRefDet.GoodsMastId IS NULL";
            }
            else
            {
                strCondition = strCondition + " AND ItRefDet.GoodsMastId='" + EscapeSql(goodsMastId) + "'";
            }

            if (mandiMastId == null)
            {
                strCondition = strCondition + " AND ItRefDet.MandiMastId IS NULL";
            }
            else
            {
                strCondition = strCondition + " AND ItRefDet.MandiMastId='" + EscapeSql(mandiMastId) + "'";
            }

            string strSql;
            strSql = "SELECT ItRefDet.itRefMastId,ItRefDet.GoodsMastId as GoodsMastId,ItRefDet.BillMastId AS BillMastId,ItRefDet.MandiMastId AS MandiMastId,ItRefMast.acmastid as acmastid,ItRefMast.AcSubid as AcSubid,ItRefDet.dt,ItRefMast.trackNo,ItRefMast.PartyBillNo,ItRefDet.Itmastid,";
            strSql = strSql + "ItRefMast.ItRefBaseId,ItRefDet.Qty,ItRefDet.MQty,ItRefDet.Tqty,ItRefDet.EntryTQty,ItRefDet.TunitId ";
            // Both the detail and the master must have R = 0 and T = 0; EntryTQty and TunitId are
            // returned next to the plain quantities.
            strSql = strSql + " FROM ItRefDet INNER JOIN ItRefMast ON ItRefDet.ItRefMastId=ItRefMast.ItRefMastId WHERE " + strCondition + " AND ItRefDet.R=0 AND ItRefDet.T=0 AND ItRefMast.R=0 AND ItRefMast.T=0";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        //Used in GenDB
        public DataSet getDetRowsByItRefMastId(string itRefMastId)
        {
            DataBase dbLayer = new DataBase();

            string sqlSTR;

            sqlSTR = "SELECT " +
                        "itRefDetId " +
                        "FROM  ItRefDet " +
                        "WHERE R = 0 AND T = 0 AND itRefMastId ='" + EscapeSql(itRefMastId) + "'";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, sqlSTR);
            }
            return ds;
        }
        //Used in BillDB Delete
        public DataSet getAllDetRowsByItRefMastId(string itRefMastId)
        {
            DataBase dbLayer = new DataBase();

            string sqlSTR;

            sqlSTR = "SELECT * FROM  ItRefDet WHERE R = 0 AND T = 0 AND itRefMastId ='" + EscapeSql(itRefMastId) + "'";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, sqlSTR);
            }
            return ds;
        }

        //Used in MonthWise Bal
        /// <summary>
        /// Used in Monthwise Bal
        /// </summary>
        public DataSet getMonthwiseRefStock(string itmastID, string locID, string fromDt, string toDt)
        {
            DataBase dbLayer = new DataBase();

            string strSql;
            strSql = "SELECT SUM(PurchQty) AS PurchQty,  SUM(SalesQty) AS SalesQty, SUM(MPurchQty) AS MPurchQty,SUM(MSalesQty) AS MSalesQty, SUM(TpurchQty) AS TpurchQty, SUM(TsalesQty) AS TsalesQty FROM  BillSum ";
            // Dates are passed as quoted strings and compared by the database, so their format
            // must be one it can convert.
            strSql = strSql + "WHERE ItmastId = '" + EscapeSql(itmastID) + "' AND LocID ='" + EscapeSql(locID) + "'AND DT >='" + EscapeSql(fromDt) + "' AND DT <='" + EscapeSql(toDt) + "'";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;
        }

        //Used in Bill
        public DataSet getItemnNoValueListByBillmastId(string billmastID)
        {

            DataBase dbLayer = new DataBase();

            string sqlStr;
            sqlStr = " SELECT ItRefDet.ItmastId, ItMast.ItName, ItMast.CitCode  FROM ItRefDet INNER JOIN ItMast ON ItRefDet.ItmastId = ItMast.ItMastID ";
            sqlStr = sqlStr + " WHERE ItRefDet.R = 0 AND ItRefDet.T = 0 AND Itmast.R = 0 AND Itmast.T = 0 "; 
            sqlStr = sqlStr + " AND ItRefDet.BillMastId = '" + EscapeSql(billmastID) + "'";

            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, sqlStr);
            }
            return ds;
        }
        //Used in Bill
        public DataSet getAcSubNoListByBillmstId(string billmastID)
        {

            DataBase dbLayer = new DataBase();

            string sqlStr;
            sqlStr = " SELECT  ItRefDet.AcSubId, AcMast.Account FROM ItRefDet INNER JOIN Acmast ON ItRefDet.AcSubId = AcMast.AcMastId ";
            sqlStr = sqlStr + "WHERE Acmast.T = 0 AND Acmast.R = 0 AND ItRefDet.R = 0 AND ItRefDet.BillMastId = '" + EscapeSql(billmastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dbLayer.GetConnection())
            {
                ds = dbLayer.ExecuteDataset(conn, CommandType.Text, sqlStr);
            }
            return ds;
        }

    }
}
