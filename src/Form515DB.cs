/*
 * Loads, lists and saves Form515 records. post saves a typed Form515DS in one transaction: it
 * prepares the rows, records change tracking, numbers a new record through NomastDB.newBillNo
 * inside the same transaction, copies the record id into the LogMast row and then writes the
 * DataSet. The read methods build queries over form515, goodsmast, billmast, billadd, acmast,
 * locsec, allmast and billtypeset, and put Settings.dbNoLockString after each table name.
 * Condition strings from callers are appended as raw SQL, while single ids are escaped.
 */
using System;
using System.Data;
using Common;
using Common.Model;
namespace DataAccess
{
    public class Form515DB
    {
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void fillByID(Form515DS ds, string form515Id)
        {
            DataBase objData = new DataBase();
            using (IDbConnection objConnection = objData.GetConnection())
            {
                // Fills the DataSet using Form515ID as the key column.
                objData.FillDatasetByID(ds, objConnection, "Form515ID", form515Id);
            }
        }

        /// <summary>
        /// Overwrites TNo on the first Form515 row with a fresh transaction number, so that table
        /// must already hold a row.
        /// </summary>
        private void replanceTranNo(Form515DS ds)
        {
            string tranNo = TranDB.getTranNo();
            DataRow dr = ds.Tables["Form515"].Rows[0];
            dr["TNo"] = tranNo;
        }

