/*
 * Saves and reads provision transaction and bill records through the DataBase helper. post reads
 * VcTypeId from the first ProvTrMast row; "#403" switches the master table and key to BillMast and
 * BillMastId. It then calls prepareDsForUpdation, and on one connection and one ReadCommitted
 * transaction it calls TrackUpdate, assigns and checks the bill number, calls UpdateDataset and
 * commits. Any exception inside the try reaches the caller wrapped in a DALException that carries
 * the dataset. The read methods build SQL text, open a connection for each call and return the
 * DataSet; id arguments go through escapeSql, while condition fragments are appended as they are
 * given.
 */
using System; 
using System.Data;  
using Common; 
using Common.Model;

namespace DataAccess
{
    public class ProvTranDB
    {
        public bool post(ProvTrDS provTrDS, EntryEnum entry)
        {
            #region ---- Use table names according to 'VcTypeId'
            // Reads the first ProvTrMast row even when the save targets BillMast, so the dataset
            // must hold that table with at least one row. This line is outside the try, so a
            // missing table or row throws without being wrapped in a DALException.
            string lstrVcTypeID = provTrDS.Tables["ProvTrMast"].Rows[0]["VcTypeId"].ToString();
            string lstrMastTableName = "ProvTrMast";
            string lstrMastPrimaryKey = "ProvTrMastId";

            // "#403" is the only VcTypeId that redirects the save; every other value, including an
            // empty one, keeps the ProvTrMast names.
            if (lstrVcTypeID == "#403")
            {
                lstrMastTableName = "BillMast";
                lstrMastPrimaryKey = "BillMastId";
            }
            #endregion

            try
            {
                DataBase database = new DataBase();
                // This runs before the connection is opened, so it is not part of the transaction
                // below.
                database.prepareDsForUpdation(provTrDS, lstrMastTableName, entry);

                using (IDbConnection con = database.GetConnection())
                {
                    // Commit at the end is the only place this method completes the transaction;
                    // any throw before it leaves the using block with nothing committed.
                    IDbTransaction tran = con.BeginTransaction(IsolationLevel.ReadCommitted);

                    // TrackUpdate runs before numbering, so it sees the BillMast row with the
                    // number it arrived with.
                    database.TrackUpdate(provTrDS, entry, tran, lstrMastTableName, lstrMastPrimaryKey);

                    #region  -- Replance 'Bill No'
                    // The numbering and the duplicate check both receive tran and database, so
                    // their lookups share the transaction with the final write.
                    if (lstrVcTypeID == "#403")
                    {
                        // Only the first BillMast row is numbered and validated.
                        DataRow myBillMastRow = provTrDS.Tables["BillMast"].Rows[0];
                        if (entry == EntryEnum.New)
                        {
                            // Edited entries keep their stored number; only new entries get one
                            // assigned.
                            replanceNewNo(myBillMastRow, tran, database);
                        }

                        // Runs for new and edited entries alike, but validateNumber does no lookup
                        // when NoEntryType is "0", so generated numbers pass unchecked.
                        if (!validateNumber(myBillMastRow, provTrDS.Tables["BillMast"], tran, database))
                        {
                            // Thrown inside the try, so Commit is never reached and the caller
                            // gets it as the inner exception of a DALException.
                            throw (new Exception("Duplicate Number"));
                        }
                    }
                    #endregion


                    // Writes the rows, including the BillNo, Pfix, Vcno and Sfix values set during
                    // numbering.
                    database.UpdateDataset(provTrDS, entry, tran, lstrMastTableName, lstrMastPrimaryKey);

                    tran.Commit();

                    // The method only ever returns true; failure is reported by an exception.
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException("Updataion failure", ex, provTrDS);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. a'b
        /// becomes a''b; null stays null and concatenates as empty text.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns true without a lookup when NoEntryType is "0". Any other value, including DBNull
        /// (whose ToString is ""), counts as manual and is delegated to validateMannualNo along
        /// with the BillNo and Dt column names.
        /// </summary>
        private bool validateNumber(DataRow myBillMastRow, DataTable myBillMastTable, IDbTransaction tran, DataBase database)
        {
            bool valid = true;

            // if the conrtol number is not automatic (manual numbering)
            if (myBillMastRow["NoEntryType"].ToString() != "0")
            {
                #region Manual Number Entry
                NomastDB vNomastDB = new NomastDB();
                valid = vNomastDB.validateMannualNo(myBillMastRow,
                                                    myBillMastTable,
                                                    "BillNo",
                                                    "Dt",
                                                    tran,
                                                    database);
                #endregion
            }

            return valid;
        }

        /// <summary>
        /// Both prefixes are looked up before the NoEntryType test. When NoEntryType is "0",
        /// newBillNo supplies all four number columns. Otherwise BillNo is rebuilt from the trimmed
        /// Pfix, Vcno and Sfix; for example "AB ", " 12" and "X" give "AB12X".
        /// </summary>
        private void replanceNewNo(DataRow myBillMastRow, IDbTransaction tran, DataBase database)
        {
            LocDB locDB = new LocDB();
            string locPfix = locDB.getBrPfix(myBillMastRow["LOCID"].ToString());
            string secPfix = locDB.getBrPfix(myBillMastRow["SECID"].ToString());

            if (myBillMastRow["NoEntryType"].ToString() == "0")
            {
                #region Automatical Number Entry
                string vcNoMastId = myBillMastRow["NoMastId"].ToString();

                string LocId = myBillMastRow["LocId"].ToString();
                string SecId = myBillMastRow["SecId"].ToString();
                // Dt is turned into a string and parsed with the current culture; an empty or
                // DBNull value throws FormatException, which post's catch then wraps.
                DateTime transdt = DateTime.Parse(myBillMastRow["Dt"].ToString());

                NomastDB nomastDB = new NomastDB();
                Number number = nomastDB.newBillNo(vcNoMastId,
                                                    LocId,
                                                    SecId,
                                                    locPfix,
                                                    secPfix,
                                                    transdt,
                                                    tran,
                                                    database);

                myBillMastRow["BillNo"] = number.no;
                myBillMastRow["Pfix"] = number.pPfix;
                myBillMastRow["Vcno"] = number.vcNo;
                myBillMastRow["Sfix"] = number.sPfix;
                #endregion
            }
            else
            {
                // Replace
                myBillMastRow["BillNo"] = myBillMastRow["Pfix"].ToString().Trim() + myBillMastRow["Vcno"].ToString().Trim() + myBillMastRow["Sfix"].ToString().Trim();
            }

        }

        /// <summary>
        /// Matches the id against the ProvTrMastId column.
        /// </summary>
        public void fillByID(ProvTrDS provTrDS, string ProvTrMastId)
        {
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                database.FillDatasetByID(provTrDS, con, "ProvTrMastId", ProvTrMastId);
            }
        }
        /// <summary>
        /// Lets the caller choose the column that the id is matched against.
        /// </summary>
        public void fillByID(ProvTrDS provTrDS, string ProvTrMastId, string strFactTableField)
        {
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                database.FillDatasetByID(provTrDS, con, strFactTableField, ProvTrMastId);
            }
        }

        public DataSet getentityproperty(string displayId)
        {
            DataBase database = new DataBase();

            // Returns the VcTypeId of ProvTrMast rows with R = 0 whose BillMastID equals
            // displayId; the table is empty when there is no match.
            string strsql = "SELECT ProvTrMast.VcTypeId from ProvTrMast WHERE ProvTrMast.R = 0 and ProvTrMast.BillMastID='" + escapeSql(displayId) + "'";

            DataSet ds;
            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, strsql);
            }
            return ds;

        }

