/*
 * Loads, saves and lists LocKind rows. fillByID fills a typed KindDS by key. post prepares the
 * DataSet, then in one ReadCommitted transaction tracks the change, copies the kind's Name into
 * the first LogMast row and writes the locKind table before committing. The readers place
 * Settings.dbNoLockString after the table name in their SELECT text.
 */
using System;
using System.Data;

using Common;

namespace DataAccess
{
	/// <summary>
	/// Summary description for LocKindDB.
	/// </summary>
	public class LocKindDB
	{
		public LocKindDB()
		{
		}
		public void fillByID(KindDS ds,string KindId)
		{

            DataBase dataBase = new DataBase();

            using (IDbConnection cn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, cn, "locKindId", KindId);
            }
        }

        /// <summary>
        /// Writes the number from TranDB.getTranNo into TNo of the first LocKind row, so that row
        /// must already exist.
        /// </summary>
        private void replanceTranNo(KindDS ds)
		{
			string tranNo = TranDB.getTranNo();

			DataRow row = ds.Tables["LocKind"].Rows[0];

			row["TNo"] = tranNo;
		}

		/// <summary>
		/// Save transaction in database
		/// </summary>
		///<param name="ds">dataset</param>
		///<param name="entry">transaction type</param>
		///<returns>status(boolean)</returns>
		public bool post(KindDS ds,EntryEnum entry)
		{
			try
			{
                DataBase dataBase = new DataBase();
               
                // Preparation happens before any connection is opened, so TrackUpdate and
                // UpdateDataset receive the prepared DataSet.
                dataBase.prepareDsForUpdation(ds,"LocKind",entry);
				
				using(IDbConnection cn = dataBase.GetConnection())
				{
					IDbTransaction tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);

                    dataBase.TrackUpdate(ds,entry,tran,"LocKind","locKindId");
					
					// The DataTableCollection indexer matches names case-insensitively when only
					// one table matches, so "locKind" finds LocKind. Both LogMast and locKind need
					// a row at index 0, or the indexer throws and the transaction is never
					// committed.
					ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["locKind"].Rows[0]["Name"];

                    dataBase.UpdateDataset(ds,entry,tran,"locKind","locKindId");
						
					tran.Commit();

					return true;
				}
			}
			catch(Exception e)
			{
				// Appends " [Updatefailure]" to the message and keeps the original exception and
				// the DataSet on the DALException.
				throw new DALException(e.Message+" [Updatefailure]",e,ds);
			}
		}

        public DataSet getentityproperty(string kindId)
        {
            DataBase dataBase = new DataBase();
           
            string strSql;

            // kindId is escaped and quoted, and only rows with T and R both 0 are returned.
            strSql = "SELECT locKind.locKindId,locKind.MId FROM locKind  " + Settings.dbNoLockString + " WHERE (locKind.T = 0) AND (locKind.R = 0) AND locKind.locKindId='" + escapeSql(kindId) + "'";
            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }
        }

        public DataSet getKindListByCondi(string condiString)
        {
            DataBase dataBase = new DataBase();
           
            // condiString sits between AND and ORDER BY, so it must be a complete condition. T is
            // returned as a column here rather than filtered, so rows with any T value come back.
            string strSql = "SELECT locKindId,Name,T FROM locKind  " + Settings.dbNoLockString + "  WHERE  (R = 0)  AND " +condiString+" ORDER BY Name" ;

            using (IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn, CommandType.Text, strSql);
            }
        }

        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

	
	}
}
