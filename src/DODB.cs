/*
 * Saves and queries DOMast records and their DODet detail rows. post is the write path. For a new
 * entry it stamps a TNo, prepares the dataset and opens a read-committed transaction. Inside that
 * transaction it assigns the bill number, checks a manually entered number for duplicates, copies
 * the bill number into the LogMast row, writes the dataset and commits. The read methods each open
 * their own connection, run one SQL text command and return a DataSet. Quoted values pass through
 * EscapeSql or EscapeSqlList, and most queries keep only rows whose R and T columns are zero.
 */
using System;
using System.Data;
using Common;
using Common.Model;

namespace DataAccess
{
    public class DODB
    {
        public DODB()
        {
        }
        #region post
        /// <summary>
        /// Post the transaction details i.e. update the logMast
        /// as well as post the transaction to database
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        public bool post(DODS ds, EntryEnum entry)
        {
            // One DataBase instance is shared by preparation, tracking, numbering, validation and
            // the final update within this call.
            DataBase dataBase = new DataBase();
            try
            {
                // Only new entries get a fresh TNo; an edited entry keeps the TNo already in its
                // row.
                if (entry == EntryEnum.New)
                {
                    replanceTranNo(ds);
                }

                dataBase.prepareDsForUpdation(ds, "DOMast", entry);

                using (IDbConnection connection = dataBase.GetConnection())
                {
                    // Numbering, the duplicate check and the update all run on this transaction,
                    // and Commit is reached only after every one of them succeeds; on any
                    // exception the using block disposes the connection without a commit.
                    IDbTransaction tran = connection.BeginTransaction(IsolationLevel.ReadCommitted);
                    dataBase.TrackUpdate(ds, entry, tran, "DOMast", "DOMastId");

                    if (entry == EntryEnum.New)
                    {
                        // Automatic numbering runs inside the same transaction that writes the
                        // row.
                        replanceNewNo(ds, tran, dataBase);
                    }

                    // Only manually entered numbers are checked here; for NoEntryType "0",
                    // validateNumber returns true without a query.
                    if (!validateNumber(ds, tran, dataBase))
                    {
                        throw new Exception("Duplicate Number");
                    }

                    // Must come after replanceNewNo so the log description holds the final BillNo;
                    // for an edit it is the BillNo already in the row.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["DOMast"].Rows[0]["BillNo"];

                    dataBase.UpdateDataset(ds, entry, tran, "DOMast", "DOMastId");
                    
                    tran.Commit();

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Every failure, including "Duplicate Number", reaches callers as a DALException
                // with " [Updatefailure]" appended and the dataset attached.
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
        }
        #endregion

        #region replanceTranNo

        /// <summary>
        /// Writes the new TNo into the first DOMast row only, so the dataset is expected to hold
        /// one master row.
        /// </summary>
        private void replanceTranNo(DODS ds)
        {
            string tNo = TranDB.getTranNo();
            DataRow dr = ds.Tables["DOMast"].Rows[0];
            dr["TNo"] = tNo;
        }

        #endregion

        #region replanceNewNo

        private void replanceNewNo(DODS ds, IDbTransaction tran, DataBase dataBase)
        {
            DataRow drDOMast = ds.Tables["DOMast"].Rows[0];

            LocDB db = new LocDB();

            // Prefix lookups for the location and the section; getBrPfix takes no transaction
            // argument.
            String pPfix = db.getBrPfix(drDOMast["LOCID"].ToString());

            String sPfix = db.getBrPfix(drDOMast["SECID"].ToString());

            // "0" means automatic numbering: NomastDB builds the number from the number series,
            // location, section, both prefixes and the document date, and all four parts are
            // copied back into the row.
            if (drDOMast["NoEntryType"].ToString() == "0")
            {
                String noMastId = drDOMast["NoMastId"].ToString();
                String locId = drDOMast["LocId"].ToString();
                String secId = drDOMast["SecId"].ToString();
                // DateTime.Parse uses the current culture; an empty or unparsable date throws here
                // and surfaces from post as a DALException.
                DateTime dt = DateTime.Parse(drDOMast["dt"].ToString());

                NomastDB numDB = new NomastDB();

                Number number = numDB.newBillNo(noMastId, locId, secId, pPfix, sPfix, dt, tran, dataBase);

                drDOMast["BillNo"] = number.no;
                drDOMast["Pfix"] = number.pPfix;
                drDOMast["Vcno"] = number.vcNo;
                drDOMast["Sfix"] = number.sPfix;
            }
            else
            {
                // Manual entry: the trimmed parts are concatenated, e.g. Pfix "DO/", Vcno " 15 ",
                // Sfix "/A" give BillNo "DO/15/A".
                drDOMast["BillNo"] =  drDOMast["Pfix"].ToString().Trim() + drDOMast["Vcno"].ToString().Trim() + drDOMast["Sfix"].ToString().Trim();
            }
        }

        #endregion

        #region fillByID
        
        /// <summary>
        /// Fills the typed dataset for one DOMastId; the connection is closed when the block ends.
        /// </summary>
        public void fillByID(DODS ds, String DOMastId)
        {
            DataBase dataBase = new DataBase();

            using (IDbConnection connection = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, connection, "DOMastId", DOMastId);
            }
        }

        #endregion
        /// <summary>
        /// Item list for one master: DODet rows joined to ItMast for name and code; an unknown ID
        /// yields an empty table.
        /// </summary>
        public DataSet getItemnNoValueListByDOMastId(string DOMastId)
        {
            DataBase dataBase = new DataBase();
            string sql = " SELECT DODet.ItmastId, ItMast.ItName, ItMast.CitCode " +
                " FROM DODet INNER JOIN ItMast ON DODet.ItmastId = ItMast.ItMastID " +
                " WHERE DODet.R = 0 AND DODet.T = 0  AND DODet.DOMastId = '" + EscapeSql(DOMastId) + "'";

            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, sql);

            return ds;
        }
        #region getByCondi

