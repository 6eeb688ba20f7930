/*
 * Saves and reads POMast records and their related tables. post works inside a transaction and
 * DataBase passed in by the caller, who owns commit and disposal. It tracks the prior state,
 * numbers a new entry, copies TNO to PoRefMast and LogMast rows, rejects an invalid manual number,
 * stamps trackno on reference rows, then writes PoRefMast before PoMast. Each get method opens its
 * own connection and runs one concatenated text query. Single ids are quote-escaped, while id
 * lists and condition strings are inserted verbatim.
 */
using System;
using System.Data;
using Common;

namespace DataAccess
{
    public class PODB
    {
        public PODB() { }

        /// <summary>
        /// Returns true when every step completes; it neither commits nor disposes tran. Any
        /// failure, including the duplicate-number check, is rethrown as DALException with "
        /// [Updatefailure]" appended and the dataset attached.
        /// </summary>
        public bool post(Common.PODS ds, EntryEnum entry, System.Data.IDbTransaction tran, DataBase dataBase)
        {
            try
            {
                // This runs before post changes any field, so tracking sees the dataset exactly as
                // the caller handed it over.
                dataBase.TrackUpdate(ds, entry, tran, "PoMast", "PoMastId");

                
                if (entry == EntryEnum.New)
                {
                    // Only new entries get a number; an edited entry keeps the BillNo, Pfix, Vcno
                    // and Sfix it already has.
                    replanceNewNo(ds, tran, dataBase);  
                }

                // post never calls replanceTranNo, so POMast row 0 must already hold its TNO when
                // post runs. This step only copies that value outward.
                replanceTranNoToOthers(ds);

                // Runs after numbering, so a manual BillNo has already been rebuilt from Pfix,
                // Vcno and Sfix before it is validated.
                if (!validateNumber(ds, tran, dataBase))
                {
                    throw new Exception("Duplicate Number");
                }
                // Must follow numbering because it copies the final BillNo into trackno.
                updateTrackNo(ds, tran, dataBase);
                
                // The first LogMast row's description becomes the bill number, so LogMast must
                // hold at least one row.
                ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["POMast"].Rows[0]["BillNo"];
                


                // PoRefMast is written in its own call ahead of the PoMast update.
                dataBase.UpdateDataset(ds, entry, tran, ds.Tables["PoRefMAst"]);

                // ExtendedProperties.Add throws ArgumentException if the key already exists.
                // Passing the same dataset to post a second time therefore fails here, and the
                // error surfaces as DALException.
                ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
                dataBase.UpdateDataset(ds, entry, tran, "PoMast", "PoMastId");
               
                return true;
            }
            catch (Exception err)
            {
                throw new Common.DALException(err.Message + " [Updatefailure]", err, ds);
            }
        }

        /// It replace the tranNo of dataset to soft generated tranNo    
        public void replanceTranNo(PODS ds)
        {
           // Only POMast row 0 is set; the copy to other tables happens later in post through
           // replanceTranNoToOthers.
           ds.Tables["POMast"].Rows[0]["TNO"] = TranDB.getTranNo();
        }

        /// <summary>
        /// It replace df tranNo to dataset tranNo to other tables;
        /// </summary>
        private void replanceTranNoToOthers(PODS ds)
        {
          
            foreach (DataRow dr in ds.Tables["PoRefMAst"].Rows)
            {
                // Deleted rows are skipped because writing to a deleted DataRow throws
                // DeletedRowInaccessibleException.
                if (dr.RowState != DataRowState.Deleted)
                    dr["TNO"] = ds.Tables["POMast"].Rows[0]["TNO"];
            }
            foreach (DataRow dr in ds.Tables["LogMast"].Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                    dr["TNO"] = ds.Tables["POMast"].Rows[0]["TNO"];
            }
        }

