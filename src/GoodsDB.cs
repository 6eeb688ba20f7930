/*
 * Reads and saves goods entries kept in a GoodsDS with one GoodsMast header row and child tables
 * such as ItRefMast, ItRefDet, GoodsAdd and LogMast. post is the save path: it numbers a new
 * entry, copies the header TNO onto child rows, checks manual numbers and sets track numbers and
 * the log text from BillNo. It then writes ItRefMast and GoodsMast within the caller's
 * transaction. The query methods each open their own connection, run one SQL text and return a
 * DataSet or a scalar. Single ids pass through escapeSql, while condition and order strings and
 * the IN lists of the two ItRefDet queries go in as given.
 */
using System;
using System.Linq;
using Common;
using System.Data;
using System.Data.SqlClient;
using Common.Model;

namespace DataAccess
{
    public class GoodsDB
    {
        public GoodsDB() { }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal; for example
        /// it's becomes it''s. Null stays null and adds nothing when concatenated.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region PostAndUpdate
        /// <summary>
        /// Saves one entry inside the caller's transaction, and the steps run in a fixed order.
        /// BillNo must be set before it is validated, copied to track numbers and written to the
        /// log row, and TNO must be on the child rows before ItRefMast is written. Any exception,
        /// including the Duplicate Number check, is rethrown as DALException with [Updatefailure]
        /// appended and the dataset attached.
        /// </summary>
        public bool post(GoodsDS ds, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            try
            {
                dataBase.TrackUpdate(ds, entry, tran, "GoodsMast", "GoodsMastId");
                #region NumberManagemnt/Creation
                // Only new entries get a number here; an edited entry keeps the BillNo already in
                // its header row.
                if (entry == EntryEnum.New) //This entry code is Necessary
                {
                    replanceNewNo(ds,tran,dataBase);
                }
                #endregion
                #region DsDataChaneges

                replanceTranNoToOthers(ds);//Replancing your billmastTNO in all your campnnet tyablePrimary Key.

                #endregion
                if (!validateNumber(ds, tran, dataBase))
                {
                    throw new Exception("Duplicate Number");
                }

                updateTrackNo(ds,  tran, dataBase);

                // The log row's description becomes the final BillNo; LogMast must hold at least
                // one row or this throws, and that ends up as DALException.
                ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["GoodsMast"].Rows[0]["BillNo"];

                // ItRefMast rows, now carrying TNO and trackno, are written first, then the
                // GoodsMast save follows with the PrepareDSForUpdation flag set.
                dataBase.UpdateDataset(ds, entry, tran, ds.Tables["ItRefMast"]);
                // ExtendedProperties.Add throws on a key that is already present, so the dataset
                // passed in must not already carry PrepareDSForUpdation.
                ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
                dataBase.UpdateDataset(ds, entry, tran, "GoodsMast", "GoodsMastId");
                return true;
            }
            catch (Exception ex)
            {
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
        }
        #endregion

        /// <summary>
        /// Stamps the header row with a number from TranDB.getTranNo. post does not call this; it
        /// copies whatever TNO the header already holds.
        /// </summary>
        public void replanceTranNo(GoodsDS ds)
        {
            ds.Tables["GoodsMast"].Rows[0]["TNO"] = TranDB.getTranNo();
        }
        /// <summary>
        /// Copies the header's TNO onto each ItRefMast, ItRefDet and LogMast row that is not
        /// deleted. Deleted rows are skipped because their current values can't be written.
        /// </summary>
        private void replanceTranNoToOthers(GoodsDS ds)
        {
            foreach (DataRow dr in ds.Tables["ItRefMast"].Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    dr["TNO"] = ds.Tables["GoodsMast"].Rows[0]["TNO"];
                }
            }
            foreach (DataRow dr in ds.Tables["ItRefDet"].Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    dr["TNO"] = ds.Tables["GoodsMast"].Rows[0]["TNO"];
                }
            }
            foreach (DataRow dr in ds.Tables["LogMast"].Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    dr["TNO"] = ds.Tables["GoodsMast"].Rows[0]["TNO"];
                }
            }

        }

        /// <summary>
        /// Sets the bill number on the header row. When NoEntryType is 0, it asks NomastDB for a
        /// new number, using the branch prefixes of the location and section and the entry date,
        /// and stores all four parts. Any other value builds BillNo from the typed parts: Pfix '
        /// GR', Vcno '105 ' and Sfix '/A' give GR105/A.
        /// </summary>
        private void replanceNewNo(GoodsDS ds, IDbTransaction tran, DataBase dataBase)
        {
            DataRow drBillMast = ds.Tables["GoodsMast"].Rows[0];
            if (drBillMast["NoEntryType"].ToString() == "0")//If Auto Generate Mannual then It Valid or Not Checked.
            {
                LocDB locDB = new LocDB();
                string pBrPfx = locDB.getBrPfix(drBillMast["LOCID"].ToString());
                string sBrPfx = locDB.getBrPfix(drBillMast["SECID"].ToString());
                string strNoMastId = drBillMast["NoMastId"].ToString();
                string strLocId = drBillMast["LocId"].ToString();
                string strSecId = drBillMast["SecId"].ToString();
                // The date is parsed from its string form, so it follows the current culture's
                // date format.
                DateTime dt = DateTime.Parse(drBillMast["dt"].ToString());
                NomastDB noMast = new NomastDB();
                Number no = noMast.newBillNo(strNoMastId, strLocId, strSecId, pBrPfx, sBrPfx, dt, tran, dataBase);                                                                    //Creation New Number
                drBillMast["BillNo"] = no.no;
                drBillMast["Pfix"] = no.pPfix;
                drBillMast["Vcno"] = no.vcNo;
                drBillMast["Sfix"] = no.sPfix;
                return;
            }
            drBillMast["BillNo"] = drBillMast["Pfix"].ToString().Trim() + drBillMast["Vcno"].ToString().Trim() + drBillMast["Sfix"].ToString().Trim();//If Manual then Number Create
        }

        /// <summary>
        /// Gives each non-deleted ItRefMast row the header BillNo as its trackno. When GoodsAdd's
        /// StockAge is not 0, rows with RefType 1 keep their trackno: StockAge 2 with RefType 1
        /// leaves the row unchanged, while StockAge 0 overwrites it whatever the RefType.
        /// </summary>
        private void updateTrackNo(GoodsDS ds, IDbTransaction tran, DataBase dataBase)
        {
            for (int nRow = 0; nRow < ds.Tables["ItRefMast"].Rows.Count; nRow++)
            {
                DataRow drVt = ds.Tables["ItRefMast"].Rows[nRow];
                if (drVt.RowState != DataRowState.Deleted)
                {
                    if (ds.Tables["GoodsAdd"].Rows[0]["StockAge"].ToString() == "0" || ds.Tables["ItRefMast"].Rows[nRow]["RefType"].ToString() != "1")//Opening Stock
                    {
                        drVt["trackno"] = ds.Tables["Goodsmast"].Rows[0]["BillNo"];
                    }
                }
            }
        }

        #region fillByMethods

        /// <summary>
        /// Fills the dataset by GoodsMastId on a new connection, outside any transaction.
        /// </summary>
        public void fillByID(GoodsDS ds, string goodsMastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, conn, "GoodsMastId", goodsMastId);
            }
        }
        #endregion

        /// <summary>
        /// Only manually entered numbers, where NoEntryType is not 0, are checked through
        /// validateMannualNo using BillNo and Dt; generated numbers count as valid.
        /// </summary>
        private bool validateNumber(GoodsDS ds, IDbTransaction tran, DataBase dataBase)
        {
            bool isValid = true;
            if (ds.Tables["Goodsmast"].Rows[0]["NoEntryType"].ToString() != "0")
            {
                NomastDB noMast = new NomastDB();
                isValid = noMast.validateMannualNo(ds.Tables["Goodsmast"].Rows[0], ds.Tables["Goodsmast"], "BillNo", "Dt", tran, dataBase);
            }
            return isValid;
        }

        /// <summary>
        /// Lists item id, name and code for each detail line of one entry; lines whose item row has
        /// T or R set are dropped by the inner join.
        /// </summary>
        public DataSet getItemnNoValueListByGoodsMastId(string goodsMastId)
        {
            DataBase db = new DataBase();
            string strCmd = " SELECT GoodsDet.ItmastId, ItMast.ItName, ItMast.CitCode " +
                            " FROM GoodsDet INNER JOIN ItMast ON GoodsDet.ItmastId = ItMast.ItMastID " +
                            " WHERE GoodsDet.R = 0 AND ItMast.T = 0 AND ItMast.R = 0 " +
                            " AND GoodsDet.GoodsMastId = '" + escapeSql(goodsMastId) + "'";

            DataSet ds;
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strCmd);
            }

            return ds;
        }

        /// <summary>
        /// Returns the entry's mid, or an empty string when the scalar is null; a DBNull column
        /// also becomes an empty string through ToString.
        /// </summary>
        public string getMid(string goodsMastID)
        {
            DataBase dataBase = new DataBase();
            string strCmd = "SELECT mid FROM GoodsMast WHERE (R = 0) AND GoodsMastId = '" + escapeSql(goodsMastID) + "'";
            object obj;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(conn, CommandType.Text, strCmd);
            }
            if (obj != null) { return obj.ToString(); }
            return string.Empty;
        }

        /// <summary>
        /// dCondi goes after WHERE GoodsMast.R = 0 AND as given and may refer to GoodsMast,
        /// GoodsAdd or Account. The outer joins keep entries with no address or account, and the
        /// newest TNo comes first.
        /// </summary>
        public DataSet getGoodsListByCondi(string dCondi)
        {
            DataBase dataBase = new DataBase();
            string strCmd = "SELECT GoodsMast.GoodsMastId,GoodsMast.BillNo,GoodsMast.VcNo,GoodsMast.Dt,GoodsMast.Totamt, " +
                            " GoodsMast.LocId, GoodsMast.SecId, GoodsAdd.Name,GoodsAdd.Add1,GoodsAdd.add2, " +
                            " GoodsAdd.Add3, GoodsAdd.post, GoodsAdd.PinCode, " +
                            " GoodsAdd.PhoneCode,GoodsAdd.PhoneNo,Account.Account,Account.Pfix,GoodsMast.Remark  " +
                            " FROM GoodsMast LEFT OUTER JOIN GoodsAdd ON GoodsMast.GoodsmastId = GoodsAdd.GoodsmastId AND GoodsAdd.R = 0 " +
                            " LEFT OUTER JOIN Account ON Goodsmast.AcmastId = Account.AcmastId " +
                            " WHERE GoodsMast.R = 0 " +
                            " AND " + dCondi + " ORDER BY GoodsMast.TNo DESC ";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;
        }

        /// <summary>
        /// Convert.ToDateTime turns a null result into DateTime.MinValue instead of throwing.
        /// </summary>
        public DateTime getGrnDnDt(string goodsmastID)
        {
            DataBase dataBase = new DataBase();
            string strCmd = "SELECT Dt FROM GoodsMast WHERE R = 0 AND GoodsMastId ='" + escapeSql(goodsmastID) + "'";
            object obj;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(conn, CommandType.Text, strCmd);
            }
            return Convert.ToDateTime(obj);
        }

        /// <summary>
        /// Pairs each detail line of the entry with its ItSub batch number; lines whose ItSub row
        /// has T or R set are left out.
        /// </summary>
        public DataSet getBatchNoListByGoodsMastId(string GoodsMastID)
        {
            DataBase dataBase = new DataBase();
            string strCmd = "SELECT GoodsDet.GoodsDetId, GoodsDet.ItSubId,ItSub.BatchNo " +
                            "FROM GoodsDet INNER JOIN ItSub " +
                            " ON GoodsDet.ItSubId = ItSub.ItSubId WHERE ItSub.T = 0 AND ItSub.R = 0 " +
                            "AND GoodsDet.R = 0 " +
                            " AND GoodsDet.GoodsmastId ='" + escapeSql(GoodsMastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;
        }

        /// <summary>
        /// The list goes into IN(...) as given, so it must already be SQL text such as '11','12'.
        /// Rows are matched on ItRefBaseID.
        /// </summary>
        public DataSet getEntryRefIdListByItRefmastIdList(string itRefmastIdList)
        {
            DataBase dataBase = new DataBase();
            string strCmd = "SELECT itRefDetId, EntryRefId, ItRefBaseId, itRefMastId " +
                            " FROM ItRefDet WHERE ItRefDet.R = 0 " +
                            " AND ItRefDet.ItRefBaseID IN(" + itRefmastIdList + ")";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;
        }

        /// <summary>
        /// Counts ItRefDet rows whose ItRefMastID is in the raw IN list, and returns 0 when the
        /// scalar is null.
        /// </summary>
        public int getReccountByItRefMastId(string strItRefMastIdList)
        {
            DataBase dataBase = new DataBase();
            string strCmd = "SELECT COUNT(ItRefDet.ItRefmastId) AS totcntRec " +
                            " FROM ItRefDet WHERE ItRefDet.R = 0 " +
                            " AND  ItRefDet.ItRefMastID IN (" + strItRefMastIdList + ")";
            object obj;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(conn, CommandType.Text, strCmd);
            }
            if (obj != null) { return int.Parse(obj.ToString()); }
            return 0;
        }
        /// <summary>
        /// Pairs each detail line with its unit name; lines whose unit row has T or R set are
        /// excluded by the inner join.
        /// </summary>
        public DataSet getUnitListByGoodsMastId(string goodsMastID)
        {
            DataBase dataBase = new DataBase();
            string strCmd = "SELECT GoodsDet.GoodsDetId,GoodsDet.UnitId,Unit.UnitName " +
                            "FROM GoodsDet INNER JOIN Unit " +
                            " ON GoodsDet.UnitId = Unit.UnitId WHERE Unit.T = 0 AND Unit.R = 0 " +
                            " AND GoodsDet.R = 0 " +
                            " AND GoodsDet.GoodsmastId ='" + escapeSql(goodsMastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;
        }
        /// <summary>
        /// Returns the entry's voucher type, sub type and mid, or no rows when the id does not
        /// match.
        /// </summary>
        public DataSet getentityproperty(string goodsMastID)
        {
            DataBase dataBase = new DataBase();
            string strCmd = "SELECT GoodsMast.VcTypeId, GoodsMast.VcTypeSubId, GoodsMast.mid " +
                            " FROM GoodsMast WHERE (GoodsMast.R = 0) AND GoodsMast.GoodsMastId ='" + escapeSql(goodsMastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;
        }

        /// <summary>
        /// Finds the entry id for a bill number. The scalar is cast to string, so no match gives
        /// null, and several matches give the first row returned.
        /// </summary>
        public string getByBillNo(string billNo)
        {
            DataBase dataBase = new DataBase();
            string goodsMastId;
            string strCmd = " SELECT Goodsmast.GoodsmastId FROM Goodsmast " +
                            " WHERE  GoodsMast.R = 0 AND GoodsMast.T = 0 AND GoodsMast.BillNo = '" + escapeSql(billNo) + "'";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                goodsMastId = (string)dataBase.ExecuteScalar(conn, CommandType.Text, strCmd);
            }
            return goodsMastId;
        }

        /// <summary>
        /// Passing #ALL for the location or sub-location skips that filter. The condition and order
        /// text are upper-cased, and BILLMAST in them becomes goodsmast. The date range includes
        /// both ends, and both dates go in as quoted text.
        /// </summary>
        public DataSet getVchWiseDailyTransaction(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderString)
        {

            string dCondi = "1=1";
            if (strLocation != "#ALL")
                dCondi = dCondi + " AND Goodsmast.LOCID ='" + escapeSql(strLocation) + "'";
            if (strSubLocation != "#ALL")
                dCondi = dCondi + " AND Goodsmast.SECID ='" + escapeSql(strSubLocation) + "'";

            condiString = condiString.ToUpper();
            condiString = condiString.Replace("BILLMAST", "goodsmast");

            orderString = orderString.ToUpper();
            orderString = orderString.Replace("BILLMAST", "GOODSMAST");

            string strCmd;
            DataSet ds;

            // Inner joins to GoodsAdd, Nomast, VoucherBillType and both LocSec aliases drop
            // entries that lack any of them. Account and Acsub are outer joins, and ISNULL fills
            // their gaps. LocSec is joined twice to name the location and the section.
            strCmd = "SELECT GoodsMast.GoodsMastId,GoodsMast.DT,GoodsMast.Totamt AS CR,GoodsMast.BILLNO, GoodsMast.RefNo, " +
                        " GoodsMast.LocId, GoodsMast.SecId, " +
                        " GoodsMast.REMARK As Narration,GoodsMast.mid, GoodsAdd.NAME, " +
                        " GoodsMast.AcsubId, GoodsMast.AcheadId, GoodsMast.Pfix,GoodsMast.Vcno,GoodsMast.Sfix, " +
                        " ISNULL(ACCOUNT.PFIX,' ') AS ACPFIX,ISNULL(ACSUB.ACCOUNT,' ') AS SUBNO, " +
                        " ISNULL(ACCOUNT.PFIX,'') + '-' + ISNULL(GoodsAdd.Name,'') AS PARTICULARS, " +
                        " Nomast.Abrv,VoucherBillType.Name AS VcSubName,VoucherBillType.Pfix As VcSubPfix, " +
                        " LocSec.Name AS LOCNAME,LocSec_A.NAME AS SecName " +
                        " FROM    GoodsMast INNER JOIN GoodsAdd ON GoodsMast.GoodsMastId = GoodsAdd.GoodsMastId " +
                        " AND GoodsAdd.R = 0  LEFT OUTER JOIN Account ON GoodsMast.AcmastId = Account.AcMastId  " +
                        " LEFT OUTER JOIN Acsub ON  GoodsMast.AcsubId = Acsub.acmastid   INNER JOIN Nomast " +
                        " ON GoodsMast.NomastId = Nomast.NomastId   " +
                        " AND Nomast.R = 0 INNER JOIN VoucherBillType ON GoodsMast.VcTypeSubId = VoucherBillTypeID " +
                        " INNER JOIN LOCSEC " +
                        " ON GoodsMast.LocId = LOCSEC.locsecId  " +
                        " AND LocSec.R = 0 INNER JOIN LOCSEC LOCSEC_A ON GoodsMast.SecId = LocSec_A.LocSecID " +
                        " AND LocSec_A.R = 0 " +
                        " WHERE GoodsMast.T = 0 AND GoodsMast.R = 0 AND "
                        + dCondi + " AND " + condiString + " AND GoodsMast.Dt >='" + escapeSql(fromDate) + "' AND GoodsMast.Dt <='" + escapeSql(toDate) + "' ORDER BY " + orderString;

            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;
        }

        public DataSet getGoodsTranList(string fromDate, string toDate, string strLocID, string strSecID, string condiString, string orderString)
        {
            DataBase dataBase = new DataBase();
            string dCondi = "1=1";
            if (strLocID != "#ALL")
                dCondi = dCondi + " AND Goodsmast.LOCID ='" + escapeSql(strLocID) + "'";
            if (strSecID != "#ALL")
                dCondi = dCondi + " AND Goodsmast.SECID ='" + escapeSql(strSecID) + "'";
            // Unlike the daily listing, only the exact lowercase billmast is rewritten, and the
            // text keeps its case.
            condiString = condiString.Replace("billmast", "goodsmast");
            // Returns one row per non-removed detail line. The inner joins need an account, an
            // address, a number master, an item and a voucher sub type for each entry. Rows sort
            // by sub type, date, then Pfix, Vcno and Sfix.
            string strCmd = "SELECT GoodsMast.GoodsmastId,Goodsmast.BillmastId, Goodsmast.Dt, Goodsmast.BillNo, Goodsmast.RefNo, Goodsmast.VcTypeSubId," +
                            "Goodsmast.AcmastId,Goodsmast.AcSubId,GoodsMast.Remark, " +
                            "GoodsDet.ItmastId,GoodsDet.Rate, GoodsDet.Amount,GoodsDet.Qty, GoodsDet.MQty, GoodsDet.Tqty, " +
                            "GoodsDet.PurchQty,GoodsDet.MPurchQty,GoodsDet.TPurchQty,GoodsDet.SalesQty,GoodsDet.MSalesQty,GoodsDet.TSalesQty," +
                            "ItAll.ItName, ItAll.UnitName, Account.Account,Account.Pfix As AcPfix,GoodsAdd.Name, GoodsAdd.PartyBillNo, " +
                            " GoodsAdd.PartyDt ,NoMast.Abrv,VoucherBillType.Pfix As VcSubTypePfix  " +
                            "FROM GoodsMast INNER JOIN GoodsDet " +
                            "ON GoodsMast.GoodsmastId = GoodsDet.GoodsmastId " +
                            "AND GoodsDet.R = 0 INNER JOIN Account " +
                            "ON GoodsMast.AcmastID = Account.AcMastId " +
                            "AND Account.R = 0 INNER JOIN GoodsAdd " +
                            "ON GoodsMast.GoodsmastId = GoodsAdd.GoodsmastId " +
                            "AND GoodsAdd.R = 0 INNER JOIN NoMast " +
                            "ON GoodsMast.NoMastId = NoMast.NoMastId " +
                            "AND Nomast.R = 0 INNER JOIN ItAll " +
                            "ON GoodsDet.ItmastId = ItAll.ItMastID " +
                            "INNER JOIN VoucherBillType ON GoodsMast.VcTypeSubId = VoucherBillType.VoucherBillTypeId" +
                            " WHERE " +
                            "GoodsMast.T = 0 AND GoodsMast.R = 0 " +
                            "AND " + condiString + " AND " + dCondi + " AND GoodsMast.DT >='" + escapeSql(fromDate) + "' AND GoodsMast.DT <='" + escapeSql(toDate) +
                            "'" + "ORDER BY GoodsMast.VCTYPESUBID,GoodsMast.DT,GoodsMast.PFIX,GoodsMast.VCNO,GoodsMast.SFIX";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }
            return ds;
        }

        public DataSet getGoodsDetailByID(string strGoodsmastID)
        {
            DataBase db = new DataBase();
            DataSet ds = new DataSet();
            // The argument may be one id or several joined by ',' without the outer quotes. Each
            // part is escaped and rejoined, so G1','G2 becomes the IN list ('G1','G2').
            string idList = strGoodsmastID == null ? null : string.Join("','", strGoodsmastID.Split(new[] { "','" }, StringSplitOptions.None).Select(id => escapeSql(id)));
            // The WHERE checks on goodsdet, unit and itmast columns also drop entries that lack a
            // detail line, unit or item. Lines come back grouped by entry in slno order.
            string cmd = "select goodsmast.goodsmastid,goodsdet.goodsdetid,goodsdet.rate,goodsdet.amount,goodsdet.discount,goodsdet.disrate,goodsdet.qty,goodsdet.TaxRate,goodsdet.Tax,itmast.itname,itmast.citcode,unit.unitname from goodsmast left join goodsdet on goodsmast.goodsmastid=goodsdet.goodsmastid left join unit on unit.unitid=goodsdet.unitid  left join itmast on goodsdet.itmastid=itmast.itmastid where goodsmast.T=0 and goodsmast.R=0 and goodsdet.T=0 and goodsdet.R=0 and unit.T=0 and unit.R=0 and itmast.T=0 and itmast.R=0 and goodsmast.goodsmastId in ('" + idList + "') order by goodsdet.goodsmastid, goodsdet.slno ";
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, cmd);
            }
            return ds;
        }

        /// <summary>
        /// Averages Discount over non-removed detail rows that match the raw condition. AVG over no
        /// rows gives NULL, and that returns 0.
        /// </summary>
        public decimal getDiscountByCondi(string strCondi)
        {
            DataBase dataBase = new DataBase();
            string strCmd = " SELECT avg(GoodsDet.Discount) as Discount  FROM GoodsDet WHERE (Goodsdet.R = 0) AND " + strCondi;
            object obj;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(conn, CommandType.Text, strCmd);
            }
            if (obj == null || obj == System.DBNull.Value) { return 0; }
            return decimal.Parse(obj.ToString());
        }
    }
}