        /// <summary>
        /// dCondi is inserted verbatim and must be a complete boolean SQL expression; T is the
        /// value DOMast.T is compared with, and results come newest TNO first.
        /// </summary>
        public DataSet getByCondi(string dCondi,int T)
        {
            DataBase dataBase = new DataBase();

            String sql = "SELECT DOMast.DOMastId, DOMast.BillNo, DOMast.Dt " +
                " FROM DOMast " + 
                "  WHERE DOMast.R = 0 AND DOMast.T = "+ T + " AND " + dCondi + 
                " ORDER BY  DOMast.TNO DESC ";

            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, sql);

            return ds;
        }

        #endregion
        /// <summary>
        /// One row per DODet line with its unit name; lines whose unit row has R or T set are
        /// dropped by the inner join filter.
        /// </summary>
        public DataSet getUnitListByDOMastId(string DOMastID)
        {
            DataBase dataBase = new DataBase();
            string sql = "SELECT DODet.DODetId,DODet.UnitId,Unit.UnitName " + 
            "FROM DODet INNER JOIN Unit " +
            " ON DODet.UnitId = Unit.UnitId " +
            "WHERE Unit.T = 0 AND Unit.R = 0 AND DODet.T = 0 " + 
            " AND DODet.DOMastId ='" + EscapeSql(DOMastID) + "'";

            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, sql);

