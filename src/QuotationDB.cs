/*
 * Saves and reads quotations held in a QuotationDS, where the QuotMast table holds the header row
 * and QuotDet holds the lines. post does its write inside one ReadCommitted transaction. It
 * prepares the dataset and calls TrackUpdate. For new entries it assigns a number, then it checks
 * any manually entered number for duplicates. It copies BillNo into the LogMast row, calls
 * UpdateDataset and commits. Each of the other methods opens a connection from DataBase and runs
 * one query.
 */
using System;
using System.Data;
using Common;
using Common.Model;

 
namespace DataAccess
{
	public class QuotationDB
	{
		public QuotationDB()
		{ 
           
		}	
		/// <summary>
		/// Returns true on success. Every failure, including the "Duplicate Number" check, is
		/// rethrown as a DALException that carries ds, so callers never get false. Looking up a
		/// DataSet table by name falls back to a case-insensitive match, so "Quotmast" and
		/// "QuotMast" reach the same table when only one such table exists.
		/// </summary>
		public bool post(QuotationDS ds,EntryEnum entry)
		{ 
			DataBase dataBase=new DataBase();
			
			try{
				dataBase.prepareDsForUpdation(ds, "Quotmast", entry);
				using(IDbConnection conn = dataBase.GetConnection())
				{
					IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
					
					
					dataBase.TrackUpdate(ds, entry, tran, "Quotmast", "QuotMastId");

                    // Numbering has to come before validateNumber and the LogDesc copy, because
                    // both read BillNo. It gets the open transaction, so the number is drawn
                    // inside the same unit of work as the save.
                    if (entry == EntryEnum.New) replanceNewNo(ds, tran, dataBase);

                    if (!validateNumber(ds, tran, dataBase)) throw new Exception("Duplicate Number");
					// Needs a LogMast table with at least one row; the quotation's BillNo becomes
					// that row's LogDesc.
					ds.Tables["LogMast"].Rows[0]["LogDesc"]=ds.Tables["QuotMast"].Rows[0]["BillNo"];
					dataBase.UpdateDataset(ds, entry, tran, "QuotMast", "QuotMastId");
                    // If any earlier step throws, Commit is never reached and control passes to
                    // the catch block.
                    tran.Commit();
				}
				return true;
			}
			catch(Exception ex){
				throw new DALException(ex.Message + " [Updatefailure]" , ex, ds);
			}
		}

		/// <summary>
		/// Stamps the header row's TNo with the value from TranDB.getTranNo.
		/// </summary>
		private void replanceTranNo(QuotationDS ds)
		{
			string tranNo=TranDB.getTranNo();
            DataRow dr = ds.Tables["QuotMast"].Rows[0];
            dr["TNo"] = tranNo;
		}

        /// <summary>
        /// Works only on the first QuotMast row. When NoEntryType is "0", NomastDB.newBillNo
        /// supplies the number, using the location and section prefixes from LocDB.getBrPfix. Any
        /// other value keeps the row's own Pfix, Vcno and Sfix and joins them.
        /// </summary>
        private void replanceNewNo(QuotationDS ds, IDbTransaction tran, DataBase dataBase)
        {
            DataRow quotMastRow = ds.Tables["QuotMast"].Rows[0];
            LocDB lDb = new LocDB();
            string locPfix = lDb.getBrPfix(quotMastRow["LOCID"].ToString());
            string secPfix = lDb.getBrPfix(quotMastRow["SECID"].ToString());
            if (quotMastRow["NoEntryType"].ToString() == "0")
            {
                string noMastId = quotMastRow["NoMastId"].ToString();
                string locId = quotMastRow["LocId"].ToString();
                string secId = quotMastRow["SecId"].ToString();
                // DateTime.Parse follows the current culture and throws on text it cannot parse;
                // post wraps that exception like any other.
                DateTime dt = DateTime.Parse(quotMastRow["dt"].ToString());
                NomastDB nDb = new NomastDB();
                Number newNo = nDb.newBillNo(noMastId, locId, secId, locPfix, secPfix, dt, tran, dataBase);
                quotMastRow["BillNo"] = newNo.no;
                quotMastRow["Pfix"] = newNo.pPfix;
                quotMastRow["Vcno"] = newNo.vcNo;
                quotMastRow["Sfix"] = newNo.sPfix;
            }
            else
            {
                // Each part is trimmed before joining: Pfix "Q/ ", Vcno " 15" and Sfix "/A" give
                // BillNo "Q/15/A".
                quotMastRow["BillNo"] = quotMastRow["Pfix"].ToString().Trim() + quotMastRow["Vcno"].ToString().Trim() + quotMastRow["Sfix"].ToString().Trim();
            }
        }

	
		/// <summary>
		/// Fills ds with the quotation whose QuotMastId matches, using FillDatasetByID.
		/// </summary>
		public void fillByID(QuotationDS ds,string QuotMastId)
		{
			DataBase dataBase =new DataBase();
			
			using(IDbConnection conn =dataBase .GetConnection())
			{
				dataBase.FillDatasetByID(ds, conn, "QuotMastId", QuotMastId);
			}		
		}

