/*
 * Saves a bill held in a TradeDS inside a transaction the caller supplies, and lists bills by
 * condition. post first registers two billdet child tables for tracking. For a new bill it then
 * assigns the bill and transaction numbers. Next it copies the bill number into the reference and
 * log rows and updates the dataset. It never begins, commits or rolls back the transaction itself.
 */
using System;
using Common;
using Common.Model;
using System.Data;

namespace DataAccess {
	/// <summary>
	/// Summary description for GtransferDB.
	/// </summary>
	public class GtransferDB {
		public GtransferDB() {
		}
		public bool post(TradeDS ds, EntryEnum entry, System.Data.IDbTransaction tran, DataBase dataBase) {
			try {
				//dependant relations
				RelationData relationBillmast = new RelationData();
				DataRow dataRow = relationBillmast.Tables[0].NewRow();
				dataRow["child"] = "billdet";
				dataRow["subchild"] = "ordTrackdet";
				dataRow["subchildForeignKey"] = "Billdetid";
				relationBillmast.Tables[0].Rows.Add(dataRow);
				dataRow = relationBillmast.Tables[0].NewRow();
				dataRow["child"] = "billdet";
				dataRow["subchild"] = "GoodsTrack";
				dataRow["subchildForeignKey"] = "Billdetid";
				relationBillmast.Tables[0].Rows.Add(dataRow);

				// Tracking runs before numbering. On a new entry it therefore sees the dataset
				// before BillNo, Pfix, Vcno, Sfix and TNO are replaced.
				dataBase.TrackUpdate(ds, entry, tran,"Billmast","BillmastId",relationBillmast);

				//if the entry is create
				if(entry == EntryEnum.New) 
				{
					replanceNewNo(ds, tran, dataBase);
					this.replanceTranNo(ds);
				}
				if(ds.Tables["AcRefMast"].Rows.Count != 0)
				{
					for(int i = 0 ; i < ds.Tables["AcRefMast"].Rows.Count ; i++)
					{
						// Deleted rows are skipped, because writing a field of a deleted DataRow
						// throws DeletedRowInaccessibleException.
						if(ds.Tables["AcRefMast"].Rows[i].RowState != DataRowState.Deleted)
							ds.Tables["AcRefMast"].Rows[i]["RefNo"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
					}
				}
				// LogMast must hold at least one row; its description becomes the bill number.
				ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Billmast"].Rows[0]["BillNo"];
						dataBase .UpdateDataset(ds, entry, tran,"Billmast","BillmastId");

				return true;
			}
			catch(Exception e) {
				// The caller gets a DALException wrapping the original error and the dataset.
				// Nothing here undoes work already done on tran.
				throw new DALException ("Updatefailure", e, ds);
			}

		}
		/// <summary>
		/// Looks up branch prefixes for both LOCID and SECID. Unless PrdTypeId is "#NM",
		/// NomastDB.newBillNo issues the next number on the same transaction, and its parts are
		/// written back to the row.
		/// </summary>
		private void replanceNewNo (TradeDS ds, System.Data.IDbTransaction tran, DataBase dataBase) {
			DataRow dr = ds.Tables["BillMast"].Rows[0];
			LocDB locDB = new LocDB();
			string pPfix = locDB.getBrPfix(dr["LOCID"].ToString());
			string sPfix = locDB.getBrPfix(dr["SECID"].ToString());

			if(dr["PrdTypeId"].ToString() != "#NM") {
				string noMastId = dr["NoMastId"].ToString();
				string locId = dr["LocId"].ToString();
				string secId = dr["SecId"].ToString();
				DateTime dt = DateTime.Parse(dr["dt"].ToString());

				NomastDB nmDB = new NomastDB();
				Number number = nmDB.newBillNo(noMastId, locId, secId, pPfix, sPfix, dt, tran, dataBase);
				dr["BillNo"] = number.no;
				dr["Pfix"] = number.pPfix;
				dr["Vcno"] = number.vcNo;
				dr["Sfix"] = number.sPfix;
			}			
			else { // manual bills
				// For example, Pfix "A", Vcno "12 " and Sfix " B" give BillNo "A12B".
				dr["BillNo"] = dr["Pfix"].ToString().Trim() + dr["Vcno"].ToString().Trim() + dr["Sfix"].ToString().Trim();
			}
		}
		private void replanceTranNo (TradeDS ds) {
			string tNo = TranDB.getTranNo();
			ds.Tables["Billmast"].Rows[0]["TNO"] = tNo;
		}

		
		public System.Data.DataSet getByCondi(string dCondi, int T) {
			string strSql;
			DataBase dtb = new DataBase();
			// T goes into the SQL as a number and dCondi as raw SQL. The newest TNo comes first.
			strSql = "SELECT Billmast.BillmastId, Billmast.BillNo, Billmast.Dt, Billmast.TotDr, Billmast.TotCr " +
					"FROM Billmast WHERE Billmast.R = 0 AND Billmast.T = " + T + " AND " + dCondi + " ORDER BY Billmast.TNo DESC ";
			System.Data.IDbConnection dbConnection = dtb.GetConnection();
			System.Data.DataSet dsBill;
			try { 
				dsBill = dtb.ExecuteDataset(dbConnection,System.Data.CommandType.Text,strSql);
			}
			finally {
				if(dbConnection != null) {dbConnection.Dispose();}
			}
			return dsBill;
		}
	}
}
