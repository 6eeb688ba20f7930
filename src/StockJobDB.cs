/*
 * Builds and runs two stock queries on job records: a summed balance (getPhysicalStockJob) and a
 * detailed ledger (getItRefLedger). Both build a party filter from acMastID and acSubID, turn a
 * blank caller condition into 1=1, and join the pieces with escaped literals. Each query runs once
 * on a fresh connection, which is disposed in finally. Settings.dbNoLockString follows each table
 * name in the FROM and JOIN clauses.
 */
using System;
using System.Data;
using Common;


namespace DataAccess
{
    public class StockJobDB
    {
        public StockJobDB() { }

        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public DataSet getPhysicalStockJob(string acMastID, string acSubID, string itmastID
            , string locID, string toDate,string strCondi)      
        {
            DataBase dbObj = new DataBase();

            // Stays 1=1 when acMastID is null, so there is no party filter.
            string stackCond = " 1=1 ";
            String query;
            IDbConnection dbCon;
            DataSet ds;                  

            if (acMastID != null)
            {               
                stackCond = " ItRefJobSum.acmastid='" + escapeSql(acMastID) + "'";                
                // A non-empty acSubID must match, and a null one requires AcsubId IS NULL. An
                // empty string adds no sub filter: with acMastID "A1" and acSubID "" only the
                // acmastid clause remains.
                if (acSubID != null && acSubID != string.Empty)
                {
                    stackCond = stackCond + " AND ItRefJobSum.AcsubId ='" + escapeSql(acSubID) + "' ";
                }
                else if (acSubID == null)
                {
                    stackCond += " AND ItRefJobSum.AcsubId IS NULL ";
                }
            }

            // A blank caller condition becomes 1=1 so the trailing " AND " + strCondi is still
            // valid SQL.
            if (strCondi == null || strCondi.Trim() == string.Empty)
            {
                strCondi = "1=1";
            }

            query = "SELECT SUM(ItRefJobSum.BalQty) AS BalQty, SUM(ItRefJobSum.BalMqty) AS BalMqty "
            + ", SUM(ItRefJobSum.BalTqty) AS BalTqty "
            + "FROM "+"ItRefJobSum  "  +Settings.dbNoLockString+ "  WHERE ItRefJobSum.ItmastId ='" + escapeSql(itmastID) + "'"
            + " AND " + stackCond;

            // A null locID or "#ALL" leaves out the location filter.
            if (locID != null && locID != "#ALL")
            {
                query = query + " AND ItRefJobSum.LocId ='" + escapeSql(locID) + "' ";
            }

            // The date is compared as a quoted string literal, and there is no upper bound when it
            // is null or empty.
            if (toDate != null && toDate != string.Empty)           
            {
                query = query + " AND ItRefJobSum.Dt <= '" + escapeSql(toDate) + "'";
            }

            // The WHERE clause fixes one ItmastId, so grouping by it yields at most one row of
            // totals.
            query = query + " AND " + strCondi + " GROUP BY ItRefJobSum.ItmastId";
            dbCon = dbObj.GetConnection();

            try
            {
                ds = dbObj.ExecuteDataset(dbCon, CommandType.Text, query);
            }
            finally
            {
                // Disposes the connection even when the query throws, before ds is returned.
                if (dbCon != null)
                    dbCon.Dispose();
            }
            return ds;
        }

        /// <summary>
        /// Unlike getPhysicalStockJob, the location and both dates are always applied; a null value
        /// is concatenated as an empty string, so the query compares against ''. The rows are also
        /// limited to workid '#J'.
        /// </summary>
        public DataSet getItRefLedger(string acMastID, string acSubID,string itmastID, string locID, string fromDt, string toDt,string strCondi)        
        {
            DataBase dbObj = new DataBase();

            string stackCond = " 1=1 ";
            String query;
            IDbConnection dbCon;
            DataSet ds;

            if (acMastID != null)
            {
                stackCond = " ItRefDet.AcMastId='" + escapeSql(acMastID) + "'";

                if (acSubID != null && acSubID != string.Empty)
                {
                    stackCond = stackCond + " AND ItRefDet.AcsubId ='" + escapeSql(acSubID) + "' ";
                }
                else if (acSubID == null)
                {
                    stackCond += " AND ItRefDet.AcsubId IS NULL";
                }
            }

            if (strCondi == null || strCondi.Trim() == string.Empty)
            {
                strCondi = "1=1";
            }

            // The inner join keeps only ItRefDet rows with T and R zero. The left joins keep a row
            // even when its voucher type, account or sub-account is missing. Rows come back
            // ordered by date, TNO and Slno.
            query = "SELECT ItRefMast.ItRefmastId,ItRefmast.TrackNo,ItRefMast.PartyBillNo,ItRefmast.TNO, ItRefDet.Dt,ItRefDet.BillmastId,ItRefDet.GoodsmastId,ItRefDet.MandiMastId"
            + ",ItRefDet.LocId,ItRefDet.SecId, ItRefDet.PurchQty,ItRefDet.SalesQty,ItRefDet.MpurchQty,ItRefDet.MSalesQty,ItRefDet.TPurchQty"
            + ",ItRefDet.TsalesQty,ItRefdet.Qty, ItRefDet.Amount,ItRefDet.Rate,ItRefDet.MQty, ItRefDet.Tqty,ItRefDet.SLNO, VoucherBillType.Name AS VctypeName"
            + ",VoucherBillType.Pfix AS VcPfix, Account.Account,Account.Pfix,AcSub.Account AS AcNo,AcSub.Name,Acsub.Add1,AcSub.Add2,AcSub.Add3,AcSub.Post,AcSub.Pincode "
            + "FROM "+"ItRefmast  "  +Settings.dbNoLockString
            + " INNER JOIN "+"ItREfDet " + Settings.dbNoLockString + "  ON ItRefmast.ItREfmastId = ItREfDet.ItREfmastId"
            + " AND ItREfDet.T = 0 AND ItREfDet.R = 0 "
            + " LEFT OUTER JOIN " + "VoucherBillType "+Settings.dbNoLockString+ "  ON ItREfmast.VcTypeSubId = VoucherBillType.VoucherBillTypeId"
            + " LEFT OUTER JOIN " + "Account  "+Settings.dbNoLockString+ "  ON ItRefDet.AcmastId = Account.acmastId"
            + " LEFT OUTER JOIN " + "AcSub  "+Settings.dbNoLockString+ " ON ItRefDet.AcsubId = AcSub.AcmastId"
            + " WHERE ItRefDet.ItmastId ='" + escapeSql(itmastID) + "' AND ItRefDet.locID='" + escapeSql(locID) + "' AND ItRefDet.Dt >='"
            + escapeSql(fromDt) + "' AND ItRefDet.Dt <='" + escapeSql(toDt) + "' AND ItRefDet.workid='#J' AND " + stackCond + " AND " + strCondi
            + " ORDER BY ItRefDet.Dt,ItRefmast.TNO,ItRefDet.Slno ";
            // The same pattern as above: the connection is disposed in finally whether or not the
            // query succeeds.
            dbCon = dbObj.GetConnection();

            try
            {
                ds = dbObj.ExecuteDataset(dbCon, CommandType.Text, query);            
            }
            finally
            {
                if (dbCon != null)
                    dbCon.Dispose();
            }
            return ds;
        }
    }
}
