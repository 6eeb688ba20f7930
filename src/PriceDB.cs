/*
 * Reads and writes price (rate) data through the shared DataBase helper, which supplies
 * connections, commands and dataset execution. Each public method creates its own DataBase and
 * opens a connection in a using block, so no connection or state is shared between calls. Most
 * lookups build SQL text by concatenating caller values after doubling single quotes with
 * escapeSql, and return a DataSet or, for the discount lookup, a double. Saving goes through post,
 * which prepares the dataset, records tracking data and applies the update inside one
 * ReadCommitted transaction before committing.
 */
using System;
using System.Data;
using Common;
using System.Data.Common;
using System.Data.SqlClient;

namespace DataAccess
{
    public class PriceDB
    {
        public PriceDB()
        {
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a '...' literal in the SQL text, for
        /// example O'Brien becomes O''Brien. Null comes back as null, and concatenating null in C#
        /// adds nothing, so the literal becomes ''.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs the GetRateList stored procedure with the price list id and date bound as
        /// parameters rather than concatenated. dt is bound with DbType.DateTime, so its text must
        /// convert to a date.
        /// </summary>
        public DataSet getPriceList(string PriceID, string dt)
        {

            DataBase db = new DataBase();
            IDbConnection conn = null;
            using (conn = db.GetConnection())
            {
                DbCommand dbCommand = db.getStoredProcCommand("GetRateList");
                dbCommand.CommandType = CommandType.StoredProcedure;
                db.addInParameter(dbCommand, "@pricelistid", DbType.String, PriceID);
                db.addInParameter(dbCommand, "@dt", DbType.DateTime, dt);
                DataSet ds = db.ExecuteDataset(conn, dbCommand);
                return ds;
            }
        }

        /// <summary>
        /// Passes the caller's PriceDS, the connection and the RatemastID key column to
        /// DataBase.FillDatasetByID. The method returns nothing, so any result has to come back
        /// through ds.
        /// </summary>
        public void fillByID(Common.PriceDS ds, string ratemastId)
        {
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {

                db.FillDatasetByID(ds, conn, "RatemastID", ratemastId);

            }
        }

        private void replanceTranNo(Common.PriceDS ds)
        {
            string tranno = TranDB.getTranNo(); //overwrite tranno
            //replace tranno
            DataRow dr = ds.Tables["RateMast"].Rows[0];
            dr["TNo"] = tranno;
        }

        /// <summary>
        /// TrackUpdate must run before UpdateDataset, as the comment below notes, and Commit only
        /// after both succeed. Any exception is rethrown as a DALException carrying the message
        /// with " [Updatefailure]" appended, the original exception and the dataset. Callers
        /// therefore get either true or an exception, never false.
        /// </summary>
        public bool post(Common.PriceDS ds, Common.EntryEnum entry)
        {

            try
            {
                DataBase db = new DataBase();

                //Data pre-processing 
                db.prepareDsForUpdation(ds, "RateMast", entry);
                using (IDbConnection conn = db.GetConnection())
                {
                    //Initialize the Transaction
                    IDbTransaction tran = conn.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                    //Track Original and Current Stamps
                    //set it before dataset updation
                    db.TrackUpdate(ds, entry, tran, "RateMast", "RateMastId");

                    // Copies the RateMast row's RateMastId into the first LogMast row's LogDesc.
                    // Both tables must exist in ds and have at least one row, or the indexing
                    // throws and the catch wraps it. Because it runs after TrackUpdate, it sees
                    // whatever RateMastId that call leaves in place.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["RateMast"].Rows[0]["RateMastId"];
                    //Start the update in the DataBase                                            

                    db.UpdateDataset(ds, entry, tran, "RateMast", "RateMastId");

                    // Reached only if TrackUpdate and UpdateDataset both returned without
                    // throwing.
                    tran.Commit();

                    return true;

                }

            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);

            }


        }
        /// <summary>
        /// Lists the entries of one price list: id, rtno as NO, date, and uid as USERID. Only
        /// RateMast rows with R=0 and T=0 are kept, ordered by date ascending and then tno
        /// descending. Nothing from AllMast is selected, and the text from
        /// Common.Settings.dbNoLockString follows each table name.
        /// </summary>
        public DataSet getPriceEntryList(string Parentid)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT RateMast.RateMastId,ratemast.rtno AS NO,RateMast.Dt ,ratemast.uid as USERID  " +
                      " from RateMast  " + Common.Settings.dbNoLockString + "  " +
                      " LEFT OUTER JOIN AllMast  " + Common.Settings.dbNoLockString +
                      " ON RateMast.pricelistid = AllMast.AllMastId " +
                      " where ratemast.R=0 and ratemast.T=0 " +
                      " and RATEMAST.PricelistId='" + escapeSql(Parentid) + "'" +
                      "  " + "order by RateMast.dt , RateMast.tno desc";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, strSql);

            }

        }
        /// <summary>
        /// Returns item id, name and CitCode for each RateDet line of one RateMast, skipping lines
        /// where the detail row or the item row has a non-zero R or T. An item used on several
        /// lines appears once per line.
        /// </summary>
        public DataSet getItemnNoValueListByRatemastId(string ratemastID)
        {
            DataBase db = new DataBase();
            string strSql = " SELECT RateDet.ItmastId, ItMast.ItName, ItMast.CitCode  " +
                            " FROM RateDet  " + Common.Settings.dbNoLockString + "  " +
                            " INNER JOIN ItMast  " + Common.Settings.dbNoLockString + "  " +
                            " ON RateDet.ItmastId = ItMast.ItMastID " +
                            " WHERE " +
                            " RateDet.R = 0 AND" +
                            " RateDet.T = 0 AND Itmast.R = 0 AND Itmast.T = 0 " +
                            " AND RateDet.RateMastId = '" + escapeSql(ratemastID) + "'";

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, strSql);

            }
        }
        /// <summary>
        /// Returns the sale unit id and unit name for each RateDet line of a RateMast, filtering
        /// RateDet on T=0 and Unit on both R and T. Because of the INNER JOIN, lines with a null
        /// ItSaleUnitId drop out.
        /// </summary>
        public DataSet getUnitListByRatemastId(string ratemastID)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT RateDet.ItSaleUnitId,Unit.UnitName FROM RateDet " +
                            Common.Settings.dbNoLockString + "  "

                            + " INNER JOIN Unit " + Common.Settings.dbNoLockString + "  "

                            + " ON RateDet.ItSaleUnitId = Unit.UnitId " +
                            " WHERE Unit.T = 0 AND Unit.R = 0 " +
                            "AND rateDet.T = 0 " +
                            " AND RateDet.RatemastId ='" + escapeSql(ratemastID) + "'";

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, strSql);

            }
        }


        /// <summary>
        /// Same shape as the unit query but joined to itsub for Batchno. RateDet lines without an
        /// itsubid are excluded by the INNER JOIN.
        /// </summary>
        public DataSet getBatchListByRatemastId(string ratemastID)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT RateDet.itsubid,itsub.Batchno FROM RateDet " +

                               Common.Settings.dbNoLockString + "  "

                            + " INNER JOIN itsub " + Common.Settings.dbNoLockString + "  "

                            + " ON RateDet.itsubid = itsub.Itsubid WHERE Itsub.T = 0 AND Itsub.R = 0 " +
                            "AND rateDet.T = 0 " +
                            " AND RateDet.RatemastId ='" + escapeSql(ratemastID) + "'";

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, strSql);

            }
        }





        /// <summary>
        /// Returns Itmastid and citcode for each RateDet line with T=0 of the RateMast, keeping
        /// only items with R=0 and T=0.
        /// </summary>
        public DataSet getCitListByRatemastId(string ratemastID)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT RateDet.Itmastid,Itmast.citcode FROM RateDet " +
                            Common.Settings.dbNoLockString + "  "

                            + " INNER JOIN Itmast " + Common.Settings.dbNoLockString + "  "

                            + " ON RateDet.itmastid = Itmast.itmastid WHERE Itmast.T = 0 AND Itmast.R = 0 " +
                            "AND rateDet.T = 0 " +
                            " AND RateDet.RatemastId ='" + escapeSql(ratemastID) + "'";

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, strSql);

            }
        }

        /// <summary>
        /// Returns PricelistID and mid for one RateMast row with T=0 and R=0. An empty table means
        /// no such row matched.
        /// </summary>
        public DataSet getentityproperty(string rateMastId)
        {

            DataBase db = new DataBase();

            string strSql = "SELECT RateMast.PricelistID, RateMast.mid FROM RateMast  "
                                     + Common.Settings.dbNoLockString
                                     + "WHERE (RateMast.T = 0) AND (RateMast.R = 0) "
                                     + "AND RateMast.RateMastId='" + escapeSql(rateMastId) + "'";

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, strSql);

            }
        }
        /// <summary>
        /// Finds the newest rate for an item under a price list, narrowed by unit, sub item and
        /// optional date, and also reads the item's pipemtr and pipeton from itall. The result
        /// holds a "Rate" table with at most one row and an "Item" table.
        /// </summary>
        public System.Data.DataSet getItemRate(object itmastId, object pricelistId, object itUnitId, object itSubId, object dt)
        {

            DataSet dsRate = new DataSet();

            DataBase db = new DataBase();

            string strSql = string.Empty;


            // Without an item and a price list no rate can be chosen, so an empty DataSet with no
            // tables is returned and the database is never opened.
            if (itmastId == System.DBNull.Value || itmastId.ToString() == String.Empty || pricelistId == System.DBNull.Value || pricelistId == null || pricelistId.ToString() == String.Empty)
            {
                return dsRate;
            }

            // strSql collects only the WHERE conditions. Each later condition is appended with a
            // leading " and ".
            strSql = strSql + "RateDet.ItmastId = '" + escapeSql(itmastId.ToString()) + "'";

            // With a date, only rates dated on or before the text returned by
            // Common.Utility.CleanDate qualify. Without one, every date qualifies.
            if (dt != System.DBNull.Value && dt.ToString() != String.Empty)
            {
                strSql = strSql + " and RateDet.dt <= '" + escapeSql(Common.Utility.CleanDate(dt.ToString())) + "'";
            }


            if (pricelistId != System.DBNull.Value && pricelistId.ToString() != String.Empty)
            {
                strSql = strSql + " and RateDet.pricelistid ='" + escapeSql(pricelistId.ToString()) + "'";
            }


            // A missing unit or sub item is not a wildcard; it matches only lines whose column is
            // NULL. For example, itUnitId DBNull with itSubId S1 gives "itsaleunitid is null and
            // itsubId = 'S1'".
            if (itUnitId != DBNull.Value && itUnitId.ToString() != String.Empty)
            {
                strSql = strSql + " and RateDet.itsaleunitid = '" + escapeSql(itUnitId.ToString()) + "'";
            }
            else
            {
                strSql += " and RateDet.itsaleunitid  is null";
            }

            if (itSubId != DBNull.Value && itSubId.ToString() != String.Empty)
            {
                strSql = strSql + " and RateDet.itsubId = '" + escapeSql(itSubId.ToString()) + "'";
            }
            else
            {
                strSql += " and RateDet.itsubId is null";
            }

            using (IDbConnection conn = db.GetConnection())
            {

                // TOP 1 with ORDER BY dt desc, tno desc picks the newest line, and when two lines
                // share a date the RateMast with the higher tno wins. Only RateMast rows with r=0
                // and t=0 take part.
                string strItemSql = "SELECT top 1 RateDet.Rate , RateDet.RatePer,RatePerItem FROM  RateDet  " + Common.Settings.dbNoLockString + "  " +
                " inner join ratemast  " + Common.Settings.dbNoLockString + " on ratedet.ratemastid= ratemast.ratemastid and ratemast.r=0 and ratemast.t=0  WHERE " +
                strSql + " order by RateDet.dt desc ,ratemast.tno desc";



                // The single result set is mapped to a table named Rate. The rate query and the
                // item query run one after the other on the same connection.
                db.FillDataset(conn, CommandType.Text, strItemSql, dsRate, new string[] { "Rate" });



                // The item values depend only on the item, not on price list, unit or date, and go
                // into a separate "Item" table.
                string strUnitSql = "SELECT itall.itmastid,Itall.pipemtr,itall.pipeton FROM itall WHERE (R = 0) AND (T = 0) AND  ItMastID = '" + escapeSql(itmastId.ToString()) + "'";


                db.FillDataset(conn, CommandType.Text, strUnitSql, dsRate, new string[] { "Item" });


            }
            return dsRate;
        }

        /// <summary>
        /// Lists every type 2 item and unit from ItMastUnit, with its ItSub batches where present,
        /// next to its latest rate under a price list up to toDate. Rows without a rate show rate
        /// 0.000, and every row carries NewRate 0.000. itemcondiString is appended after "and" as
        /// the rest of the WHERE clause, so it must be a complete SQL predicate.
        /// </summary>
        public DataSet getPriceListByCondi(string priceListId, String toDate, string itemcondiString, string locID, string secID)
        {

            DataBase db = new DataBase();
            // For each itmastid, itsaleunitid and itsubid, LatestRdt keeps the row whose dt text
            // (style 120) joined with tno is the text maximum. A later date therefore wins
            // whatever its tno, and tno decides between rows on the same date. Rates join back on
            // item, unit and isnull(itsubid,''), so an item row with no batch matches a rate line
            // whose itsubid is null.
            string strSql = "SELECT ItMastUnit.ItMastID,ItMastUnit.ItName, ItMastUnit.CitCode,ItMastUnit.ItParentId,ItMastUnit.ItGrpName, ItMastUnit.UnitId,ItMastUnit.UnitName,"

            + " ItMastUnit.pipeProductId,ItMastUnit.pipeDimId,ItMastUnit.pipeSizeId,ItMastUnit.pipeGaugeId,ItMastUnit.MakeMastId,itsub.ItSubid,itsub.batchno, "

            + " ItMastUnit.ProductName,ItMastUnit.DimName,ItMastUnit.sizeName,ItMastUnit.Gaugename,ItMastUnit.makename,"

            + " LatestRdt.pricelistid,LatestRdt.dt,isnull(LatestRdt.rate,0.000) as rate,0.000 as NewRate,LatestRdt.OldRatePer FROM  ItMastUnit  " + Common.Settings.dbNoLockString + "  "

            + " LEFT outer JOIN ItSub  " + Common.Settings.dbNoLockString + "  "

            + " ON   ItMastUnit.ItMastId =ItSub.ITMastId and itsub.r=0 "
            + " LEFT Join  (select ratedet.itmastid,ratedet.itsaleunitid,ratedet.itsubid,ratedet.pricelistid,ratedet.dt,isnull(ratedet.rate,0.000) as rate,0.000 as NewRate,ratedet.RatePer as OldRatePer from ratedet  " + Common.Settings.dbNoLockString + "  "

                            + " inner join "

           + " ratemast  " + Common.Settings.dbNoLockString + "  "

           + " on ratedet.ratemastid=ratemast.ratemastid where  RateDet.R = 0 AND RateMast.R = 0 and RateMast.T = 0  and "

           + " ratedet.itmastid+ratedet.itsaleunitid+isnull(ratedet.itsubid,'')+convert(char(20),ratedet.dt,120)+ratemast.tno in(select maxrdet.itmastid+maxrdet.itsaleunitid+isnull(maxrdet.itsubid,'')+max(convert(char(20),maxrdet.dt,120)+maxrmast.tno) from ratedet maxrdet  " + Common.Settings.dbNoLockString + "  "

           + " inner join "

           + " ratemast  maxrmast " + Common.Settings.dbNoLockString + "  "

           + " on maxrdet.ratemastid=maxrmast.ratemastid where maxrdet.r=0 and maxrmast.r=0 and maxrmast.t=0 and maxrdet.dt<=isnull('" + escapeSql(toDate) + "',maxrdet.dt) and maxrmast.pricelistid=isnull('" + escapeSql(priceListId) + "',maxrmast.pricelistid)"

           + " group by maxrdet.itmastid,maxrdet.itsaleunitid,maxrdet.itsubid)) as LatestRdt ON"

            + " ItMastUnit.Itmastid=LatestRdt.ItMastId and ItMastUnit.UnitId=LatestRdt.ItSaleUnitId "

            + " and  isnull(itsub.itsubid,'') = isnull(LatestRdt.itsubid,'') where itMastUnit.type=2 and " + itemcondiString +

            "order by ItMastUnit.ItName,ItMastUnit.ItMastID,ItMastUnit.CitCode,ItMastUnit.UnitId,ItMastUnit.UnitName,ItMastUnit.ProductName,ItMastUnit.DimName,ItMastUnit.sizeName,ItMastUnit.Gaugename,ItMastUnit.makename,itsub.ItSubid,itsub.batchno " +
            ",LatestRdt.pricelistid,LatestRdt.dt,LatestRdt.rate "
            + "";

            using (IDbConnection conn = db.GetConnection())
            {

                return db.ExecuteDataset(conn, CommandType.Text, strSql);

            }


        }

        /// <summary>
        /// Uses the same filters and newest-first ordering as getItemRate, but reads DiscountRate
        /// from the chosen RateDet line. It returns 0 when the item or price list is missing, or
        /// when no line matches.
        /// </summary>
        public double getItemDiscountRate(object itmastId, object pricelistId, object itUnitId, object itSubId, object dt, object strRatePer)
        {
            DataBase db = new DataBase();
            string strSql = string.Empty;
            if (itmastId == System.DBNull.Value || itmastId.ToString() == String.Empty || pricelistId == System.DBNull.Value || pricelistId == null || pricelistId.ToString() == String.Empty)
            {
                return 0;
            }

            #region  Looking for Query
            strSql = strSql + "RateDet.ItmastId = '" + escapeSql(itmastId.ToString()) + "'";

            if (dt != System.DBNull.Value && dt.ToString() != String.Empty)
            {
                strSql = strSql + " and RateDet.dt <= '" + escapeSql(Common.Utility.CleanDate(dt.ToString())) + "'";
            }


            if (pricelistId != System.DBNull.Value && pricelistId.ToString() != String.Empty)
            {
                strSql = strSql + " and RateDet.pricelistid ='" + escapeSql(pricelistId.ToString()) + "'";
            }


            if (itUnitId != DBNull.Value && itUnitId.ToString() != String.Empty)
            {
                strSql = strSql + " and RateDet.itsaleunitid = '" + escapeSql(itUnitId.ToString()) + "'";
            }
            else
            {
                strSql += " and RateDet.itsaleunitid  is null";
            }

            if (itSubId != DBNull.Value && itSubId.ToString() != String.Empty)
            {
                strSql = strSql + " and RateDet.itsubId = '" + escapeSql(itSubId.ToString()) + "'";
            }
            else
            {
                strSql += " and RateDet.itsubId is null";
            }
            #endregion

            DataSet dsdiscount = new DataSet();
            using (IDbConnection conn = db.GetConnection())
            {
                string strItemSql = "SELECT top 1 RateDet.DiscountRate , RateDet.DiscountAmt FROM  RateDet  " + Common.Settings.dbNoLockString + "  " +
              " inner join ratemast  " + Common.Settings.dbNoLockString + " on ratedet.ratemastid= ratemast.ratemastid and ratemast.r=0 and ratemast.t=0  WHERE " +
              strSql + " order by RateDet.dt desc ,ratemast.tno desc";
                dsdiscount = db.ExecuteDataset(conn, CommandType.Text, strItemSql);
            }
            double discountratevalue = 0;
            if (dsdiscount.Tables[0].Rows.Count != 0)
            {
                // TOP 1 guarantees at most one row; its DiscountRate text is parsed into the
                // returned value.
                discountratevalue = double.Parse(dsdiscount.Tables[0].Rows[0]["DiscountRate"].ToString());
            }
            return discountratevalue;
        }


        /// <summary>
        /// Like getPriceEntryList, but keeps only entries that have a RateDet line with R=0 and T=0
        /// for the given item, newest date first. An entry with several lines for that item appears
        /// once per line because of the INNER JOIN.
        /// </summary>
        public DataSet getPriceEntryListByItmastId(string Parentid,string strItMastId)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT RateMast.RateMastId,ratemast.rtno AS NO,RateMast.Dt ,ratemast.uid as USERID  " +
                            " from RateMast  " + Common.Settings.dbNoLockString + "  " +
                            " LEFT OUTER JOIN AllMast  " + Common.Settings.dbNoLockString +
                            " ON RateMast.pricelistid = AllMast.AllMastId " +
                            " Inner Join RateDet " + Common.Settings.dbNoLockString + 
                            "  On RateMast.RateMAstID = RateDet.RateMAstID " +
                            "  where ratemast.R=0  and ratemast.T=0 " +
                            " and RATEMAST.PricelistId='" + escapeSql(Parentid) + "'" +
                            " and RateDet.ItMastId ='" + escapeSql(strItMastId) + "'" +
                            " and RateDet.R =0 and RateDet.T = 0 "+
                            " order by RateMast.dt desc";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, strSql);

            }

        }

    }
}
