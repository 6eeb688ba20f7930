/*
 * Queries job-reference balances and related header data for pending-item pick lists. Each public
 * method builds one SQL string, with most caller values placed inside quoted literals after
 * escapeQuotes doubles their single quotes. It then runs a single ExecuteDataset or ExecuteScalar
 * call on a new connection that is disposed before returning. Several queries first collapse
 * ItRefJobSum rows into per-base balances, keeping only groups where any of the three balance
 * totals is non-zero. That result is then joined back to the ItRefMast header for display fields.
 * Optional filters are mostly skipped when their argument is null or empty.
 */
#region Using...
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

#endregion

namespace DataAccess
{
    public class ItRefJobDB
    {
        public ItRefJobDB()
        {

        }

        /// <summary>
        /// Returns ItRefDet rows with R = 0 for one MandiMastId, with the Qty, MQty and Tqty
        /// columns and their reference ids.
        /// </summary>
        public DataSet getByMandiMastID(string mandiMastID)
        {
            DataBase dataBase = new DataBase();
            string qry = "SELECT itRefDetId, itRefMastId, MandidetId, Qty, MQty, Tqty, ItRefBaseId, EntryRefId,WorkId " +
                              "FROM ItRefDet WHERE ItRefDet.R = 0 " +
                              "AND ItRefDet.MandiMastId ='" + escapeQuotes(mandiMastID) + "'";
            DataSet myDataSet;
            using (IDbConnection mycon = dataBase.GetConnection())
            {
                myDataSet = dataBase.ExecuteDataset(mycon, CommandType.Text, qry);
            }

            return myDataSet;
        }
        #region Implementation

        /// <summary>
        /// acSubId narrows the list only when acMastId is also given; a sub-party on its own is
        /// ignored, while workID is always applied.
        /// </summary>
        public DataSet getPendingItRefJobList(string acMastId, string acSubId, string workID)
        {
            DataBase dataBase = new DataBase();
            string whereCondition = "1=1";

            if (acMastId != string.Empty && acMastId != null)
            {
                whereCondition = whereCondition + "AND ItRefJobSum.acmastid='" + escapeQuotes(acMastId) + "' ";
                if (acSubId != string.Empty && acSubId != null)
                {
                    whereCondition = whereCondition + " AND ItRefJobSum.AcsubId='" + escapeQuotes(acSubId) + "' ";
                }
            }

            // BaseWiseSum totals balances per base document, rack, master and item, and drops
            // groups whose three totals are all zero. For example, Balqty rows 5 and -5 with zero
            // MQty and TQty vanish, while 5 and -3 leave Balqty 2. It is wrapped in parentheses
            // and aliased so it can sit inside the FROM of viewQry.
            string qry = "(SELECT ItRefMastId,ItRefBaseId,ItmastId,SUM(Balqty) AS Balqty, SUM(BalMqty) AS BalMqty, SUM(BalTqty) AS BalTqty,RackId,RackName FROM ItRefJobSum WHERE " + whereCondition
                                + "AND ItRefJobSum.WorkId = '"+escapeQuotes(workID)+"'"
                                + "GROUP BY ItRefBaseId,RackId,RackName,ItRefMastId,ItmastId HAVING ( SUM(Balqty) <> 0 OR  SUM(BalMqty)<> 0 OR SUM(BalTqty) <> 0 )) AS BaseWiseSum ";

            // Each balance group is joined to the ITREFMAST header of its base document
            // (ITREFMASTID = ItRefBaseId). The party name comes from ACMAST matched on the
            // sub-party id. Rows are ordered newest date first, then by track number.
            string viewQry = "SELECT DISTINCT BaseWiseSum.ItRefMastId,BaseWiseSum.ItmastId,BaseWiseSum.ItRefBaseId,ITREFMAST.trackno,BaseWiseSum.RackName,BaseWiseSum.Balqty,BaseWiseSum.BalMqty ,BaseWiseSum.BalTqty,ITREFMAST.PartyBillNo,Acmast.Name,ITREFMAST.dt,BaseWiseSum.RackId, ITREFMAST.stockbookid,ItRefMast.acmastid,ItRefMast.Acsubid,StockBook.Name as stockbookName " +
                             "FROM ITREFMAST INNER JOIN " + qry + "ON ITREFMAST.ITREFMASTID = BaseWiseSum.ITREFBASEID AND ITREFMAST.R = 0 " +
                             "LEFT JOIN ACMAST ON ITREFMAST.ACSUBID = ACMAST.ACMASTID AND ACMAST.R = 0 " +
                             "LEFT JOIN StockBook ON ITREFMAST.stockbookid = StockBook.StockBookId AND StockBook.R = 0 " +
                             "ORDER BY ITREFMAST.DT DESC ,ITREFMAST.trackNo";

            DataSet myDataSet;


            using (IDbConnection myCon = dataBase.GetConnection())
            {
                myDataSet = dataBase.ExecuteDataset(myCon, CommandType.Text, viewQry);
            }
            return myDataSet;
        }

