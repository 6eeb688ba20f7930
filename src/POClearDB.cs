/*
 * Saves and reads purchase orders held as POMast rows with PORefMast, PODet and LogMast rows
 * beside them. post runs a fixed sequence inside a transaction the caller supplies. It tracks the
 * update, numbers a new entry, copies POMast's TNO to the reference and log rows, and checks a
 * manually entered number for duplicates. It then stamps the bill number into track numbers and
 * the log description, and writes the data set. The remaining methods each open their own
 * connection, run one SELECT, and return a data set or a single value. Values are put in quotes
 * through escapeSql, and comma lists through quoteSqlList.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;
using Common;
using Common.Model;

namespace DataAccess
{
    public class POClearDB
	{
		public POClearDB()
		{

		}
        /// <summary>
        /// The caller owns both the transaction and the DataBase, and this method neither commits
        /// nor rolls back. POMast row 0 drives every step, and LogMast must hold a row 0 for the
        /// log description. Any failure, including a duplicate number, is rethrown as DALException
        /// carrying the data set, with " [Updatefailure]" appended to the message.
        /// </summary>
        public bool post(PODS ds, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
		{
			try 
			{
                dataBase.TrackUpdate(ds, entry, tran, "POmast", "PoMastId");
                //for new 
                //this will replance the new BillNo instead of BillNo kept in dataset
                if (entry == EntryEnum.New)
                {
                    // Numbering runs before validation and before the track numbers are stamped,
                    // so both see the final BillNo.
                    this.replanceNewNo(ds, tran, dataBase);
                }

                //this will replance the new tNo instead of tno kept in dataset
                this.replanceTranNoToOthers(ds);

                //this will validate Manual Number
                if (!this.validateNumber(ds , tran ,  dataBase))
                {
                    // A false result from the manual-number check becomes this exception, which
                    // the catch below wraps like any other failure.
                    throw new Exception("Duplicate Number");
                }
				
                //while sending back to client end the Set the billno for make the customer know is a new no for new entry
                this.updateNewNo(ds, tran, dataBase);

                //Keep the billno and the billno as a discription in Logmast under new button entry
                ds.Tables["LogMast"].Rows[0]["LogDesc"]  = ds.Tables["POmast"].Rows[0]["BillNo"];
				
				//update into database 
                dataBase.UpdateDataset(ds, entry, tran, "POMast", "PoMastId");
					   
				// Success is reported only after every step has finished; failure paths throw
				// instead of returning false.
				return true;
			}
			catch(Exception ex)
			{
				
				// The original exception stays as the inner exception, and the data set goes with
				// it so the caller still holds the rows that failed.
				throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
			}
		}

        /// <summary>
        /// Each PORefMast and LogMast row that is not deleted takes POMast row 0's TNO. Deleted
        /// rows are skipped because writing a field of a deleted DataRow throws. "Pomast" and
        /// "POmast" find the same table, because DataSet table lookup ignores case when only one
        /// table matches.
        /// </summary>
        private void replanceTranNoToOthers(PODS ds)
        {
            foreach (DataRow dr in ds.Tables["PORefMast"].Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                    dr["TNO"] = ds.Tables["POmast"].Rows[0]["TNO"];
            }
            foreach (DataRow dr in ds.Tables["LogMast"].Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                    dr["TNO"] = ds.Tables["Pomast"].Rows[0]["TNO"];
            }

        }

        /// <summary>
        /// Fills the caller's data set in place with the rows keyed by this POMastId. The
        /// connection is closed when the using block ends.
        /// </summary>
        public void fillByID(PODS ds, string poMastID)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, dbConnection, "POMastId", poMastID);
            }
        }         
     
        /// <summary>
        /// Sets BillNo on POMast row 0. When NoEntryType is "0", the number parts come from
        /// NomastDB.newBillNo within the caller's transaction. Otherwise BillNo is assembled from
        /// the Pfix, Vcno and Sfix already in the row.
        /// </summary>
        private void replanceNewNo(PODS ds, IDbTransaction tran, DataBase dataBase)
        {
            //=============================get all the required varriable to get the new No start=====================

            DataRow poMastRow = ds.Tables["POMast"].Rows[0];
            LocDB locDB = new LocDB();
            // Both prefixes come from getBrPfix, once with the row's location id and once with its
            // section id.
            string locFix = locDB.getBrPfix(poMastRow["LOCID"].ToString());
            string secFix = locDB.getBrPfix(poMastRow["SECID"].ToString());
            //=============================get all the required varriable to get the new No Finish=====================

            //this will rpleance the new no. in the billno field of Pomast under POmastRow         
            if (poMastRow["NoEntryType"].ToString() == "0")
            {

                //it will get all the attribute of a specific map
                string nomastId = poMastRow["NoMastId"].ToString();
                string locId = poMastRow["LocId"].ToString();
                string secId = poMastRow["SecId"].ToString();
                // The date passes through its string form, so DateTime.Parse uses the current
                // culture and throws on an empty or unparseable value.
                DateTime date = DateTime.Parse(poMastRow["dt"].ToString());
                NomastDB nomastDB = new NomastDB();
                Number number = nomastDB.newBillNo(nomastId, locId, secId, locFix, secFix, date, tran, dataBase);
                // All four parts are written back, so the row keeps the pieces alongside the
                // combined number.
                poMastRow["BillNo"] = number.no;
                poMastRow["Pfix"] = number.pPfix;
                poMastRow["Vcno"] = number.vcNo;
                poMastRow["Sfix"] = number.sPfix;
            }
            else
            {
                // Each part is trimmed before joining; for example Pfix "PO/", Vcno "15 " and Sfix
                // "/A" give "PO/15/A".
                poMastRow["BillNo"] = poMastRow["Pfix"].ToString().Trim() + poMastRow["Vcno"].ToString().Trim() + poMastRow["Sfix"].ToString().Trim();

            }
        }

        /// <summary>
        /// For each reference row that is not deleted, POMast's BillNo is written into trackno. The
        /// only exception is a row with RefType "1" that already has a non-empty trackno, which is
        /// kept. For example, RefType "1" with trackno "PO/7" stays as it is, while RefType "2" is
        /// overwritten.
        /// </summary>
        private void updateNewNo(PODS ds, IDbTransaction tran, DataBase dataBase)
        {
            for (int i = 0; i < ds.Tables["poRefMast"].Rows.Count; i++)
            {
                if (ds.Tables["poRefMast"].Rows[i].RowState != DataRowState.Deleted)
                {
                    if (ds.Tables["poRefMast"].Rows[i]["RefType"].ToString() != "1" || ds.Tables["poRefmast"].Rows[i]["trackno"] == System.DBNull.Value 
                        || ds.Tables["poRefmast"].Rows[i]["trackno"].ToString() == string.Empty || ds.Tables["poRefmast"].Rows[i]["trackno"].ToString() == "")
                    {
                        ds.Tables["poRefMast"].Rows[i]["trackno"] = ds.Tables["pomast"].Rows[0]["BillNo"];
                    }
                }
            }    
        }

        /// <summary>
        /// Only numbers with NoEntryType other than "0" are checked; for "0" the method returns
        /// true without a query. validateMannualNo receives POMast row 0, its table, and the BillNo
        /// and Dt column names, and runs inside the caller's transaction.
        /// </summary>
        private bool validateNumber(PODS ds, IDbTransaction tran, DataBase dataBase)
        {
            bool valid = true;
            if (ds.Tables["POmast"].Rows[0]["NoEntryType"].ToString() != "0")
            {
                NomastDB nomastDB = new NomastDB();
                valid = nomastDB.validateMannualNo(ds.Tables["POmast"].Rows[0], ds.Tables["POmast"],
                        "BillNo", "Dt", tran, dataBase);
            }
            return valid;
        }

        //function to get the list of poRefDetId,EntryRefId on the basis of EntryRefId list
        public DataSet getEntryRefIdListByPORefmastIdList(string poRefMastIdList)
        {
            DataSet ds;
            DataBase dataBase = new DataBase();
            // The ids are matched against EntryRefId, and only R = 0 filters the rows. A list such
            // as "a, b" becomes 'a','b' in the IN clause.
            string sqlCommText = "SELECT poRefDetId, EntryRefId, poRefBaseId, poRefMastId"
                                +" FROM poRefDet WHERE poRefDet.R = 0 "
                                +" AND poRefDet.EntryRefId IN("+quoteSqlList(poRefMastIdList)+")";
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {               
                ds = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlCommText);
            }
            return ds;
        }

        //function to get the record count by poRefMastId list
        public int getReccountByPoRefMastId(string strPoRefMastIdList)
        {
            DataBase dataBase = new DataBase();
            // COUNT without GROUP BY always yields one row, so the result is 0 when no PoRefDet
            // row matches.
            string sqlCommText = "SELECT COUNT(poRefDet.PoRefMastId) AS totcntRec " 
                             + " FROM PoRefDet WHERE PoRefDet.R = 0 AND "
                             + " PoRefDet.PoRefMastId IN (" + quoteSqlList(strPoRefMastIdList) + ")";
            object result;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {               
                result = dataBase.ExecuteScalar(dbConnection,CommandType.Text,sqlCommText);
            }
            if (result != null)
            {
                // The scalar is read back through its string form before being parsed as an int.
                return int.Parse(result.ToString());
            }
            else
            {
                return 0;
            }
        }
        public DataSet getentityproperty(string poMastID)
        {
            DataSet ds;
            DataBase dataBase = new DataBase();

            // Returns VcTypeId, VcTypeSubId and mid for one order, filtered on R = 0 only.
            string sqlCommText = "SELECT POMast.VcTypeId, PoMast.VcTypeSubId ,POmast.mid"
                                +" FROM Pomast WHERE Pomast.R = 0 AND Pomast.PomastId"
                                +" ='"+escapeSql(poMastID)+"'";
                          

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {              
                ds = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlCommText);
            }

            return ds;
        }

        //function created to get the latest Mid Date 20101020
        public string getMid(string poMastID)
        {
            DataBase dataBase = new DataBase();
            string sqlCommText = "SELECT mid FROM poMast"
                + " WHERE (R = 0) AND (T = 0)"
                + " AND PoMastId = '"+escapeSql(poMastID)+"'";
            object result;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {               
                result = dataBase.ExecuteScalar(dbConnection,CommandType.Text,sqlCommText);
            }
            // With no matching row the result is null and the method returns empty. A null mid
            // column comes back as DBNull, whose ToString is also empty.
            if (result != null)
            {
                return result.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        public DataSet getItemnNoValueListByPoMastId(string poMastID)
        {
            DataSet ds;
            DataBase dataBase = new DataBase();

            string sqlCommText = " SELECT PODet.ItmastId, ItMast.ItName, ItMast.CitCode " 
                                 + " FROM PoDet INNER JOIN ItMast ON PODet.ItmastId = ItMast.ItMastID "
                                 + " WHERE PODet.R = 0 AND Itmast.R = 0 AND Itmast.T = 0 "
                                 + " AND PoDet.POMastId = '" + escapeSql(poMastID) + "'";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {               
                ds = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlCommText);
            }
          
            return ds;
        }

        public DataSet getUnitListByPOMastId(string poMastID)
        {
            DataSet ds;
            DataBase dataBase = new DataBase();
            string sqlCommText = "SELECT PODet.PoDetId,PODet.UnitId,Unit.UnitName " 
                + " FROM PoDet INNER JOIN Unit "
                + " ON PODet.UnitId = Unit.UnitId WHERE Unit.T = 0 AND Unit.R = 0 AND PoDet.R = 0 " 
                + " AND PoDet.PoMastId ='"+escapeSql(poMastID)+"'";
       
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {               
                ds = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlCommText);
         
            }
          
            return ds;
        }

        public DateTime getPODt(string pOMastID)
        {
            DataBase dataBase = new DataBase();
           
            string sqlCommText = "SELECT Dt FROM  POmast WHERE R = 0 AND pomastid ='" + escapeSql(pOMastID) + "'";
          
            object result;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {               
                result = dataBase.ExecuteScalar(dbConnection,CommandType.Text,sqlCommText);
            }
            // Convert.ToDateTime turns a null result, meaning no row, into DateTime.MinValue, but
            // it throws on DBNull.
            return Convert.ToDateTime(result);
        }

        public DataSet getBatchNoListByPOMastId(string PoMastID)
        {
            DataSet ds;
            DataBase dataBase = new DataBase();           

            string sqlCommText = "SELECT PODet.PoDetId,PODet.ItSubId,ItSub.BatchNo,PODet.ItmastId " 
                + " FROM PODet INNER JOIN ItSub " 
                + " ON PODet.ItSubId = ItSub.ItSubId WHERE ItSub.T = 0 AND ItSub.R = 0 AND PODet.R = 0 " 
                + " AND PODet.PomastId ='"+escapeSql(PoMastID)+"'";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {               
                ds = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlCommText);
            }
            return ds;
        }

        public DataSet getAcSubNoListByPoMastId(string pOMastID)
        {
            DataSet ds;
            DataBase dataBase = new DataBase();

            string sqlCommText = " SELECT  PoDet.AcSubId, AcMast.Account , PoDet.AcHeadId"
                 + " FROM PoDet INNER JOIN Acmast"
                 + " ON PoDet.AcSubId = AcMast.AcMastId"
                 + " WHERE Acmast.T = 0 AND Acmast.R = 0"
                 + " AND PoDet.R = 0 AND podet.PoMastId = '"
                 + escapeSql(pOMastID) + "'";
            
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {               
                ds = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlCommText);
            }

            return ds;
        }

        public DataSet getPODetListByPomastID(string poMastID)
        {
            DataSet ds;
            DataBase dataBase = new DataBase();

            string sqlCommText = " SELECT PODet.PODetId,PoDet.Qty FROM PoDet"
                + " WHERE (PoDet.R = 0) AND " 
                + " PoDet.PomastId = '" + escapeSql(poMastID) + "'";
        
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {             
                ds = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlCommText);
            }
            return ds;
        }

        public string getByBillNo(string billNo)
        {
            DataBase dataBase = new DataBase();
             string result; 
			
			string sqlCommText = " SELECT POMast.PoMastId FROM POmast "
                + " WHERE  POMast.R = 0 AND PoMast.T = 0 AND"
                + " PoMast.BillNo = '"+escapeSql(billNo)+"'";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                // The cast gives null when no order has this bill number. When several orders
                // match, the first row's id is returned.
                result =(string) dataBase.ExecuteScalar(dbConnection,CommandType.Text,sqlCommText);
            }
			return result;
        }

        public DataSet getByPoMastID(string PoMastID)
        {
            DataBase dataBase = new DataBase();
            DataSet ds;
            // Takes a comma-separated list and returns the ids from it that still have an active
            // row.
            string sqlCommText = " SELECT PoMast.PoMastId FROM PoMast "
                + " WHERE  PoMast.R = 0 AND PoMast.T = 0 AND" 
                + " PoMast.PoMastid in (" + quoteSqlList(PoMastID) +")";
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConnection,CommandType.Text,sqlCommText);
            }
           
            return ds;
        }

        public DataSet showHistory(string dCondi)
        {
            DataBase dataBase=new DataBase();
            DataSet result;
            // dCondi goes in as raw SQL after AND, so it must be a complete condition over pomast
            // and podet. TOP 20 with the date descending returns the 20 most recent detail lines,
            // not 20 orders.
            string sqlCommText = "SELECT TOP 20 pomast.pomastid,poMAST.DT,pomast.BILLNO,podet.qty,podet.mqty,podet.tqty,podet.amount,podet.discount as discount,podet.rate,podet.tax" 
                 + " from pomast INNER JOIN podet ON pomast.pomastid = podet.pomastid " 
                 + " AND poDet.r = 0  WHERE PoMast.T = 0 AND PoMast.R = 0 AND " + dCondi 
                 + " ORDER BY Pomast.DT DESC ";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                result=dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlCommText);
            }

            return result;            
 
       }

        public DataSet getPOOrderNoByPOMastId(string POMastId)
        {
            DataSet ds;
            DataBase dataBase = new DataBase();

			// The left join keeps orders with no POAdd row, which show a null PartyBillNo. An
			// order with several POAdd rows appears once for each of them.
			string sqlCommText = "SELECT POOrder.OrderMastId, OrderMast.BillNo"
                + ", POAdd.PartyBillNo"
                + " FROM POOrder INNER JOIN OrderMast"
                + " ON POOrder.OrderMastId = OrderMast.OrderMastId"
                + " LEFT OUTER JOIN POAdd ON POOrder.POMastId = "
                + " POAdd.POMastId"
                + " WHERE POOrder.R = 0 AND POOrder.poMastId"
                + " = '" + escapeSql(POMastId) + "'";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConnection,CommandType.Text,sqlCommText);
            }
            return ds;
        }

        public DataSet getAcSubNoListByPOMastId( string POMastID)
        {
            DataSet ds;
            DataBase dataBase = new DataBase();

            // Returns each active detail line's sub-account id, its Account name and the head id,
            // only where the AcMast row is active.
            string sqlCommText = " SELECT "
                + " PODet.AcSubId, AcMast.Account"
                + " , PODet.AcHeadId "
                + " FROM PODet INNER JOIN Acmast"
                + " ON PODet.AcSubId = AcMast.AcMastId "
                + " WHERE Acmast.T = 0 AND Acmast.R = 0"
                + " AND PODet.R = 0 AND POdet.POMastId = '" + escapeSql(POMastID) + "'";
            
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConnection,CommandType.Text,sqlCommText);
            }
            return ds;
        }

        public DataSet getOrdNoPendingList(string vcTypeId, string acmastId, string acsubId)
        {
            DataSet ds;
            DataBase dataBase = new DataBase();
            // The vouchertype filter always applies. The account is filtered only when acmastId is
            // non-empty, and the sub-account rule works as in createCondition.
            string addCondition = "POMast.VcTypeId ='"+escapeSql(vcTypeId)+"'";
            if (acmastId!=string.Empty)
            {
                addCondition=addCondition+" AND POMast.AcmastId ='"+escapeSql(acmastId)+"'";
                if (acsubId == string.Empty)
                {
                    AccountDB accDb = new AccountDB();
                    if (accDb.isHasSubAc(acmastId))
                    {
                        addCondition = addCondition+" AND POMast.AcSubId ='"+escapeSql(acsubId)+"'";
                    }
                }
                else
                {
                    addCondition=addCondition+" AND POMast.AcSubId ='"+escapeSql(acsubId)+"'";
                }
            }

			// DISTINCT collapses the several PendingPO rows an order can have into one row per
			// order. POMastId is returned under the alias OrderMastId.
			string sqlCoomText ="SELECT DISTINCT POMast.POMastId as OrderMastId,PoMast.BillNo," 
					+"PoAdd.PartyBillNo,PoMast.Dt FROM"
					+" PendingPO inner join POMast on PendingPO.POMastId=POMast.POmastid "
					+" LEFT OUTER JOIN POAdd ON POMast.PoMastId ="
					+" PoAdd.POMastId and POadd.r=0"
					+" and Poadd.t = 0 WHERE "+addCondition;
		
			 using (IDbConnection dbConnection = dataBase.GetConnection())
             {               
                 ds = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlCoomText);
             }
          
             return ds;
        }

        public DataSet getPOPendingList(string vctypeID, string POMastIDlist, string acmastID, string acSubID, string itMastID)
        {
            DataSet ds;
            DataBase dataBase = new DataBase();                
            // POMastID is passed as empty here, so the list below is the only filter on orders.
            string addCondition = createCondition("Pendingpo", vctypeID, string.Empty, acmastID, acSubID, itMastID);            
            if (POMastIDlist != string.Empty)
            {
                addCondition = addCondition + " AND PendingPO.POMastId IN (" + quoteSqlList(POMastIDlist) + ")"; 
            }
            
            // Balances are summed and rates averaged for each reference line and item. Rows are
            // ordered by the highest serial number in each group.
            string sqlCommText = "SELECT PendingPO.PORefMastId,PendingPO.poRefBaseId,"
                + " PendingPO.PoMastId, SUM(PendingPO.BalQty) As Balqty,"  
                + " SUM(PendingPo.BalMQty) AS BalMQty,"
                + " SUM(PendingPO.BalTQty) As BalTqty, AVG(PendingPO.AvgRate) As AvgRate," 
                + " PendingPO.itmastid, PendingPO.TrackNo, PendingPO.PartyBillNo,"
                + " PendingPO.ItSubId,PendingPO.StockBookId, "
                + " PendingPo.AcmastId,PendingPo.AcSubId,PendingPo.TradeCode, PendingPo.LocId,"
                + " MAX(PendingPO.slno) AS Slno, PendingPO.Itname,PendingPo.CitCode,PendingPo.BasicUnitId,PendingPO.UnitName,"
                + " ItSub.BatchNo,ItVatGrp.TaxRate "
                + " FROM PendingPO " 
                + " LEFT OUTER JOIN ItSub ON PendingPO.ItSubId = ItSub.ItSubId AND ItSub.R = 0 "
                + " LEFT OUTER JOIN ItVatGrp ON PendingPO.ItVatGrpId = ItVatGrp.ItVatGrpId AND ItVatGrp.R = 0 "
                + " WHERE " + addCondition + " " 
                + " GROUP BY "
                + " PendingPO.poRefMastId,PendingPo.poRefBaseId,"
                + " PendingPo.POMastId, PendingPo.itmastid, PendingPo.TrackNo, PendingPO.PartyBillNo,"
                + " PendingPo.ItSubId,"
                + " PendingPO.StockBookId, PendingPO.AcmastId,PendingPo.AcSubId,PendingPo.TradeCode,PendingPO.LocId,"
                + " PendingPO.Itname,PendingPo.CitCode,PendingPo.BasicUnitId,PendingPO.UnitName,"
                + " ItSub.BatchNo,ItVatGrp.TaxRate "
                + " Order by Max(PendingPO.Slno)";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlCommText);
            }
            return ds;
        }

        /// <summary>
        /// create the text of condition to fill the PendingPO list
        /// </summary>
        private string createCondition(string tableName, string vctypeID, string POMastID, string acmastID, string acSubID, string itMastID)
        {
            DataBase dataBase = new DataBase();
            // Each column is prefixed with tableName. For example "Pendingpo", "V1", "", "A1",
            // "S1", "" gives "Pendingpo.VcTypeId ='V1' AND Pendingpo.AcmastId ='A1' AND
            // Pendingpo.AcSubId ='S1'".
            string addCondition = tableName+".VcTypeId ='"+escapeSql(vctypeID)+"'";
            if (POMastID != string.Empty)
            {
                addCondition = addCondition + " AND " + tableName + ".poMastId ='" + escapeSql(POMastID) + "'";
            }
            if (acmastID != string.Empty)
            {
                addCondition = addCondition + " AND "+tableName+".AcmastId ='" + escapeSql(acmastID) + "'";
                // An account with sub-accounts but no sub-account given gets AcSubId ='' added, so
                // only rows with an empty AcSubId match. Accounts without sub-accounts are not
                // filtered on AcSubId.
                if (acSubID == string.Empty)
                {
                    AccountDB accountDB = new AccountDB();
                    if (accountDB.isHasSubAc(acmastID))
                    {
                        addCondition = addCondition + " AND "+tableName+".AcSubId ='" + escapeSql(acSubID) + "'";
                    }
                }
                else
                {
                    addCondition = addCondition + " AND " + tableName + ".AcSubId ='" + escapeSql(acSubID) + "'";
                }
            }
            if (itMastID != string.Empty)
            {
                addCondition = addCondition + " AND " + tableName + ".ItmastId ='" + escapeSql(itMastID) + "'";
            }
            return addCondition;
        }

        /// <summary>
        /// doubles the quotes of a value placed inside a quoted sql literal
        /// </summary>
        private static string escapeSql(string value)
        {
            // Doubling each quote keeps the value inside its literal, so a'b becomes a''b. Null
            // becomes an empty string.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// turns a comma separated id list into a list of quoted sql literals
        /// </summary>
        private static string quoteSqlList(string list)
        {
            // Items are trimmed and stripped of surrounding quotes before being quoted again, so "
            // 'A1', B2" gives 'A1','B2'. A null or empty list yields '' as the only item, and a
            // trailing comma adds another ''.
            string[] items = (list == null ? string.Empty : list).Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = "'" + escapeSql(items[i].Trim().Trim('\'')) + "'";
            }
            return string.Join(",", items);
        }
    }
}
