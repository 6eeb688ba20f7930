/*
 * Saves, loads and lists ConfigCategory rows. post gives a new category a transaction number from
 * TranDB and prepares the dataset. It then tracks and updates the dataset in one ReadCommitted
 * transaction. The read methods return Id and Name for categories with Type 2 and R equal to zero.
 */
using System;
using Common;
using System.Data;

namespace DataAccess {
	/// <summary>
	/// Summary description for ConfigCatDB.
	/// </summary>
	public class ConfigCatDB
	{
		public ConfigCatDB()
		{
		}

		public bool post(ConfigCategoryDS ds, EntryEnum entry) {
			DataBase dtb = new DataBase ();
			System.Data.IDbTransaction dbTransaction = null;
			try {
				// Only new entries get a fresh TNo. It is written before the connection opens, so
				// TrackUpdate and UpdateDataset already see it.
				if(entry == EntryEnum.New){
					replanceTranNo(ds);
				}
				using(System.Data.IDbConnection dbConnection=dtb.GetConnection())
				{
					// prepareDsForUpdation runs on the dataset before the transaction begins.
					// After that, tracking comes before the update, and both use the same
					// transaction.
					dtb.prepareDsForUpdation(ds, "ConfigCategory", entry);
					dbTransaction = dbConnection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
					dtb.TrackUpdate(ds, entry,dbTransaction,"ConfigCategory","ConfigCategoryId");
					dtb.UpdateDataset(ds, entry, dbTransaction, "ConfigCategory", "ConfigCategoryId");
					dbTransaction.Commit();
				}
				return true;
			}
			catch(Exception e) {
				throw new DALException (e.Message + " [Updatefailure]", e, ds);
			}
			finally{
				if(dbTransaction != null) {dbTransaction.Dispose();}
			}
		}

		public void fillByID (ConfigCategoryDS ds, string configCategoryId) {
			DataBase dataBase = new DataBase ();
			using(IDbConnection dbConnection = dataBase.GetConnection()) {
				dataBase.FillDatasetByID(ds, dbConnection, "ConfigCategoryId", configCategoryId);
			}
		}
		/// <summary>
		/// Writes the number from TranDB.getTranNo into TNo of the first ConfigCategory row. An
		/// empty table makes Rows[0] throw.
		/// </summary>
		private void replanceTranNo (ConfigCategoryDS ds) {
			string tNo = string.Empty;
			tNo = TranDB.getTranNo();
			DataRow dr = ds.Tables["ConfigCategory"].Rows[0];
			dr["TNo"] = tNo;
		}

		/// <summary>
		/// Shortcut that returns only rows with T equal to 0.
		/// </summary>
		public System.Data.DataSet getByParentID(string parentID) {
			return getByParentID(parentID, 0);
		}
		public System.Data.DataSet getByParentID(string parentID, int T) {
			DataBase dtb = new DataBase ();

			string strSql;
			// T is an int, so it enters the SQL as a number. Quotes in parentID are doubled, and
			// null becomes an empty id.
			strSql = @" SELECT ConfigCategory.ConfigCategoryId,ConfigCategory.Name from ConfigCategory WHERE ConfigCategory.R=0 and ConfigCategory.T=" + T + " AND ConfigCategory.Type = 2 AND ConfigCategory.ParentId ='" + (parentID ?? string.Empty).Replace("'", "''") + "'";

			System.Data.IDbConnection dbConnection = dtb.GetConnection();
			System.Data.DataSet dsConfigCategory;
			try {
				dsConfigCategory = dtb.ExecuteDataset(dbConnection, System.Data.CommandType.Text, strSql);
			}
			finally {
				if(dbConnection != null) {dbConnection.Dispose();}
			}
			return dsConfigCategory;
		}

		public System.Data.DataSet getListByCondi (string condition) {
			DataBase db = new DataBase ();
			// condition is appended as raw SQL. Unlike getByParentID, there is no T filter, so
			// rows with any T are returned.
			string strSql = " SELECT ConfigCategory.ConfigCategoryId,ConfigCategory.Name from ConfigCategory WHERE ConfigCategory.R=0 AND ConfigCategory.Type = 2 AND " + condition;

			using(System.Data.IDbConnection dbConnection = db.GetConnection()) {
				return db.ExecuteDataset(dbConnection, System.Data.CommandType.Text, strSql);
			}
		}
	}
}
