/*
 * Saves and reads stock transfer records through the DataBase helper: one method writes a
 * StockTrDS within a transaction, and the others fill or return DataSets. Every method opens its
 * own connection inside a using block, so no connection or state outlives a call. The save path
 * prepares the dataset, runs TrackUpdate, fills the log description and then runs UpdateDataset.
 * Only then does it commit.
 */
using System;
using System.Data ;
using System.Data.SqlClient;

using Common;
namespace DataAccess
{
    public class StockTrDB
	{
		public StockTrDB()
		{
		}
		public bool post(Common.StockTrDS ds, Common.EntryEnum entry)
		{
            DataBase db = new DataBase();
		    try
			{
				// Preparation runs before any connection is opened.
				db.prepareDsForUpdation(ds, "StockTrMast", entry);

		        using(IDbConnection conn = db.GetConnection())
                {
                    //Begining  a transaction
                    IDbTransaction dbTrans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // TrackUpdate runs before the log text is set and before UpdateDataset, in the
                    // same transaction.
                    db.TrackUpdate(ds, entry, dbTrans, "StockTrMast", "StockTrMastID");
                    // Needs at least one row in both LogMast and StockTrMast. For example, LocID 5
                    // gives the Dt value followed by "-5".
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["StockTrMast"].Rows[0]["Dt"] + "-" + ds.Tables["StockTrMast"].Rows[0]["LocID"];
                    db.UpdateDataset(ds, entry, dbTrans, "StockTrMast", "StockTrmastID");
                    // The commit is reached only if both calls above return without throwing.
                    dbTrans.Commit();
                    return true;
                }
			}
		    catch(Exception ex)
		    {
		        // Any failure, including one in preparation, is rethrown with " [Updatefailure]"
		        // added to the message and the dataset attached.
		        throw new DALException(ex.Message + " [Updatefailure]", ex, ds);
		    }
		}
        public void fillByID(Common.StockTrDS ds, string stockTrMastId)
        {
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                db.FillDatasetByID(ds, conn, "StockTrMastID", stockTrMastId);

            }   
        }
        public DataSet getStockTranList(int T)
        {
            DataBase db = new DataBase();
            // T is an int, so it is concatenated straight into the query. Only rows with R=0 are
            // listed, and Dt and LocId come back as Date and Location.
            string SQL = "SELECT StockTrMast.StockTrMastID, StockTrMast.Dt as Date,StockTrMast.LocId as Location FROM StockTrMast where StockTrMast.R=0 AND StockTrMast.T=" + T + "";
            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, SQL);
            }
            return ds;
        }

        public DataSet getentityproperty(string stockTrMastId)
        {
            DataBase db = new DataBase();
            // Returns only the mid column, and only when the row also has T=0 and R=0.
            string SQL = "SELECT StockTrMast.mid FROM StockTrMast WHERE (StockTrMast.T = 0) AND (StockTrMast.R = 0) AND StockTrMast.StockTrMastID='" + EscapeSqlLiteral(stockTrMastId) + "'";
            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, SQL);
            }
            return ds;
        }
        public DataSet getSubNoValuelistByStockTrMastId(string stockTrMastID)
        {
            DataBase db = new DataBase();
            // The join matches AcSub.AcMastId against StockTrDet.AcSubID, and only detail rows
            // with R=0 are returned.
            string SQL = " SELECT  AcSub.Account,AcSub.Name,StockTrDet.AcMastID,StockTrDet.AcHeadID,StockTrDet.AcSubID  " +
 " FROM AcSub INNER JOIN StockTrDet ON AcSub.AcMastId = StockTrDet.AcSubID  WHERE StockTrDet.R = 0 " +
 " AND StockTrDet.StockTrMastID = '" + EscapeSqlLiteral(stockTrMastID) + "'";
            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, SQL);
            }
            return ds;        
        }

        // Doubles single quotes so a value can sit safely inside a quoted SQL literal.
        private static string EscapeSqlLiteral(string value)
        {
            // A null value is passed through unchanged.
            if (value == null)
            {
                return value;
            }
            return value.Replace("'", "''");
        }
	}
}