        /// <summary>
        /// When acsubID is given, the condition becomes only the sub-party test; otherwise it stays
        /// 1=1.
        /// </summary>
        public DataSet getAganistListByParty(string acmastID, string acsubID)
        {
            DataBase dataBase = new DataBase();

            string condition = "1=1";

            if (acsubID != null && acsubID != string.Empty)
            {
                condition = " AcSubId='" + escapeQuotes(acsubID) + "'";
            }

            // acmastID is always compared, and the result is capped at 500 rows carrying every
            // ItRefJobSum column.
            string qry = "SELECT TOP 500 * from ItRefJobSum Where acmastid='" + escapeQuotes(acmastID) + "' AND " + condition;

            DataSet myDataSet;
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                myDataSet = dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
            return myDataSet;
        }
        //code start for mandi based grn
        public DataSet getGrnDnNoPendingList(string acMastId, string acSubId, string locId)
        {
            DataBase dataBase = new DataBase();
            // The party, sub-party and location filters build on 1=1; the sub-party counts only
            // together with a party, while location applies on its own.
            string whereCondition = "1=1";

            if (acMastId != string.Empty && acMastId != null)
            {
                whereCondition = whereCondition + "AND ItRefMast.acmastid='" + escapeQuotes(acMastId) + "' ";
                if (acSubId != string.Empty && acSubId != null)
                {
                    whereCondition = whereCondition + " AND ItRefMast.Acsubid='" + escapeQuotes(acSubId) + "' ";
                }
            }
            if (locId != string.Empty && locId != null)
            {
                whereCondition = whereCondition + " AND ItRefMast.LocId='" + escapeQuotes(locId) + "' ";
            }
             // Lists headers tied to a mandi master that still have a non-zero balance in
             // MandiTrackCurSum; DISTINCT collapses a header that matches several balance rows
             // into one.
             string qry = "SELECT DISTINCT ItRefMast.MandiMastId, ItRefMast.dt, ItRefMast.trackNo, ItRefMast.PartyBillNo FROM  ItRefMast INNER JOIN MandiTrackCurSum ON ItRefMast.itRefMastId = MandiTrackCurSum.itRefMastId "+
                                "WHERE  (ItRefMast.MandiMastId IS NOT NULL) AND ItRefMast.R=0 AND ItRefMast.T=0  AND " + whereCondition + "AND (MandiTrackCurSum.BalQty<>0 OR MandiTrackCurSum.BalMQty<>0 OR MandiTrackCurSum.BalTqty<>0)";

             DataSet myDataSet;
              using (IDbConnection myCon = dataBase.GetConnection())
            {
                myDataSet = dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
            return myDataSet;
        }
        public DataSet getGRNDNPendingList(string mandiMastIDlist)
        {
            DataBase dataBase = new DataBase();
            string whereCondition="1=1";
            // mandiMastIDlist is placed inside IN ( ) exactly as given, so it must already be a
            // comma-separated SQL list; an empty string leaves the query unfiltered.
            if (mandiMastIDlist != string.Empty)
            {
                whereCondition = whereCondition + " AND ItRefJobSum.MandiMastId IN (" + mandiMastIDlist + ")";
            }
            // Keeps only items whose ItMast row has Type = 2 and R = 0, and the unit name is
            // optional through the outer join. Balances are summed per header, base, mandi, item,
            // stock book, party and rack, without dropping zero totals.
            string qry = "SELECT ItRefJobSum.ItRefMastId,ItRefJobSum.ItRefBaseId,ItRefJobSum.MandiMastId,sum(ItRefJobSum.BalQty) as BalQty,sum(ItRefJobSum.BalMQty) as BalMQty,sum(ItRefJobSum.BalTQty) as BalTQty,ItRefJobSum.Itmastid,ItRefJobSum.StockBookId,ItRefJobSum.trackNo, ItRefJobSum.PartyBillNo, ItRefJobSum.acmastid,ItRefJobSum.AcSubid,ItRefJobSum.RackId,ItMast.Itname,ItMast.CitCode,ItMast.BasicUnitId,Unit.UnitName FROM ItRefJobSum INNER JOIN ItMast ON ItRefJobSum.itmastid = ItMast.ItMastID AND ItMast.R = 0 AND ItMast.Type = 2 LEFT OUTER JOIN Unit ON ItMast.BasicUnitId = Unit.UnitId AND Unit.R = 0 WHERE " + whereCondition + " GROUP BY ItRefJobSum.ItRefMastId,ItRefJobSum.ItRefBaseId,ItRefJobSum.MandiMastId,ItRefJobSum.Itmastid,ItRefJobSum.StockBookId,ItRefJobSum.trackNo, ItRefJobSum.PartyBillNo,ItRefJobSum.acmastid,ItRefJobSum.AcSubid,ItRefJobSum.RackId,ItMast.Itname,ItMast.CitCode,ItMast.BasicUnitId,Unit.UnitName";
            DataSet myDataSet;
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                myDataSet = dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
            return myDataSet;
        }
        public DataSet getPendingItRefJobListByItmastID(string itmastID, string workID)
        {
            DataBase dataBase = new DataBase();
            // Same two-step shape as getPendingItRefJobList, but filtered by item and work id and
            // grouped only by base document and rack, so ItRefMastId and ItmastId are not
            // returned.
            string qry = "(SELECT ItRefBaseId,SUM(Balqty) AS Balqty, SUM(BalMqty) AS BalMqty, SUM(BalTqty) AS BalTqty,RackId,RackName FROM ItRefJobSum WHERE ItRefJobSum.ItmastId ='" + escapeQuotes(itmastID) + "'"
                                +"AND ItRefJobSum.WorkId = '"+ escapeQuotes(workID)+"'"
                                +"GROUP BY ItRefBaseId,RackId,RackName HAVING ( SUM(Balqty) <> 0 OR  SUM(BalMqty)<> 0 OR SUM(BalTqty) <> 0 )) AS BaseWiseSum ";

            string viewQry = "SELECT BaseWiseSum.ItRefBaseId,ITREFMAST.trackno,BaseWiseSum.RackName,BaseWiseSum.Balqty,BaseWiseSum.BalMqty ,BaseWiseSum.BalTqty,ITREFMAST.PartyBillNo,Acmast.Name,ITREFMAST.dt,BaseWiseSum.RackId, ITREFMAST.stockbookid,ItRefMast.acmastid,ItRefMast.Acsubid,StockBook.Name as stockbookName " +
                             "FROM ITREFMAST INNER JOIN " + qry + "ON ITREFMAST.ITREFMASTID = BaseWiseSum.ITREFBASEID AND ITREFMAST.R = 0 " +
                             "LEFT JOIN ACMAST ON ITREFMAST.ACSUBID = ACMAST.ACMASTID AND ACMAST.R = 0 " +
                             "LEFT JOIN StockBook ON ITREFMAST.stockbookid = StockBook.StockBookId AND StockBook.R = 0 " +
                             "ORDER BY ITREFMAST.DT DESC ,ITREFMAST.trackNo";
            DataSet myDataSet;
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                myDataSet = dataBase.ExecuteDataset(myCon, CommandType.Text, viewQry);
            }
            return myDataSet;
        }
        /// <summary>
        /// Returns the mid of the MandiMast row with R = 0 and T = 0 as a string, or an empty
        /// string when the call returns null.
        /// </summary>
        public string getMid(string mandiMastID)
        {
            DataBase dataBase = new DataBase();

            string qry = "SELECT mid FROM MandiMast WHERE (R = 0) AND (T = 0) AND MandiMastId = '" + escapeQuotes(mandiMastID) + "'";
            object qryResult;
            using (IDbConnection myCon = dataBase.GetConnection())
            {
              qryResult =  dataBase.ExecuteScalar(myCon, CommandType.Text, qry);
            }

            if (qryResult != null)
                return qryResult.ToString();
            else
                return string.Empty;
        }