            return ds;
        }
        /// <summary>
        /// Returns the voucher type, subtype, number series and mid of one live master; empty if
        /// its R or T is nonzero.
        /// </summary>
        public DataSet getentityproperty(string DOMastID)
        {
            DataBase dataBase = new DataBase();
            string sql = "SELECT DOMast.VcTypeId, DOMast.VcTypeSubId, DOMast.NoMastId, DOMast.mid FROM DOMast WHERE (DOMast.R = 0) AND (DOMast.T = 0) AND DOMast.DOMastId='" + EscapeSql(DOMastID) + "'";
            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, sql);

            return ds;
        }
        /// <summary>
        /// Batch number per DODet line, found by joining ItsubId to itsub.
        /// </summary>
        public DataSet getBatchNoListByDOMastId(string DOMastID)
        {
            DataBase dataBase = new DataBase();
            string sql = "SELECT DODet.DODetId, DODet.itsubid,itsub.BatchNo " +
            "FROM DODet INNER JOIN itsub " +
            " ON DODet.ItsubId = itsub.ItsubId " +
            "WHERE ItSub.T = 0 AND ItSub.R = 0 AND DODet.T = 0 " +
            " AND DODet.DOMastId ='" + EscapeSql(DOMastID) + "'";

            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, sql);

            return ds;
        }
        /// <summary>
        /// Account list: joins DODet.AcSubId to AcMast.AcMastId and filters DODet on R = 0 only,
        /// returning AcHeadId alongside.
        /// </summary>
        public DataSet getAcSubNoListByDOMastId(string DOMastID)
        {
            DataBase dataBase = new DataBase();
            string sql = " SELECT  DODet.AcSubId, AcMast.Account " +
                " , DODet.AcHeadId " +
                "                       FROM DODet INNER JOIN Acmast " +
                " ON DODet.AcSubId = AcMast.AcMastId " +
                "WHERE " +
                "  Acmast.T = 0 AND Acmast.R = 0 AND DODet.R = 0 " +
                "   AND DODet.DOMastId = '" + EscapeSql(DOMastID) + "'";
            
            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, sql);

            return ds;
        }

        #region validateNumber

        private bool validateNumber(DODS ds,
            IDbTransaction tran, DataBase dataBase)
        {
            bool result = true;

            // Anything other than "0" is a manual number and is checked against existing BillNo
            // values together with the Dt column.
            if (ds.Tables["DOMast"].Rows[0]["NoEntryType"].ToString() != "0")
            {
                NomastDB db = new NomastDB();

                result = db.validateMannualNo(ds.Tables["DOMast"].Rows[0],
                    ds.Tables["DOMast"], "BillNo", "Dt", tran, dataBase);
            }

            return result;
        }

        #endregion
        #region Get DO Detail By Id
        public DataSet getDODetailByID(string strDOMastID)
        {
            DataBase dataBase = new DataBase();
            DataSet ds = new DataSet();
            // strDOMastID may hold several IDs already joined with "','", e.g. "A','B" becomes IN
            // ('A','B'). The R and T conditions on DODet, unit and itmast sit in WHERE, so only
            // masters with matching detail, unit and item rows are returned.
            string sql = "select DOMast.DOMastId,DODet.DODetId,DODet.rate, DODet.amount,DODet.discount,DODet.disrate,DODet.qty, DODet.TaxRate,DODet.Tax,itmast.itname,itmast.citcode,unit.unitname " +
                " from DOMast left join DODet on DOMast.DOMastid=DODet.DOMastid " +
                " left join unit on unit.unitid=DODet.unitid " +
                " left join itmast on DODet.itmastid=itmast.itmastid  " +
                " where DOMast.T=0 and DOMast.R=0 and DODet.T=0 " +
                " and DODet.R=0 and unit.T=0 and unit.R=0 and itmast.T=0 " +
                " and itmast.R=0 and DOMast.DOMastId in ('" + EscapeSqlList(strDOMastID) + "') order by DODet.DOMastId, DODet.slno ";
            using (IDbConnection connection = dataBase.GetConnection())
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, sql);
            return ds;
        }
        #endregion

        private static string EscapeSql(string value)
        {
            // Doubles each single quote, e.g. O'Neil becomes O''Neil; a null stays null and
            // concatenates as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string EscapeSqlList(string values)
        {
            if (values == null)
                return null;
            // Splits on the "','" separator, escapes each item and rejoins, so "A','B'C" becomes
            // "A','B''C" while the separators stay intact.
            string[] items = values.Split(new string[] { "','" }, StringSplitOptions.None);
            return String.Join("','", Array.ConvertAll<string, string>(items, EscapeSql));
        }

    }
}
