/*
 * Saves opening balances for sub-accounts and lists them. updateOpBal walks every row of the first
 * table and either splits OpAmt into OpDr and OpCr by the account's AcSuperId group or, for other
 * groups, recomputes OpAmt from them. It writes the result back into the row, then issues one
 * UPDATE on AcOP per row, all inside a single transaction that commits only after the last row.
 * getAcSubOpBalList reads those balances joined with account and deposit data.
 */
using System;
using System.Data;
using Common;
using System.Data.SqlClient;
using System.ServiceModel;
using System.ServiceModel.Channels;
using VPNConnectionService;
using System.Data.OracleClient;

namespace DataAccess
{
   public class SubAccountOPBalDB
   {
       /// <summary>
       /// The DataSet's rows are changed in place as well as written, so the caller sees the
       /// derived OpDr, OpCr and OpAmt; any parse or SQL error skips Commit, and the finally block
       /// disposes the open transaction.
       /// </summary>
       public bool updateOpBal(DataSet tempOpBalDs)
       {
           DataBase dataBase = new DataBase();
           IDbTransaction dbTran = null;

           string strCmd = string.Empty;
           decimal decOpAmt = 0;

           try
           {
               using (IDbConnection dbConn = dataBase.GetConnection())
               {
                   dbTran = dbConn.BeginTransaction(IsolationLevel.ReadCommitted);
                   // Read once before the loop, so every row updated in this call gets the same
                   // EDT.
                   DateTime dtEntryDate = dataBase.GetEntrydt();
                   string strEDT = Utility.CleanDateTime(dtEntryDate.ToString());

                   foreach (DataRow opRow in tempOpBalDs.Tables[0].Rows)
                   {
                       // OpAmt must be numeric text in every row, even in the default branch where
                       // it is later overwritten; a DBNull gives empty text and decimal.Parse
                       // throws.
                       decOpAmt = decimal.Parse(opRow["OpAmt"].ToString());

                       opRow.BeginEdit();
                       switch (opRow["AcSuperId"].ToString())
                       {
                           // For these two groups, a positive OpAmt is a credit: 500 gives OpCr
                           // 500 and OpDr 0. Zero or a negative value goes to OpDr with its sign
                           // kept, so -500 gives OpDr -500 and OpCr 0.
                           case "#ACMASSHARECAPITAL":
                           case "#ACMASDEPOSITLIABILITIES":
                               if (decOpAmt > 0)
                               {
                                   opRow["OpCr"] = opRow["OpAmt"];
                                   opRow["OpDr"] = 0;
                               }
                               else
                               {
                                   opRow["OpCr"] = 0;
                                   opRow["OpDr"] = opRow["OpAmt"];
                               }
                               break;

                           // Investment groups are the reverse: a positive OpAmt becomes OpDr, and
                           // zero or a negative value becomes OpCr with its sign kept.
                           case "#ACMASINVINSHARES":
                           case "#ACMASINVESTMENTS":
                           case "#ACMASINVINDEPOSITS":
                               if (decOpAmt > 0)
                               {
                                   opRow["OpDr"] = opRow["OpAmt"];
                                   opRow["OpCr"] = 0;
                               }
                               else
                               {
                                   opRow["OpDr"] = 0;
                                   opRow["OpCr"] = opRow["OpAmt"];
                               }
                               break;

                           // Other groups keep OpDr and OpCr as entered and derive OpAmt as their
                           // absolute difference: OpDr 300 and OpCr 1000 give 700, so OpAmt does
                           // not record which side is larger.
                           default:
                               decOpAmt = decimal.Parse(opRow["OpDr"].ToString()) - decimal.Parse(opRow["OpCr"].ToString());
                               opRow["OpAmt"] = Math.Abs(decOpAmt);
                               break;
                       }
                       opRow.EndEdit();

                       // Column values are concatenated through their default text form, so each
                       // numeric column must render as a plain SQL number; EDT gets the entry date
                       // prepared before the loop.
                       strCmd = "Update AcOP Set OpAmt = " + opRow["OpAmt"] + ", OpCr =" + opRow["OpCr"] + ", OpDr =" +
                                                        opRow["OpDr"] + ", OpInt=" + opRow["OpInt"] + ", OpProduct =" +
                                                        opRow["OpProduct"] + ", OpActualInt =" +
                                                        opRow["OpActualInt"] + ", OpPaidInt =" + opRow["OpPaidInt"] +
                                                        ", OpIntDiff =" +
                                                        opRow["OpIntDiff"] + ", DivDue =" + opRow["DivDue"] +
                                                        ", OpPInt = " + opRow["OpPint"] + ", EDT ='" + strEDT + "'";

                         // Date columns are set only when the row has a value, so a NULL in the
                         // DataSet leaves the stored date unchanged rather than clearing it.
                         if (opRow["OpIntDt"] != null && opRow["OpIntDt"] != DBNull.Value)
                        {
                            strCmd = strCmd + ",OpIntDt = '" + Utility.CleanDate(opRow["OpIntDt"].ToString()) + "'"; 
                        }

                        if (opRow["LastTranDt"] != null && opRow["LastTranDt"] != DBNull.Value)
                        {
                            strCmd = strCmd + ",LastTranDt = '" + Utility.CleanDate(opRow["LastTranDt"].ToString()) + "'";
                        }

                       // Each UPDATE targets the active AcOP rows of one AcmastId; a row with no
                       // match changes nothing and raises no error.
                       strCmd = strCmd + " WHERE R = 0 AND T = 0 AND AcmastId ='" + escapeSql(opRow["AcmastId"].ToString()) + "'";

                       dataBase.ExecuteNonQuery(dbTran, CommandType.Text, strCmd);
                   }
                   dbTran.Commit();
                   return true;
               }
           }
           catch (Exception ex)
           {
               throw ex;
           }
           finally
           {
               if (dbTran != null)
               {
                   dbTran.Dispose();
               }
           }
       }
       