        /// <summary>
        /// Inserts new NO using NomastDB()
        /// </summary>
        private void replanceNewNo(PODS ds, System.Data.IDbTransaction tran, DataBase dataBase)
        {
            System.Data.DataRow poMastRow = ds.Tables["POMast"].Rows[0];
            // NoEntryType "0" takes an automatic number from NomastDB; any other value is treated
            // as a manual entry.
            if (poMastRow["NoEntryType"].ToString() == "0")
            {
                LocDB locDB = new LocDB();
                // Both prefixes come from getBrPfix: one is looked up by LOCID and the other by
                // SECID.
                string locPfix = locDB.getBrPfix(poMastRow["LOCID"].ToString());
                string secPfix = locDB.getBrPfix(poMastRow["SECID"].ToString());
                string noMastId = poMastRow["NoMastId"].ToString();
                string locId = poMastRow["LocId"].ToString();
                string secId = poMastRow["SecId"].ToString();
                // dt is converted to text and parsed back with the current culture, so it must
                // hold a value that DateTime.Parse accepts.
                DateTime entryDate = DateTime.Parse(poMastRow["dt"].ToString());
                NomastDB noMastDB = new NomastDB();
                // Runs on the caller's transaction, so the number allocation commits or rolls back
                // together with the rest of the post.
                Common.Model.Number no = noMastDB.newBillNo(noMastId, locId, secId, locPfix, secPfix, entryDate, tran, dataBase);

                poMastRow["BillNo"] = no.no;
                poMastRow["Pfix"] = no.pPfix;
                poMastRow["Vcno"] = no.vcNo;
                poMastRow["Sfix"] = no.sPfix;
            }
            else
            {
                // for mannual no entry make concatination of pefix vcno and sufix
                poMastRow["BillNo"] = poMastRow["Pfix"].ToString().Trim() + poMastRow["Vcno"].ToString().Trim() + poMastRow["Sfix"].ToString().Trim();
            }
        }
       

        /// <summary>
        /// Sets trackno to BillNo on each non-deleted PORefMast row, unless StockAge is nonzero and
        /// the row's RefType is "1".
        /// </summary>
        private void updateTrackNo(PODS ds, System.Data.IDbTransaction tran, DataBase dataBase)
        {
            for (int i = 0; i < ds.Tables["PORefMast"].Rows.Count; i++)
            {
                System.Data.DataRow dr = ds.Tables["PORefMast"].Rows[i];
                if (dr.RowState != System.Data.DataRowState.Deleted)
                {
                    // Example: with StockAge "0", every row is stamped. With StockAge "5", a
                    // RefType "2" row is stamped and a RefType "1" row keeps its trackno. PoAdd
                    // must hold a row whenever PORefMast has live rows.
                    if (ds.Tables["PoAdd"].Rows[0]["StockAge"].ToString() == "0" || ds.Tables["PORefMast"].Rows[i]["RefType"].ToString() != "1")
                    {
                        dr["trackno"] = ds.Tables["POMast"].Rows[0]["BillNo"];
                    }
                }
            }
        }

        public void fillByID(PODS ds, string POMastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                // Fills ds using POMastId as the key column, over a connection that is disposed
                // when the fill returns.
                dataBase.FillDatasetByID(ds, conn, "POMastId", POMastId);
            }
        }

        #region private Methods

        /// <summary>
        /// Validate number
        /// </summary>
        private bool validateNumber(PODS ds, System.Data.IDbTransaction tran, DataBase dataBase)
        {
            bool valid = true;
            // Automatic numbers are accepted without a check here. Only manual entries go to
            // NomastDB.validateMannualNo, with the BillNo and Dt column names and the caller's
            // transaction.
            if (ds.Tables["POmast"].Rows[0]["NoEntryType"].ToString() != "0")
            {
                NomastDB noMastDB = new NomastDB();
                valid = noMastDB.validateMannualNo(ds.Tables["POMast"].Rows[0], ds.Tables["POMast"], "BillNo", "Dt", tran, dataBase);
            }
            return valid;
        }