        #endregion

        #region Outside Processing

        /// <summary>
        /// Gets the Customer List against Des Ac-Sub. Copy From The Normal GRN.
        /// </summary>
        /// <param name="acmastID">Pass Env.AcMastOutsideParty for Outside Party or For Inter Transfer Pass The Respective Des Party</param>
        /// <param name="acsubID">Pass the Customer ID</param>
        /// <returns></returns>
        public DataSet getJWAganistListByParty(string acmastID, string acsubID, string itMastID, string locID)
        {
            DataBase dataBase = new DataBase();

            // acmastID is always matched. The sub-party, item and location tests are each appended
            // only when given, whereas getAganistListByParty replaces its condition instead.
            string condition = "1=1";

            if (acsubID != null && acsubID != string.Empty)
            {
                condition = condition + "AND  ItRefJobSum.AcSubId='" + escapeQuotes(acsubID) + "'";
            }
            if (itMastID != null && itMastID != string.Empty)
            {
                condition = condition + "AND ItRefJobSum.ItMastId='" + escapeQuotes(itMastID) + "'";
            }
            if (locID != null && locID != string.Empty)
            {
                condition = condition + "AND ItRefJobSum.LocId='" + escapeQuotes(locID) + "'";
            }

            // Header fields come from ItRefMastAll, while the rack name and voucher prefix come
            // from optional outer joins to Rack and VoucherBillTypeGrp; TOP 500 caps the rows.
            string qry = "SELECT TOP 500  ItRefMastAll.itRefMastId,ItRefMastAll.trackno,ItRefMastAll.ItRefBaseId,ItRefMastAll.acmastid, ItRefMastAll.Name,ItRefMastAll.stockbookName,ItRefMastAll.Acsubid, ItRefMastAll.PartyBillNo,ItRefMastAll.dt, ItRefMastAll.stockbookid, ItRefJobSum.BalQty, ItRefJobSum.BalMQty,ItRefJobSum.BalTqty, ItRefJobSum.RackId ,Rack.Name AS RackName,VoucherBillTypeGrp.Pfix AS VcPfix ,ItRefJobSum.ItmastId "
                        + "FROM ItRefJobSum  INNER JOIN ItRefMastAll ON ItRefJobSum.itRefMastId = ItRefMastAll.itRefMastId  "
                        + "LEFT OUTER JOIN Rack ON ItRefJobSum.RackId = Rack.rackid  LEFT OUTER JOIN VoucherBillTypeGrp ON ItRefMastAll.VcTypeId = VoucherBillTypeGrp.VoucherBillTypeId  "
                        + "WHERE ItRefJobSum.AcMastId='" + escapeQuotes(acmastID) + "' AND " + condition;

            DataSet myDataSet;
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                myDataSet = dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }

            return myDataSet;
        }

        #endregion

        /// <summary>
        /// Doubles every single quote so a value stays inside its '...' literal, e.g. it's becomes
        /// it''s. A null stays null, and concatenating it inserts nothing, so the query compares
        /// against an empty literal.
        /// </summary>
        private static string escapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
