/*
 * Saves a voucher held in a VoucherDS and runs read-only queries over bills, voucher lines,
 * references and account settings. post works inside a transaction and DataBase object owned by
 * the caller. It tracks the update, gives new bills their number and copies it into referenced
 * rows, copies the bill's TNO onto ItRefMast and LogMast rows, and validates manual numbers. It
 * then hands the dataset to UpdateDataset without committing. The read methods each open their own
 * connection; some append caller-supplied SQL condition or order fragments as they are, while id
 * arguments pass through escapeSql first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;
using Common.Model;
using DataAccess;

namespace DataAccess
{
	/// <summary>
	/// DataAccess for Voucher
	/// </summary>
	public class VoucherDB
	{
		public VoucherDB()
		{

		}

		/// <summary>
		/// Doubles single quotes so an id stays inside its quoted SQL literal; null passes through.
		/// </summary>
		private static string escapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Writes the voucher within the caller's transaction and returns true. Any exception,
		/// including a duplicate number, is rethrown as DALException with " [Updatefailure]"
		/// appended. Billmast and LogMast must each hold a row at index 0.
		/// </summary>
		public bool post(VoucherDS ds,EntryEnum entry,IDbTransaction tran, DataBase dataBase)
		{
		    try
		    {
			//Master Parts

                dataBase.TrackUpdate(ds, entry, tran, "Billmast", "BillmastId");
                // Only new entries are numbered and get their RefNo copied; updates keep BillNo as
                // it was loaded.
                if (entry == EntryEnum.New)
                {
                    replanceNewNo(ds,tran,dataBase);
                }
				// The TNO copy runs for every entry kind.
				replanceTranNoToOthers(ds);
				// Validation runs after numbering, so a manual BillNo rebuilt from its parts is
				// the value checked.
				if(!validateNumber(ds,tran,dataBase))
				{
					throw new Exception("Duplicate Number");
				}

				// Runs after numbering so the log description carries the final BillNo.
				ds.Tables["LogMast"].Rows[0]["LogDesc"] =ds.Tables["Billmast"].Rows[0]["BillNo"];


				// No commit here; the caller commits or abandons tran.
				dataBase.UpdateDataset(ds,entry,tran,"Billmast","BillmastId");

				return true;
                
		    }
		
		    catch(Exception ex)
		    {
		        
				throw new DALException(ex.Message +" [Updatefailure]",ex,ds);			
		    }
            
			

		}
		/// <summary>
		/// Copies the first Billmast row's TNO into every live ItRefMast and LogMast row.
		/// </summary>
		private void replanceTranNoToOthers(VoucherDS ds)
		{

			foreach(DataRow dr in ds.Tables["ItRefMast"].Rows)
			{
				// Deleted rows are skipped because ADO.NET throws when a field of a deleted
				// DataRow is written.
				if(dr.RowState != DataRowState.Deleted)
				{
					dr["TNO"] =	ds.Tables["Billmast"].Rows[0]["TNO"];
				}
			}
			foreach(DataRow dr in ds.Tables["LogMast"].Rows)
			{
				if(dr.RowState != DataRowState.Deleted)
				{
					dr["TNO"] =	ds.Tables["Billmast"].Rows[0]["TNO"];
				}
			}
		}			
		/// <summary>
		/// Sets BillNo on the first Billmast row. In auto mode (NoEntryType "0") it draws a number
		/// from NomastDB; otherwise it joins the typed parts. Both paths then push BillNo into
		/// referenced AcRefMast rows.
		/// </summary>
		private void replanceNewNo(VoucherDS ds,IDbTransaction tran, DataBase dataBase)
		{
			DataRow row =ds.Tables["Billmast"].Rows[0];
            LocDB locDB = new LocDB();
            // Both branch prefixes are fetched before the mode check, but only the auto path
            // passes them on.
            string locPrefix = locDB.getBrPfix(row["LOCID"].ToString());
            string secPrefix = locDB.getBrPfix(row["SECID"].ToString());


			if(row["NoEntryType"].ToString() == "0")//Auto
			{
                string noMastID = row["NoMastId"].ToString();
                string locID = row["LocId"].ToString();
                string secID = row["SecId"].ToString();
                // The bill date is parsed from the column's string form.
                DateTime vchDt = DateTime.Parse(row["Dt"].ToString());

                NomastDB noDB = new NomastDB();
                // newBillNo receives the ids, both prefixes, the date, and the caller's
                // transaction and DataBase.
                Number no = noDB.newBillNo(noMastID, locID, secID, locPrefix, secPrefix, vchDt, tran, dataBase);

                // The returned Number supplies the whole number and its three parts, which are
                // stored back so they stay consistent.
                row["BillNo"] = no.no;
                row["Pfix"] = no.pPfix;
                row["Vcno"] = no.vcNo;
                row["Sfix"] = no.sPfix;

				replaceRefNo(ds, tran, dataBase);
				return;
			}
			else //Manual
			{
                // Trimmed parts are joined with nothing between them, e.g. Pfix "JV/ ", Vcno "
                // 12", Sfix "" gives "JV/12".
                row["BillNo"] = row["Pfix"].ToString().Trim() + row["Vcno"].ToString().Trim() + row["Sfix"].ToString().Trim();
				replaceRefNo(ds, tran, dataBase);
			}

		}


	

		public void fillByID(VoucherDS ds,string billmastID)
		{
		    DataBase dataBase=new DataBase();
		    using(IDbConnection connection =dataBase.GetConnection())
		    {
		        dataBase.FillDatasetByID(ds,connection,"BillmastId",billmastID);
                
		    }
		

		}
		/// <summary>
		/// For each live AcRefDet row with RefType "4", sets RefNo on its AcRefMast row to the
		/// bill's BillNo.
		/// </summary>
		private void replaceRefNo(VoucherDS ds,IDbTransaction tran, DataBase dataBase)
		{
			if(ds.Tables["AcRefdet"].Rows.Count !=0)
			{
				DataRow refDetRow ;
				DataRow refMastRow ;

				for (int i=0; i < ds.Tables["AcRefDet"].Rows.Count; i++)
				{
					refDetRow = ds.Tables["AcRefDet"].Rows[i];
					if (refDetRow.RowState != DataRowState.Deleted && refDetRow["RefType"].ToString() == "4") //Against Ref
					{
						// Rows.Find looks the row up by the primary key of AcRefMast. A detail
						// whose master row is absent is skipped.
						refMastRow = ds.Tables["AcRefMast"].Rows.Find(refDetRow["AcRefMastId"]);
						if(refMastRow != null)
						{
							refMastRow["RefNo"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
						}
					}
				}
			}
		}



		/// <summary>
		/// Auto-numbered bills always pass. Manual ones go to validateMannualNo with the row, its
		/// table, and the BillNo and Dt column names, inside the caller's transaction.
		/// </summary>
		private bool validateNumber(VoucherDS ds, IDbTransaction tran, DataBase dataBase)
        {
			bool returnValue = true;
            if(ds.Tables["Billmast"].Rows[0]["NoEntryType"].ToString() != "0")
            {
                NomastDB nomastDB = new NomastDB();
				returnValue = nomastDB.validateMannualNo(ds.Tables["Billmast"].Rows[0],ds.Tables["Billmast"],"BillNo","Dt",tran,dataBase);
            }
			return returnValue;

        }
		/// <summary>
		/// Lists live bills with their BillExtra row and optional AcSub, newest TNO first.
		/// </summary>
		public System.Data.DataSet getByCondi(string dCondi)
		{
			DataBase dataBase =new DataBase();
			
			// dCondi is appended as-is after AND, so it must be a complete SQL predicate that can
			// name these tables. The LEFT join keeps bills without an AcSub match, with null
			// account columns.
			string strSQLCmd ="SELECT Billmast.BillmastId, Billmast.BillNo,Billmast.VcNo, Billmast.Dt, Billmast.TotDr, Billmast.TotCr,"+
			"Billmast.RefNo,BillMast.T, BillExtra.DayBeginDt,"+
			"AcSub.AcPfix, AcSub.Account, AcSub.Name  "+
			"FROM Billmast "+Settings.dbNoLockString+
			" INNER JOIN  BillExtra "+Settings.dbNoLockString+
			" ON Billmast.BillmastId = BillExtra.BillmastId "+
			" LEFT OUTER JOIN AcSub "+
			" ON Billmast.AcSubId = AcSub.Acmastid "+
			" WHERE Billmast.R = 0 AND BillExtra.R = 0 AND "+dCondi+
			" ORDER BY billmast.TNO DESC ";

			System.Data.DataSet retValue;

			using(IDbConnection dbConnection =dataBase.GetConnection())
			{
				retValue= dataBase.ExecuteDataset(dbConnection,System.Data.CommandType.Text,strSQLCmd);
			}
			return retValue;

		}
		/// <summary>
		/// Unlike most lookups here, this one accepts bills with R equal to 0 or 3.
		/// </summary>
		public System.Data.DataSet getentityproperty(string billmastID)
		{
			DataBase dataBase =new DataBase();
			
			string strSQLCmd ="SELECT Billmast.VcTypeId, Billmast.VcTypeSubId,Billmast.mid,  Billmast.Dt,Billmast.BillNo,Billmast.LocId,Billmast.SecId,BillMast.VoFormType, Billmast.VoTrTypeId "+
			" FROM Billmast "+Settings.dbNoLockString+
			" WHERE (Billmast.R = 0 OR Billmast.R = 3) AND Billmast.BillmastId ='"+escapeSql(billmastID)+"'";

			System.Data.DataSet retValue;

			using(IDbConnection dbConnection =dataBase.GetConnection())
			{
				retValue= dataBase.ExecuteDataset(dbConnection,System.Data.CommandType.Text,strSQLCmd);
			}
			return retValue;

		}
        /// <summary>
        /// Returns NoticeActId of the first matching live NoticeTrMast row; Convert.ToString gives
        /// an empty string when nothing matches.
        /// </summary>
        public string getNoticeActIdByBillMastId(string billmastID)
        {
            DataBase dataBase = new DataBase();

            string strSQLCmd = " SELECT top 1 NoticeTrMast.NoticeActId from NoticeTrMast " + Settings.dbNoLockString  +
            " WHERE NoticeTrMast.R = 0 and NoticeTrMast.BillmastId ='" + escapeSql(billmastID) + "'";

            object retValue;

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                retValue = dataBase.ExecuteScalar(dbConnection, System.Data.CommandType.Text, strSQLCmd);
            }
            return Convert.ToString(retValue); 
        }
		/// <summary>
		/// Returns a DataSet with the bill's id and FactTableId, empty when the bill is not live.
		/// </summary>
		public System.Data.DataSet getFactTableID(string billmastID)
		{
			DataBase dataBase =new DataBase();
			
			string strSQLCmd="SELECT BillmastId,FactTableId FROM Billmast "+Settings.dbNoLockString+
			" WHERE (R = 0) AND (T = 0) AND  BillmastId = '"+escapeSql(billmastID)+"'";

			System.Data.DataSet retValue;

			using(IDbConnection dbConnection =dataBase.GetConnection())
			{
				retValue= dataBase.ExecuteDataset(dbConnection,System.Data.CommandType.Text,strSQLCmd);
			}
			return retValue;


		}
		/// <summary>
		/// Lists the sub-account name and account of each voucher line of a bill. The inner join on
		/// AcSubId drops lines without a live AcMast match, and lines with R 0 or 3 are both kept.
		/// </summary>
		public System.Data.DataSet getSubNoValuelistByBillmastId(string billmastID)
		{
			DataBase dataBase =new DataBase();
			
			string strSQLCmd =" SELECT  AcMast.Account,AcMast.Name,voucher.AcmastId,voucher.acheadid, voucher.AcSubId FROM AcMast "+Settings.dbNoLockString+
			" INNER JOIN voucher "+Settings.dbNoLockString+
			"  ON AcMast.AcMastId = voucher.AcSubId "+       
			"  WHERE Acmast.R = 0 AND (voucher.R = 0 or Voucher.R = 3) AND voucher.BillMastId = '"+escapeSql(billmastID)+"'";

			System.Data.DataSet retValue;

			using(IDbConnection dbConnection =dataBase.GetConnection())
			{
				retValue= dataBase.ExecuteDataset(dbConnection,System.Data.CommandType.Text,strSQLCmd);
			}
			return retValue;

		}
		/// <summary>
		/// The scalar is cast to string, so a null result comes back as null rather than empty.
		/// </summary>
		public string getByBillNo(string billNo)
		{
			DataBase dataBase =new DataBase();

			string strCmd=" SELECT Billmast.BillmastId FROM Billmast "+Settings.dbNoLockString+
			" WHERE  Billmast.R = 0 AND Billmast.T = 0 AND Billmast.BillNo = '"+escapeSql(billNo)+"'";

			string retValue;

			using(IDbConnection dbConnection =dataBase.GetConnection())
			{
			    retValue=(string)dataBase.ExecuteScalar(dbConnection,CommandType.Text,strCmd);	
			}
			return retValue;

		}
		/// <summary>
		/// Convert.ToDateTime turns a null scalar into DateTime.MinValue, so a missing bill yields
		/// that date.
		/// </summary>
		public DateTime getVchDt(string billMastID)
		{
			DataBase dataBase =new DataBase();

			string strSQLCmd ="SELECT Dt FROM  Billmast "+Settings.dbNoLockString+
			"  WHERE R = 0 AND  Billmastid ='"+escapeSql(billMastID)+"'";

			object returnValue ;

			using(IDbConnection dbConnection =dataBase.GetConnection())
			{
			    returnValue =dataBase.ExecuteScalar(dbConnection,System.Data.CommandType.Text,strSQLCmd);	
			}
            
			return Convert.ToDateTime(returnValue);



		}
		/// <summary>
		/// All three ids must match a live AcRefMast row.
		/// </summary>
		public System.Data.DataSet getRefNo(string acMastId,string billMastId,string voucherId)
		{
			DataBase dataBase =new DataBase();
			
			string strSQLCmd = " SELECT  AcRefMast.AcRefMastId,AcRefMast.RefNo  FROM AcRefMast "+Settings.dbNoLockString+
			" WHERE AcRefMast.R=0 AND AcRefMast.T=0 AND  AcRefMast.BillMastId = '"+escapeSql(billMastId)+"' AND AcRefMast.AcMastId = '"+escapeSql(acMastId)+"' AND AcRefMast.voucherid = '"+escapeSql(voucherId)+"'";

			System.Data.DataSet returnValue ;

			using(IDbConnection dbConnection =dataBase.GetConnection())
			{
                returnValue = dataBase.ExecuteDataset(dbConnection, System.Data.CommandType.Text, strSQLCmd);
			}
			return returnValue;

		}
		/// <summary>
		/// Reads the #REFTYPE code list from PLCodeMast, ordered by IntCode.
		/// </summary>
		public System.Data.DataSet getRefType()
		{
			
			
			DataBase dataBase =new DataBase();
			string strSQLCmd=" SELECT IntCode, PLCodeName FROM PLCodeMast "+Settings.dbNoLockString+
			" WHERE (type = 2) AND (PLEntityId = '#REFTYPE') ORDER BY IntCode";
            System.Data.DataSet retValue;
            using(IDbConnection connection=dataBase.GetConnection())
            {
				retValue= dataBase.ExecuteDataset(connection,System.Data.CommandType.Text,strSQLCmd);			
            }
            return retValue;
		}

		/// <summary>
		/// Returns the BillToBill value of a type 2 account as an int; Convert.ToInt32 turns a null
		/// scalar into 0.
		/// </summary>
		public int getOutStandBySubAcId(string acMastId)
		{
			DataBase dataBase =new DataBase();
			
			string strSQLCmd = " SELECT BillToBill FROM AcMast "+Settings.dbNoLockString+
			"  WHERE (Type = 2) AND AcMastId = '"+escapeSql(acMastId)+"' AND R=0 AND T=0";

			int returnValue = 0;
            using(IDbConnection connection=dataBase.GetConnection())
            {
				returnValue= Convert.ToInt32(dataBase.ExecuteScalar(connection,CommandType.Text,strSQLCmd));            
            }
            return returnValue;
		}


        

        /// <summary>
        /// Head and sub ids narrow the filter only when non-null and non-empty, e.g. acHeadId ""
        /// and acSubId "S1" add only the AcSubId clause.
        /// </summary>
        public DataSet getSummerisedCurVoucher(string billmastId, string acmastId, string acHeadId, string acSubId)
		{
            string condiString = "BillmastId = '" + escapeSql(billmastId) + "' AND AcmastId ='" + escapeSql(acmastId) + "'";

            if (acHeadId != null && acHeadId != string.Empty)
                condiString += " AND AcheadId ='" + escapeSql(acHeadId) + "'";

            if (acSubId != null && acSubId != string.Empty)
                condiString += " AND AcSubId ='" + escapeSql(acSubId) + "'";
			
			
			// BALANCE is credit minus debit, e.g. Dr 100 and Cr 250 give 150. With no matching
			// rows, SQL SUM returns NULL in all three columns.
			string strCommand = "SELECT SUM(Dr) AS DR,SUM(Cr) AS CR,SUM(CR)-SUM(DR) AS BALANCE " +
                " FROM voucher " + Settings.dbNoLockString +
                " WHERE R = 0 AND T = 0 AND " + condiString;
			

			DataSet retDataSet;
			DataBase database = new DataBase();
            using (IDbConnection connection = database.GetConnection())
			{
				retDataSet =database.ExecuteDataset(connection,CommandType.Text,strCommand);
			}		
						
			return retDataSet;
		}

		/// <summary>
		/// Returns one row per live voucher line of the bill, ordered by slno, with the bill header
		/// repeated on each. The left joins give nulls for missing accounts or narration.
		/// </summary>
		public DataSet getByBillID(string strBillMastID)
		{
            string nLock = Common.Settings.dbNoLockString;


			// acno joins the head prefix, a space, then the party's trimmed pfix, pzero, vcno and
			// sfix. For example, "SB", "M", "00", 45 and "" give "SB M0045"; str() pads vcno and
			// the trims remove that padding.
			string strCommand="SELECT billmast.billno,billmast.dt, voucher.acmastid, voucher.dr, voucher.cr,voucher.remark,billmast.totcr, billmast.totdr,billmast.locid,billmast.secid,billmast.VcTypeSubId,billmast.vctypeid, "+
				" AcMast1.account as achead, rtrim(acHead.pfix)+ ' ' +ltrim(rtrim(party.pfix))+ltrim(rtrim(paRTY.pzero))+ltrim(rtrim(str(Party.vcno)))+ltrim(rtrim(party.sfix)) as acno, "+
				" party.name as PartyName, narration.narration "+
				" from billmast "+ nLock + 
				" inner join voucher " + nLock +
				" on billmast.billmastid = voucher.billmastid "+ 
				" and voucher.r=0 and voucher.t = 0 " +
				" left join acmast AcMast1 " + nLock +
				" on voucher.acmastid = AcMast1.acmastid " +
				" left join acmast achead "+ nLock +
				" on voucher.acheadid = achead.acmastid " +
				" left join acmast party " +nLock+
				" on voucher.acsubid = party.acmastid " + 
				" left join narration "+ nLock +
				" on Billmast.billmastId = narration.BillmastId "+
				" where billmast.billmastid = '"+escapeSql(strBillMastID) +"' order by voucher.slno";
	
	
			DataSet retDataSet;
			DataBase database = new DataBase();
            using (IDbConnection connection = database.GetConnection())
			{
				retDataSet =database.ExecuteDataset(connection,CommandType.Text,strCommand);
			}					
			return retDataSet;
		}

        /// <summary>
        /// Lists live bill ids and numbers matching paraCondiString, which is inserted verbatim.
        /// Any non-null paraOrderString is added as extra sort keys after Dt, Pfix, Vcno and Sfix.
        /// </summary>
        public DataSet getBillNoListByCondi(string paraCondiString, string paraOrderString)
        {
            string cmdString = "SELECT BillmastId, BillNo FROM Billmast " + Common.Settings.dbNoLockString +
                " WHERE R = 0 AND T = 0  AND " + paraCondiString + " ORDER BY Dt,Pfix,Vcno,Sfix";

            if (paraOrderString != null)
                cmdString += "," + paraOrderString;

            DataBase dataBase = new DataBase();
            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, cmdString);
            }
            return ds;
        }

        /// <summary>
        /// Counts live bills with VoFormType 5 and a live BillExtra row. Both fragments are ANDed
        /// in verbatim, so each must be a full predicate.
        /// </summary>
        public int getTotExceptionalTrans(string filterCondiString, string dtCondiString)
        {
            string strCommand = "SELECT count(*) FROM BILLMAST " + Settings.dbNoLockString + " INNER JOIN BILLEXTRA " + Settings.dbNoLockString +
                " ON BILLMAST.BILLMASTID = BILLEXTRA.BILLMASTID AND BillExtra.R = 0 "+
                " WHERE Billmast.R = 0 AND Billmast.T = 0 AND Billmast.VoFormType = 5 "+
                " AND " +filterCondiString + " AND " + dtCondiString;

            DataBase database = new DataBase();
            int totTran;
            using (IDbConnection connection = database.GetConnection())
            {
                totTran = (int)database.ExecuteScalar(connection, CommandType.Text, strCommand);
            }
            return totTran;
        }

        /// <summary>
        /// Gathers voucher lines with account, party address, narration and localized name columns
        /// for printing. Lines with T 0 or -1 are included.
        /// </summary>
        public DataSet getVoucherTranPrintData(string filterCondiString, string orderString)
        {
            // AcSubK rows match only the trimmed language in Settings.generalSetting.lang, or have
            // no PartyLang. The inner joins on Account, BillExtra and Narration drop lines lacking
            // those rows.
            string cmdString = "SELECT Billmast.BillmastId, Billmast.Dt, Billmast.Tm, Billmast.BillNo, Voucher.AcmastId,Voucher.AcHeadId,"+
                "Voucher.AcSubId, voucher.Dr, voucher.Cr, voucher.remark, voucher.CqLeafNo, Account.Account,Account.Accountk,Account.Pfix, "+
                "AcSub.Account AS CtrlAccount , AcSub.Name, AcSub.AcPfix AS CtrlAcPfix, AcSub.AcParentName AS CtrlAcParentName, "+
                "AcSub.Prelation,AcSub.Pname,AcSub.DoorNo,AcSub.Add1,AcSub.Add2,AcSub.Add3, AcSub.PinCode, AcSub.post ,AcSub.EccNo, "+
                "AcSub.MemberNo, AcSub.MemHdPfix, Narration.Narration,AcSubK.NameK,BillExtra.TotInt " +
                " FROM Billmast " + Settings.dbNoLockString + " INNER JOIN  voucher " + Settings.dbNoLockString + 
                " ON Billmast.BillmastId = voucher.BillMastId INNER JOIN  Account " + Settings.dbNoLockString + 
                " ON voucher.AcMastId = Account.AcMastId INNER JOIN  BillExtra " + Settings.dbNoLockString + 
                "ON Billmast.BillmastId = BillExtra.BillmastId LEFT OUTER JOIN  AcSub " + Settings.dbNoLockString +
                " ON voucher.AcSubId = AcSub.AcMastId INNER JOIN  Narration " + Settings.dbNoLockString +
                " ON Billmast.billmastid = Narration.Billmastid LEFT OUTER JOIN  AcSubK " + Settings.dbNoLockString +
                " ON AcSub.AcmastId = AcSubK.AcmastId  AND AcSubK.Lang ='" + Common.Settings.generalSetting.lang.Trim() +
                 "' AND  (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Common.Settings.generalSetting.lang.Trim() +
                 "') WHERE BillExtra.R = 0 AND Voucher.R = 0 AND (VOUCHER.T = 0 OR VOUCHER.T = -1) AND " +filterCondiString;

            // Without an orderString, lines keep their slno order; otherwise the caller's text
            // follows ORDER BY unchanged.
            if(orderString == null)
            {
                cmdString+=" ORDER BY Voucher.slno";
            }
            else
            {
                cmdString += " ORDER BY "+orderString;
            }
             DataBase dataBase = new DataBase();
            DataSet ds;
            using (IDbConnection connection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, cmdString);
            }
            return ds;


        }

        /// <summary>
        /// Counts live voucher lines matching filterString, which is appended verbatim after AND.
        /// </summary>
        public int getNumberOfAcTransactions(string filterString)
        {
            string strCmd = "SELECT COUNT(VoucherId) AS TotTran " +
                " FROM Voucher " + Settings.dbNoLockString +
                " WHERE R = 0 AND T= 0 AND " + filterString;

            object returnValue ;

            DataBase dataBase = new DataBase();
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                returnValue = dataBase.ExecuteScalar(dbConnection, System.Data.CommandType.Text, strCmd);
            }
            // The scalar is parsed from its text form; a null or DBNull result gives 0.
            if(returnValue != null && returnValue != System.DBNull.Value)
            {
                return int.Parse(returnValue.ToString());
            }
            return 0;
        }

        /// <summary>
        /// Returns the latest live voucher date for the active location in
        /// Settings.companyInfo.ActivePHID, as text.
        /// </summary>
        public string getLastVoucherTranDt()
        {
            string strCmd = "SELECT max(dt) as dt from voucher where r = 0 and t = 0 "+
                "AND LocId ='"+Settings.companyInfo.ActivePHID+"'";

            object returnValue;

            DataBase dataBase = new DataBase();
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                returnValue = dataBase.ExecuteScalar(dbConnection, System.Data.CommandType.Text, strCmd);
            }
            // MAX yields NULL when no rows match, which becomes an empty string; otherwise the
            // date's ToString form is returned.
            if (returnValue != null && returnValue != System.DBNull.Value)
            {
                return returnValue.ToString();
            }
            return string.Empty;
        }
	}
}