        public DataSet getByCondi(string dCondi, string strEntityId)
        {
            #region view Table
            string sql;
            DataBase database = new DataBase();

            // "#401" lists ProvTrMast rows. Any other id lists BillMast rows joined to Narration
            // by an inner join, so bills without a Narration row are omitted. dCondi must be a
            // complete predicate that can follow AND and that uses the tables of the chosen
            // branch.
            if (strEntityId == "#401")
            {
                sql =
                "SELECT ProvTrMast.ProvTrMastId, ProvTrMast.FromDt,ProvTrMast.ToDt "
                + " FROM ProvTrMast  " + Settings.dbNoLockString + " "
                + " WHERE ProvTrMast.R = 0 AND ProvTrMast.T = 0 AND " + dCondi
                + " ORDER BY ProvTrMast.FromDt DESC ";
            }
            else
            {
                sql = "SELECT BillMast.BillMastId, BillMast.Dt, Narration.Narration "
                    + "FROM BillMast  " + Settings.dbNoLockString + " inner join Narration on BillMast.BillMastId = Narration.BillMastId "
                    + "WHERE BillMast.R = 0 AND "
                    + dCondi
                    + " ORDER BY BillMast.Dt DESC ";
            }

            DataSet ds;
            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, sql);
            }
            return ds;
            #endregion
        }
        public DataSet getByCondi(string dCondi)
        {
            #region view Table
            string sql;
            DataBase database = new DataBase();

            // Returns every ProvTrDet column for detail rows with R = 0 whose master has R = 0 and
            // T = 0, filtered further by dCondi.
            sql = "SELECT ProvTrDet.* FROM ProvTrDet "
            + Settings.dbNoLockString + " inner join  ProvTrMast on ProvTrMast.ProvTrMastId=ProvTrDet.ProvTrMastId "
            + " WHERE ProvTrMast.R = 0 AND ProvTrMast.T = 0 AND ProvTrDet.R = 0 AND " + dCondi;

            DataSet ds;
            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, sql);
            }

            return ds;
            #endregion
        }

        public DataSet getProvisionMastList(string condi)
        {
            DataBase database = new DataBase();
            // Applies the same R and T filters as getByCondi, adds TNo, and leaves out
            // Settings.dbNoLockString.
            string strSql = "SELECT ProvTrMast.ProvTrMastId, ProvTrMast.FromDt, ProvTrMast.ToDt, "
                + "ProvTrMast.TNo "
                + "FROM ProvTrMast  "
                + "WHERE ProvTrMast.T = 0 and " + "ProvTrMast.R = 0 and " + condi;

            DataSet ds;
            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return ds;
        }

        public DataSet getSubNoValuelistByProvTrMastId(string provTrMastID)
        {
            DataBase database = new DataBase();

            // UNION ALL of two halves, so each active ProvTrDet row can yield two rows: one for
            // its BalsheetAcSubID and one for its IncomeExpAcSubID. Each half joins AcMast on the
            // sub id, while AcMastId and AcHeadId carry the matching master id. Duplicates are
            // kept.
            string strSql = " SELECT  AcMast.Account, AcMast.Name, "
                + "ProvTrDet.BalsheetAcMastID as AcMastId, ProvTrDet.BalsheetAcMastID as AcHeadId,  "
                + "ProvTrDet.BalsheetAcSubID as AcSubId "
                + "FROM AcMast "
                + " INNER JOIN ProvTrDet ON AcMast.AcMastId = ProvTrDet.BalsheetAcSubID "
                + "WHERE Acmast.R = 0 and "
                + "(ProvTrDet.R = 0 ) "
                + " and ProvTrDet.ProvTrMastId = '" + escapeSql(provTrMastID) + "'"
                + " union all " +
                " SELECT  AcMast.Account, AcMast.Name, "
                + "ProvTrDet.IncomeExpAcMastID as AcMastId, ProvTrDet.IncomeExpAcMastID as AcHeadId,  "
                + "ProvTrDet.IncomeExpAcSubID as AcSubId "
                + "FROM AcMast "
                + " INNER JOIN ProvTrDet ON AcMast.AcMastId = ProvTrDet.IncomeExpAcSubID "
                + "WHERE Acmast.R = 0 and "
                + "(ProvTrDet.R = 0 ) "
                + " and ProvTrDet.ProvTrMastId = '" + escapeSql(provTrMastID) + "'"
                ;
            DataSet ds;
            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, strSql);
            }
            return ds;
        }
    }
}
