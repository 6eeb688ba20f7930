/*
 * Loads, saves and looks up Rack rows. post prepares the dataset, then opens one transaction.
 * Inside it, it tracks changes, copies the rack name into the log row, writes the rows and
 * commits. The read methods each build one query and return a DataSet or a single id.
 */
using System;
using Common;
using System.Data;

namespace DataAccess {
	/// <summary>
	/// Summary description for RackDB.
	/// </summary>
	public class RackDB {
		public RackDB() {
		}

		public void fillByID (RackDS ds,string rackId)
		{
			DataBase dtb = new DataBase ();
			
			using(System.Data.IDbConnection dbConnection = dtb.GetConnection())
			{
				dtb.FillDatasetByID(ds, dbConnection, "RackId", rackId);
			}
		}
		private void replanceTranNo (RackDS ds)
		{
			string tNo = TranDB.getTranNo ();
			DataRow dr = ds.Tables["Rack"].Rows[0];
			dr["TNo"] = tNo;
		}
		public bool post(RackDS ds, EntryEnum entry)
		{
			try
			{
				DataBase dtb = new DataBase ();
				// prepareDsForUpdation runs before the connection opens, outside the transaction.
				dtb.prepareDsForUpdation(ds,"Rack",entry);
				using(System.Data.IDbConnection dbConnection = dtb.GetConnection())
				{
					System.Data.IDbTransaction dbTransaction = dbConnection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
					dtb.TrackUpdate(ds, entry, dbTransaction,"Rack","Rackid");
					// DataTableCollection matches "rack" to the Rack table without regard to case
					// when only one table has that name. The first Rack row's Name becomes the log
					// description, so both Rack and LogMast need a row.
					ds.Tables["LogMast"].Rows[0]["LogDesc"]=ds.Tables["rack"].Rows[0]["Name"];
					dtb.UpdateDataset(ds, entry, dbTransaction,"Rack","RackID");
					dbTransaction.Commit();
					return true;
				}
			}
			catch (Exception e)
			{
				// Any failure, including a missing Rack or LogMast row, is rethrown as a
				// DALException with " [Updatefailure]" appended to the message.
				throw new DALException (e.Message + " [Updatefailure]", e, ds);
			}
		}

		public System.Data.DataSet getentityproperty(string rackId)
		{
			DataBase dtb = new DataBase();

			string strSql = "SELECT rack.rackid,rack.MId FROM rack WHERE (rack.T = 0) AND (rack.R = 0) AND rack.rackid='" + (rackId ?? string.Empty).Replace("'", "''") + "'";

			using(System.Data.IDbConnection dbConnection = dtb.GetConnection()) 
			{
				return dtb.ExecuteDataset(dbConnection, System.Data.CommandType.Text, strSql);
			}
		}
		public System.Data.DataSet getRackListByCondi (string condiString) {
			DataBase db = new DataBase();
			// condiString is appended as raw SQL. T is returned but not filtered.
			string strSql = "SELECT rackid,Name,T FROM Rack WHERE (R = 0) AND " + condiString + " ORDER BY Name";
			using(System.Data.IDbConnection dbConnection = db.GetConnection()) {
				return db.ExecuteDataset(dbConnection,System.Data.CommandType.Text,strSql);
			}
		}

		public string getRackIDByRackName(string rackName)
		{
			DataBase dtb = new DataBase();
			// Matches only racks with Type 2 and exactly this Name, with quotes doubled and null
			// treated as empty.
			string strSql = " SELECT Rack.rackID FROM rack WHERE rack.Type = 2 AND (Rack.R = 0) and Rack.Name = '" + (rackName ?? string.Empty).Replace("'", "''") + "'";
			object rackID;
			using(System.Data.IDbConnection dbConnection = dtb.GetConnection()) 
			{
				rackID = dtb.ExecuteScalar(dbConnection,System.Data.CommandType.Text,strSql);
			}
			// A null result gives an empty string. A DBNull value also becomes empty, because its
			// ToString is empty.
			if(rackID != null) {return rackID.ToString();}
			else return string.Empty;
		}
	}
}