        /// <summary>
        /// The order of steps matters. Tracking runs before numbering, and numbering uses objTran,
        /// so the allocated number is committed or lost together with the save. LogMast gets the id
        /// before UpdateDataset writes it. The method returns true or throws.
        /// </summary>
        public bool post(Form515DS ds, EntryEnum entry)
        {
            try
            {
                DataBase objData = new DataBase();
                objData.prepareDsForUpdation(ds, "Form515", entry);
                using (IDbConnection objConnection = objData.GetConnection())
                {
                    IDbTransaction objTran = objConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                    objData.TrackUpdate(ds, entry, objTran, "Form515", "Form515Id");
                    if (entry == EntryEnum.New)
                    {
                        // DataTableCollection lookup ignores case when no case-variant names
                        // clash, so "form515" finds the Form515 table.
                        DataRow drHeader = ds.Tables["form515"].Rows[0];
                        string nomastId = drHeader["NoMastId"].ToString();
                        string locId = drHeader["LocId"].ToString();
                        string secId = drHeader["SecId"].ToString();
                        NomastDB nomastDB = new NomastDB();
                        // dt is parsed with the current culture, so an empty or unparsable date
                        // throws here and is wrapped below.
                        Common.Model.Number tranNumber = nomastDB.newBillNo(
                                                                nomastId,
                                                                locId, secId,
                                                                string.Empty, string.Empty,
                                                                DateTime.Parse(ds.Tables["Form515"].Rows[0]["dt"].ToString()),
                                                                objTran, objData);

                        // The four parts of the allocated number are copied onto the header row
                        // before it is written.
                        ds.Tables["Form515"].Rows[0]["Form515No"] = tranNumber.no;
                        ds.Tables["Form515"].Rows[0]["Pfix"] = tranNumber.pPfix;
                        ds.Tables["Form515"].Rows[0]["Vcno"] = tranNumber.vcNo;
                        ds.Tables["Form515"].Rows[0]["Sfix"] = tranNumber.sPfix;

                    }
                    // The DataSet must already contain a LogMast row; otherwise indexing throws
                    // and the save is abandoned.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Form515"].Rows[0]["Form515Id"];
                    objData.UpdateDataset(ds, entry, objTran, "Form515", "Form515Id");
                    objTran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The original exception and the DataSet go with the wrapper, and "
                // [Updatefailure]" is added to the message.
                throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
            }
        }
        public System.Data.DataSet getentityproperty(string form515Id)
        {
            DataBase objData = new DataBase();
            // Returns the summary columns for one active record.
            string sqlCmd = "select form515id,form515no,name, dcno,dcdate from form515 " + Settings.dbNoLockString + "  WHERE (form515.R = 0) AND (form515.T = 0)  AND form515.form515id ='" + EscapeSql(form515Id) + "'";
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        public System.Data.DataSet getForm515ListByCondi(string condiString)
        {
            DataBase objData = new DataBase();
            // condiString must be a non-empty SQL boolean expression because it is joined with
            // AND. Rows come highest tno first. T is selected even though the filter keeps only T
            // = 0.
            string sqlCmd = "select form515id, Secid, form515no,name, dcno,dcdate,dt as IssueDate,VehicleNo,T " +
                            " from form515 " + Settings.dbNoLockString + "  WHERE (form515.R = 0) AND (form515.T = 0) AND " +
                            condiString + " ORDER BY tno desc ";
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        public DataSet getF515Vctype()
        {
            DataBase objData = new DataBase();
            // The inner join drops AllMast rows that have no billtypeset row, even when their
            // entityid is one of the four listed ids.
            string sqlCmd = " SELECT Allmast.AllMastId,Allmast.Name from Allmast " + Settings.dbNoLockString +
                           "  inner join billtypeset " + Settings.dbNoLockString +
                           "  on allmast.allmastid = billtypeset.allmastid " +
                           " WHERE Allmast.R = 0 and Allmast.T =0 And Allmast.type=2 " +
                           " and ( allmast.entityid = '#3' or allmast.entityid  = '#125' or allmast.entityid='#17' or allmast.entityid='#124' " +
                           " or billtypeset.form515 = 1) ";
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        public DataSet getPendingList(string strCondi)
        {
            DataBase objData = new DataBase();
            // Lists goods records that no form515 row points to yet, limited to the same four
            // vctypeid values. The WHERE tests locsec.r = 0 and acmast.r = 0, so rows where a left
            // join found nothing have NULL r and are dropped. strCondi must be a non-empty
            // expression.
            string sqlCmd = " SELECT goodsmast.goodsmastid ,locsec.name as Section , goodsmast.billno,goodsmast.dt, acmast.name "+
                            " FROM GOODSMAST " + Settings.dbNoLockString +
                            " left join acmast " + Settings.dbNoLockString +
                            " on goodsmast.acsubid=acmast.acmastid "+
                            " left join locsec " + Settings.dbNoLockString +
                            "  on goodsmast.secid = locsec.locsecid "+
                            " WHERE  NOT EXISTS (SELECT GOODSMASTID FROM FORM515 WHERE FORM515.GOODSMASTID=GOODSMAST.GOODSMASTID) " +
                            " and goodsmast.r=0 and goodsmast.t=0 and locsec.r= 0 and acmast.r = 0 " +
                            " and  (goodsmast.vctypeid ='#3' or goodsmast.vctypeid='#125' or goodsmast.vctypeid ='#17' or goodsmast.vctypeid ='#124' ) " + 
                            " and  " + strCondi;
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }
        public DataSet getByGoodsMastId(string strGoodsMastId)
        {
            DataBase objData = new DataBase();
            // Every join is inner, so a goods record lacking a bill, bill address or account
            // returns no row. goodsmast.r itself is not checked.
            string sqlCmd = "SELECT   billmast.secid,billmast.dt,billmast.billno,  billadd.totNetAmt as TotAmount, BillAdd.Name, BillAdd.Add1, BillAdd.Add2, "+
                             "  BillAdd.Add3, BillAdd.post,billadd.pincode, BillAdd.TinNo,ACMAST.CSTNO , BillAdd.deliName, BillAdd.deliAdd1, BillAdd.deliAdd2, billadd.vehicleno,"+
                            " BillAdd.deliAdd3, BillAdd.TotQty, BillAdd.TotTQty,BillAdd.TotMQty "+ 
                            " FROM  GoodsMast " + Settings.dbNoLockString +
                            "  INNER JOIN Billmast "+ Settings.dbNoLockString + 
                            "  ON GoodsMast.billmastid = Billmast.BillmastId "+ 
                            " INNER JOIN  BillAdd " + Settings.dbNoLockString + 
                            " ON Billmast.BillmastId = BillAdd.BillMastId "+
                            " INNER JOIN ACMAST " + Settings.dbNoLockString +  
                            "  ON ACMAST.ACMASTID  = GOODSMAST.ACSUBID "+
                            "  where goodsmast.goodsmastid='" + EscapeSql(strGoodsMastId) + "'" +
                            " and billmast.r = 0 and billadd.r = 0 and acmast.r = 0";
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }    
        public DataSet getByForm515Id(string strForm515Id)
        {
            DataBase objData = new DataBase();
            // Returns all columns of one active form515 record.
            string sqlCmd = "SELECT * from form515 "+ Settings.dbNoLockString +
                            "  where t=0 and r=0 and form515id='" + EscapeSql(strForm515Id) + "'";
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, sqlCmd);
            }
            return ds;
        }

        public DataSet getForm515Reg(string strCondi)
        {
            DataBase objData = new DataBase();
            // Register rows, filtered by a raw condition that must not be empty.
            string strSql = "SELECT form515Id,DT ,DcNo,DcDate,Name,Add1,Add2,Add3,Post, Pincode,Remark,Net,TotTqty,totqty, vehicleno,form515No,GoodsDesc from form515 " + Settings.dbNoLockString
                   + "  Where  form515.r = 0  and form515.t = 0 and " + strCondi;
            DataSet ds;
            using (IDbConnection conn = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ds;

        }


    }
}