        private static string escapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal; null
            // passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion private methods
        #region Get Methods
        /// <summary>
        /// Gets Item and NoValue as dt by POMastId
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet getItemnNoValueListByPOMastId(string POMastId)
        {
            DataBase dataBase = new DataBase();
            // The inner join together with the ItMast T and R tests drops detail lines whose item
            // is missing or does not have T and R both 0.
            string strSQL = " SELECT poDet.ItmastId, ItMast.ItName, ItMast.CitCode "
                            + " FROM PODet " + Settings.dbNoLockString + "  "
                            + " INNER JOIN ItMast " + Settings.dbNoLockString + " "
                            + " ON PODet.ItmastId = ItMast.ItMastID "
                            + " WHERE PODet.R = 0 AND ItMast.T = 0 AND ItMast.R = 0 "
                            + " AND PODet.POMastId = '" + escapeSql(POMastId) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return ds;
        }
        public string getMid(string poMastID)
        {
            DataBase dataBase = new DataBase();
            string strSQL = "SELECT mid FROM POMast " + Settings.dbNoLockString + "  "
                          + " WHERE (R = 0) AND POMastId = '" + escapeSql(poMastID) + "'"; ;
            object value;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                value = dataBase.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            // DBNull.Value.ToString() is the empty string, so a missing row and a null mid both
            // give string.Empty.
            if (value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// To Select Particular Po List As Per Dcondi.
        /// </summary>
        /// <returns>Dataset</returns>
        public DataSet getPOListByCondi(string dCondi)
        {
            DataBase dataBase = new DataBase();
            // POAdd is joined only on rows with R = 0, and Account is joined without a filter.
            // Either side can be null in the result. dCondi may test columns of all three tables,
            // and the newest TNo comes first.
            string strSQL = "SELECT POMast.poMastId,poMast.BillNo,POMast.VcNo,poMast.Dt,poMast.Totamt, poMast.LocId, poMast.SecId, poAdd.Name,POAdd.Add1,POAdd.add2, PoAdd.Add3, POAdd.post, poAdd.PinCode, "
                            + " PoAdd.PhoneCode,POAdd.PhoneNo,Account.Account,Account.Pfix,POMast.Remark "
                            + " FROM POMast " + Settings.dbNoLockString + "  "
                            + " LEFT OUTER JOIN POAdd " + Settings.dbNoLockString + " "
                            + " ON POMast.pomastId = poAdd.pomastId AND POAdd.R = 0 "
                            + " LEFT OUTER JOIN Account " + Settings.dbNoLockString + " "
                            + " ON POmast.AcmastId = Account.AcmastId "
                            + " WHERE POMast.R = 0 " + " AND " + dCondi + " ORDER BY PoMast.TNo DESC ";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return ds;
        }
        public DateTime getPODt(string POmastID)
        {
            DataBase dataBase = new DataBase();
            string strSQL = "SELECT Dt FROM POMast " + Settings.dbNoLockString + "  "
                          + " WHERE R = 0 AND POMastId ='" + escapeSql(POmastID) + "'";
            object value;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                value = dataBase.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            // Convert.ToDateTime returns DateTime.MinValue for a null scalar but throws
            // InvalidCastException for DBNull.
            return Convert.ToDateTime(value);
        }
        /// <summary>
        /// Gets BatchNo By POMAstId
        /// </summary>
        public System.Data.DataSet getBatchNoListByPOMastId(string poMastID)
        {
            DataBase dataBase = new DataBase();
            // Only detail lines whose ItSub row has T and R both 0 appear, matched on
            // PODet.ItSubId.
            string strSQL = "SELECT PODet.PODetId, PODet.ItSubId,ItSub.BatchNo FROM PODet " + Settings.dbNoLockString + "  "
                          + " INNER JOIN ItSub " + Settings.dbNoLockString + " "
                          + " ON PODet.ItSubId = ItSub.ItSubId WHERE ItSub.T = 0 AND ItSub.R = 0 AND PODet.R = 0 "
                          + " AND PODet.POmastId ='" + escapeSql(poMastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return ds;
        }
        public System.Data.DataSet getUnitListByPOMastId(string POMastID)
        {
            DataBase dataBase = new DataBase();
            // Only detail lines whose Unit row has T and R both 0 appear, matched on PODet.UnitId.
            string strSQL = "SELECT PODet.PODetId,PODet.UnitId,Unit.UnitName FROM PODet " + Settings.dbNoLockString + "  "
                            + " INNER JOIN Unit " + Settings.dbNoLockString + " "
                            + " ON PODet.UnitId = Unit.UnitId WHERE Unit.T = 0 AND Unit.R = 0 AND PODet.R = 0 "
                            + " AND PODet.POmastId ='" + escapeSql(POMastID) + "'";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return ds;
        }
        public System.Data.DataSet getentityproperty(string POMastID)
        {
            DataBase dataBase = new DataBase();

            // Returns the voucher type, voucher subtype and mid of one POMast row with R = 0.
            string strSQL = "SELECT POMast.VcTypeId, POMast.VcTypeSubId, POMast.mid "
                          + " FROM POMast " + Settings.dbNoLockString + "  "
                          + " WHERE (POMast.R = 0) AND POMast.POMastId ='" + escapeSql(POMastID) + "'";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return ds;

        }
        /// <summary>
        /// gets POmastId by BillNo, null if no such entry
        /// </summary>
        /// <param name="billNo"></param>
        /// <returns></returns>
        public string getByBillNo(string billNo)
        {
            DataBase dataBase = new DataBase();
            string poMastId, strSQL;
            strSQL = " SELECT POmast.POmastId FROM POmast " + Settings.dbNoLockString + "  "
                   + " WHERE  POMast.R = 0 AND POMast.T = 0 AND POMast.BillNo = '" + escapeSql(billNo) + "'";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                // The direct cast requires the scalar to be a string or null; any other type,
                // DBNull included, throws InvalidCastException.
                poMastId = (string)dataBase.ExecuteScalar(conn, CommandType.Text, strSQL);
            }
            return poMastId;
        }

        public DataSet getPODetailByID(string strPOmastID)
        {
            DataBase dataBase = new DataBase();
            DataSet ds = new DataSet();
            // The argument sits between the quotes of an IN list, so several ids can be passed as
            // a','b, which becomes ('a','b'). The WHERE also tests POdet, unit and itmast columns,
            // so a POMast row with no matching detail, unit or item row is dropped. Results are
            // ordered by POmastid and then detail slno.
            string strSQL = "select POmast.POmastid,POdet.POdetid,POdet.rate,POdet.amount,POdet.discount, POdet.disrate,POdet.qty,POdet.TaxRate,POdet.Tax,itmast.itname,itmast.citcode,unit.unitname from POmast "
                          + Settings.dbNoLockString + "  " + " left join POdet " + Settings.dbNoLockString + "  "
                          + " on POmast.POmastid=POdet.POmastid left join unit "
                          + Settings.dbNoLockString + "  " + " on unit.unitid=POdet.unitid  left join itmast "
                          + Settings.dbNoLockString + "  " + " on POdet.itmastid=itmast.itmastid where POmast.T=0 and POmast.R=0 and POdet.T=0 and POdet.R=0 "
                          + " and unit.T=0 and unit.R=0 and itmast.T=0 and itmast.R=0 and  POmast.POmastId in ('" + strPOmastID + "') order by POdet.POmastid, POdet.slno ";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return ds;

        }

        public DataSet getEntryRefIdListByPORefmastIdList(string poRefMastIdList)
        {
            DataBase dataBase = new DataBase();
            // poRefMastIdList is inserted raw into IN(...), so it must be a comma-separated list
            // of quoted literals. Those values are matched against EntryRefId, not against
            // poRefMastId.
            string strSQL = "SELECT poRefDetId, EntryRefId, PoRefBaseId, poRefMastId FROM PoRefDet " + Settings.dbNoLockString + "  "
                          + " WHERE PoRefDet.R = 0 AND PoRefDet.EntryRefId IN("
                          + poRefMastIdList + ")";
            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSQL);
            }
            return ds;
        }
        #endregion Get Methods
    }
}