		public DataSet getItemnNoValueListByQuotMastId(string QuotMastId)
		{
			DataBase dataBase= new DataBase();
			// Single quotes in the id are doubled and a null id is treated as an empty string.
			// Whatever text Settings.dbNoLockString holds is placed after each table name.
			string command=" SELECT QuotDet.ItmastId, ItMast.ItName, ItMast.CitCode "
							+ " FROM QuotDet "
							+ Settings.dbNoLockString
							+ "  INNER JOIN ItMast " 
							+ Settings.dbNoLockString
							+ "  ON QuotDet.ItmastId = ItMast.ItMastID " 
							+ " WHERE QuotDet.R = 0 AND QuotDet.T = 0 AND ItMast.T = 0 AND ItMast.R = 0 " 
							+ " AND QuotDet.QuotMastId = '" + (QuotMastId ?? string.Empty).Replace("'", "''") + "'";
			DataSet dataSet;
			using(IDbConnection conn = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);
			}
			return dataSet;
		}

		/// <summary>
		/// dCondi is appended as-is after AND, so it must be a complete SQL predicate such as
		/// "QuotMast.LocId = 'X'". T chooses which T value to list, and rows come back highest TNO
		/// first.
		/// </summary>
		public DataSet getByCondi(string dCondi, int T)
		{          
			DataBase dataBase=new DataBase();
			DataSet dataSet;

			string command="SELECT QuotMast.QuotMastId, QuotMast.BillNo, QuotMast.Dt FROM QuotMast " 
							
							+ " WHERE QuotMast.R = 0 AND QuotMast.T = " + T + " AND " + dCondi 
							+ " ORDER BY  quotmast.TNO DESC "; 
			using(IDbConnection conn = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);

			}
			return dataSet;
		}

		/// <summary>
		/// Pairs each detail line of the quotation with its unit name. Because this is an inner
		/// join, lines whose Unit row fails the T and R filters are left out.
		/// </summary>
		public DataSet getUnitListByQuotMastId(string QuotMastID)
		{
			DataBase dataBase = new DataBase();

			string command="SELECT QuotDet.QuotDetId,QuotDet.UnitId,Unit.UnitName FROM QuotDet INNER JOIN Unit " +
				" ON QuotDet.UnitId = Unit.UnitId WHERE Unit.T = 0 AND Unit.R = 0 AND QuotDet.T = 0 " +
				" AND QuotDet.QuotmastId ='" + (QuotMastID ?? string.Empty).Replace("'", "''") + "'";           
			DataSet dataSet;
			using(IDbConnection conn =dataBase .GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);

			}
			return dataSet;
		}

		/// <summary>
		/// Returns VcTypeId, VcTypeSubId, NoMastId and mid for the quotation whose R and T are 0.
		/// </summary>
		public DataSet getentityproperty(string quotMastID)
		{
			DataBase dataBase= new DataBase(); 
			string command = "SELECT QuotMast.VcTypeId, QuotMast.VcTypeSubId, QuotMast.NoMastId, QuotMast.mid FROM QuotMast WHERE (QuotMast.R = 0) AND (QuotMast.T = 0) AND QuotMast.QuotMastId='" + (quotMastID ?? string.Empty).Replace("'", "''") + "'";
			DataSet dataSet;
			using(IDbConnection conn = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);
			}
			return dataSet;
		}

		/// <summary>
		/// Pairs each detail line with its BatchNo through ItsubId; lines with no matching ItSub
		/// row at T and R 0 are left out.
		/// </summary>
		public DataSet getBatchNoListByQuotMastId(string QuotMastID)
		{
			DataBase dataBase = new DataBase();
			string command="SELECT QuotDet.QuotDetId, QuotDet.itsubid,itsub.BatchNo FROM QuotDet INNER JOIN itsub " +
				" ON QuotDet.ItsubId = itsub.ItsubId WHERE ItSub.T = 0 AND ItSub.R = 0 AND QuotDet.T = 0 " +
				" AND QuotDet.QuotmastId ='" + (QuotMastID ?? string.Empty).Replace("'", "''") + "'";
			DataSet dataSet;
			using(IDbConnection conn = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(conn ,CommandType.Text, command);

			}
			return dataSet;
		}

		/// <summary>
		/// Takes the account name from AcMast, joined on AcSubId = AcMastId, and returns it with
		/// each line's AcHeadId.
		/// </summary>
		public DataSet getAcSubNoListByQuotmstId(string QuotmastID)
		{
            string command = " SELECT  quotDet.AcSubId, AcMast.Account , QuotDet.AcHeadId FROM QuotDet  " 
				+ Settings.dbNoLockString 
                + " INNER JOIN Acmast  "                
				+ Settings.dbNoLockString 
                + " ON QuotDet.AcSubId = AcMast.AcMastId WHERE Acmast.T = 0 AND Acmast.R = 0 AND QuotDet.R = 0 AND Quotdet.QuotMastId = '" 
				+ (QuotmastID ?? string.Empty).Replace("'", "''") + "'";
			DataBase dataBase= new DataBase();
			DataSet retDataSet;
			using(IDbConnection conn =dataBase .GetConnection())
			{
				retDataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);
			}
			return retDataSet;
		}

        /// <summary>
        /// When NoEntryType is "0", returns true without querying, since replanceNewNo takes those
        /// numbers from NomastDB. Otherwise it hands the header row, its table and the column names
        /// "BillNo" and "Dt" to NomastDB.validateMannualNo, inside the open transaction.
        /// </summary>
        private bool validateNumber(QuotationDS ds, IDbTransaction tran, DataBase dataBase)
        {
            bool rslt = true;
            if (ds.Tables["Quotmast"].Rows[0]["NoEntryType"].ToString() != "0")
            {
                NomastDB nDB = new NomastDB();
                rslt = nDB.validateMannualNo(ds.Tables["QuotMast"].Rows[0], ds.Tables["Quotmast"], "BillNo", "Dt",
                                                    tran, dataBase);
            }
            return rslt;
        }

		public DataSet getQuotDetailByID(string strQuotMastID)
		{
            DataBase dataBase = new DataBase();
            DataSet ds = new DataSet();
            // The WHERE clause requires T and R to be 0 on quotdet, unit and itmast. So a header
            // with no matching detail, unit or item row is dropped even though the joins are left
            // joins. Rows are ordered by quotation and then by slno.
            string command = "select quotmast.quotmastid,quotdet.quotdetid,quotdet.rate,quotdet.amount, "
                                        + "quotdet.discount,quotdet.disrate,quotdet.qty,quotdet.TaxRate,quotdet.Tax,itmast.itname, "
                                        + "itmast.citcode,unit.unitname from quotmast  "
                                        + Settings.dbNoLockString + "  left join quotdet  "
                                        + Settings.dbNoLockString + " on quotmast.quotmastid=quotdet.quotmastid "
                                        + "left join unit " + Settings.dbNoLockString + "  on unit.unitid=quotdet.unitid  "
                                        + "left join itmast  " + Settings.dbNoLockString + "  on quotdet.itmastid=itmast.itmastid  "
                                        + "where quotmast.T=0 and quotmast.R=0 and quotdet.T=0 and quotdet.R=0 and unit.T=0 and unit.R=0 "
                                        + "and itmast.T=0 and itmast.R=0 and quotmast.quotmastId in ('"
                                        + strQuotMastID + "') order by quotdet.quotmastid, quotdet.slno ";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, command);
            }
            return ds;
		}
	}
}