       /// <summary>
       /// condiString and orderString go in verbatim after WHERE and ORDER BY, so both must be
       /// non-empty. The inner join keeps only accounts with an AcOp row where R = 0. The left join
       /// to DepoSitView leaves IntToPr and DpAmt NULL for accounts without a deposit match.
       /// </summary>
       public DataSet getAcSubOpBalList(string condiString, string orderString)
        {
            DataSet tempDataSet;

            string strCmd = "SELECT AcSub.AcMastId, AcSub.Account, AcSub.Name, " +
                            " AcSub.AcOpenDt,AcOp.OpAmt, AcOp.OpCr, AcOp.OpDr, AcOp.OpInt," +
                            " AcOp.OpProduct, AcOp.OpIntDt, AcOp.OpActualInt, AcOp.OpPaidInt," +
                            " AcOp.OpIntDiff, AcOp.BookBeginDT, AcOp.DivDue,  AcOp.LastTranDt," +
                            " Acop.OpPInt,Acop.OpDmd,AcOp.AcOpId,AcSub.AcParentId,AcSub.AcSuperID,AcSub.AcActID, " +
                            " DepoSitView.IntToPr, DepoSitView.DpAmt " +
                            " FROM AcSub " + Settings.dbNoLockString + " INNER JOIN AcOp " +
                            Settings.dbNoLockString + " ON AcSub.AcMastId = AcOp.AcMastId" +
                            " AND AcOp.R = 0 LEFT OUTER JOIN " +
                            " DepoSitView ON AcSub.AcmastId = DepoSitView.AcmastID " +
                            " WHERE " + condiString + " ORDER BY " + orderString;

            DataBase dataBase = new DataBase();
            using (IDbConnection dbConn = dataBase.GetConnection())
            {
                tempDataSet = dataBase.ExecuteDataset(dbConn, CommandType.Text, strCmd);
        
            }

            return tempDataSet;
        }

       /// <summary>
       /// Doubles single quotes so the AcmastId stays inside its literal: a'b becomes a''b, and
       /// null becomes empty.
       /// </summary>
       private static string escapeSql(string value)
       {
           return value == null ? string.Empty : value.Replace("'", "''");
       }
   }
}
