/*
 * Saves purchase bills inside a transaction that the caller opens and commits, and also reads
 * bills and their item lines. post records the undo trail first. For a new entry it then fills in
 * the bill number and a new transaction number on the first Billmast row, and only after that
 * writes the DataSet through the caller's DataBase. The read methods open their own connections
 * and return DataSets built from SQL text.
 */
using System;
using System.Data;
using Common;
namespace DataAccess
{
    /// <summary>
    /// Summary description for PurchaseDB.
    /// </summary>
    public class PurchaseDB
    {
        public PurchaseDB()
        {

        }

        #region "public functionality"

        /// <summary>
        /// Used for  place Order
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="entry"></param>
        /// <param name="tran"></param>
        /// <param name="dataBase"></param>
        /// <returns></returns>
        public bool post(TradeDS ds, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            // Any failure is rethrown as DALException carrying the DataSet. post never commits or
            // rolls back, because the transaction belongs to the caller.
            try
            {
                // Support for Undo Rule - Call - Before we change the EDT
                dataBase.TrackUpdate(ds, entry, tran, ds.Billmast.TableName, ds.Billmast.BillmastIdColumn.ColumnName);


                // Numbers are assigned only for new entries, after TrackUpdate has run and before
                // UpdateDataset, so the written row already carries its final BillNo and TNO.
                if (entry == EntryEnum.New)
                {
                    replanceNewNo(ds, tran, dataBase);
                    // for getting new transaction number from central number pool
                    replanceTranNo(ds);
                }
                dataBase.UpdateDataset(ds, entry, tran, ds.Billmast.TableName, ds.Billmast.BillmastIdColumn.ColumnName);

                return true;
            }
            catch (Exception ex)
            {
                throw new DALException("Updatefailure", ex, ds);
            }
        }
        #endregion

        #region "get functions
        //to fill the data set for the given Bill Mast Id 
        public void fillByID(TradeDS ds, string billmastID)
        {
            DataBase dataBase = new DataBase();

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {

                dataBase.FillDatasetByID(ds, dbConnection,
                  ds.Billmast.BillmastIdColumn.ColumnName, billmastID);
            }
        }
        #endregion

        #region Replance Values
        /// <summary>
        /// Works on the first Billmast row only. When NoEntryType is "0", the number comes from
        /// NomastDB.newBillNo inside the same transaction, with the location and section prefixes
        /// and the bill date. Otherwise BillNo is built from the row's own trimmed parts, for
        /// example Pfix "PB ", Vcno " 12", Sfix "" gives "PB12".
        /// </summary>
        void replanceNewNo(TradeDS ds, IDbTransaction tran, DataBase dataBase)
        {
            DataRow row = ds.Tables["Billmast"].Rows[0];
            if (row["NoEntryType"].ToString() == "0")
            {
                LocDB locDB = new LocDB();
                // Dt is parsed from its string form, so a missing or unparsable date throws and
                // post wraps the error as DALException.
                Common.Model.Number number = new NomastDB().newBillNo(row["NoMastId"].ToString(), row["LocId"].ToString(), row["SecId"].ToString(),
                    locDB.getBrPfix(row["LocId"].ToString()), locDB.getBrPfix(row["SecId"].ToString()), DateTime.Parse(row["Dt"].ToString()), tran, dataBase);
                row["BillNo"] = number.no;
                row["Pfix"] = number.pPfix;
                row["Vcno"] = number.vcNo;
                row["Sfix"] = number.sPfix;
            }
            else
            {
                row["BillNo"] = row["Pfix"].ToString().Trim() + row["Vcno"].ToString().Trim() + row["Sfix"].ToString().Trim();
            }
        }
        //***for getting new transaction number from central number pool
        private void replanceTranNo(TradeDS ds)
        {
            // Overwrites TNO on the first Billmast row only; any other rows are left as they are.
            string newTranNo = TranDB.getTranNo();
            ds.Tables["Billmast"].Rows[0]["TNO"] = newTranNo;
        }

        #endregion

        #region "Fill Reference"
        /// <summary>
        /// Get TotDr,TotCr,Dt for Purchase
        /// </summary>
        /// <param name="dCondi"></param>
        /// <param name="T">Pubdoc T = 1 ,T =3,T=4 </param>
        public DataSet getByCondi(string dCondi, int T)
        {
            // T is inserted as an integer literal and R is fixed at 0. dCondi follows AND, so it
            // must be a non-empty expression.
            DataBase dataBase = new DataBase();

            string strSql = "SELECT Billmast.BillmastId, Billmast.BillNo, Billmast.Dt, " +
                            " Billmast.TotDr, Billmast.TotCr" +
                            " FROM Billmast" +
                            " WHERE Billmast.R = 0" +
                            " AND Billmast.T =" + T +
                            " AND " + dCondi;

            using (IDbConnection cnDb = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cnDb, CommandType.Text, strSql);
            }
        }
        /// <summary>
        /// For Show  only Item Name,CitCode By BillMast Id  
        /// </summary>
        /// <param name="billmastID"></param>
        /// <returns></returns>
        public DataSet getItemnNoValueListByBillmastId(string billmastID)
        {
            DataBase dataBase = new DataBase();

            // Single quotes in the id are doubled and a null id becomes an empty string, which
            // then matches only rows whose BillMastId is ''.
            string strSql = " SELECT dbo.BillDet.ItmastId, dbo.ItMast.ItName, dbo.ItMast.CitCode " +
                " FROM dbo.BillDet INNER JOIN dbo.ItMast ON dbo.BillDet.ItmastId = dbo.ItMast.ItMastID " +
                " WHERE dbo.BillDet.R = 0 AND dbo.BillDet.T = 0 AND dbo.BillDet.BillMastId = " + "'" + (billmastID ?? string.Empty).Replace("'", "''") + "'";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
        }
        #endregion
    }
}
