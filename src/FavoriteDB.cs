using System;
using System.Data.SqlClient;
using System.Data;
using Common;

namespace DataAccess
{
	/// <summary>
	/// Summary description for Favorite.
	/// </summary>
	public class FavoriteDB
	{
		public FavoriteDB()
		{
		}
		/// <summary>
		/// it will return the given dataset after filling it as par the given app user id
		/// </summary>
		public DataSet fillByID(DataSet ds, string appUserID)
		{
			DataBase dataBase=new DataBase();

			// The user id goes inside a quoted literal, so escapeSql doubles its quotes. For
			// example, ab'c is sent as 'ab''c'.
			string sqlCommText = "SELECT * FROM Favorite where Favorite.R=0 and Favorite.T=0 and Favorite.AppUserId='"+escapeSql(appUserID)+"' order by Printorder";
			using (IDbConnection dbConnection = dataBase.GetConnection())
			{
				// Rows are loaded into the caller's dataset under the table name Favorite, and
				// that same dataset is returned.
				dataBase.FillDataset(dbConnection,CommandType.Text,sqlCommText,ds,new string[] { "Favorite" });
			}
			return ds;
		}
		
		/// <summary>
		/// it will return the given app user get Favorite
		/// </summary>
		public DataSet getFavoriteByappUserID(string appUserId, string softwareId)
		{
			DataBase dataBase=new DataBase();
			DataSet ds=new DataSet();
			string sqlCommText = ""; 
			sqlCommText = "SELECT     Favorite.FavoriteId, Favorite.MenuItemId, Favorite.AppUserId, MenuItem.SoftwareId " + 
							" FROM         Favorite " +
							" INNER JOIN " +
							" MenuItem ON Favorite.MenuItemId = MenuItem.MenuItemId AND MenuItem.R = 0 AND MenuItem.T = 0 AND MenuItem.SoftwareId='"+escapeSql(softwareId)+"'";
			sqlCommText=sqlCommText+" where Favorite.R=0 and Favorite.T=0 and Favorite.AppUserId='"+escapeSql(appUserId)+"' order by Favorite.Printorder";
			using (IDbConnection dbConnection = dataBase.GetConnection())
			{
				dataBase.FillDataset(dbConnection,CommandType.Text,sqlCommText,ds,new string[] { "Favorite" });
			}
			return ds;
		}


		/// <summary>
		/// This function will post the favoriteTable to database
		/// </summary>
		public bool post(System.Data.DataSet favoriteDS, EntryEnum entry)
		{
			try
			{
				DataBase dataBase=new DataBase();
				dataBase.prepareDsForUpdation(favoriteDS, "Favorite", entry);
				
				//this will be same to all other entry which is in this function like new,update,delete
				using(IDbConnection dbConnection = dataBase.GetConnection())
				{                    
					// The commit is reached only when UpdateDataset returns. Any exception is
					// rethrown as DALException, carrying the dataset and with " [Updatefailure]"
					// added to the message.
					IDbTransaction tran=dbConnection.BeginTransaction(IsolationLevel.ReadCommitted);

					//Save the Entry with details and refences to the database
					dataBase.UpdateDataset(favoriteDS, entry, tran, "Favorite", "FavoriteId");
					tran.Commit();
				}
				// A failed post always throws, so false is never returned.
				return true;
			}
			catch(Exception ex)
			{
				throw new DALException(ex.Message + " [Updatefailure]", ex, favoriteDS);
			}
		}

		/// <summary>
		/// this will set the new tran no for each entry in this dataset
		/// </summary>
		private void replanceTranNo(DataSet ds)
		{
			//replanceTranNo will set a new
			//tranction no for each entry of given dataset 
			string unigTranNo = TranDB.getTranNo();

            foreach (DataRow dr in ds.Tables["Favorite"].Rows)
            {
                // Fields of a deleted row cannot be read or written, so deleted rows are skipped
                // and keep their old number.
                if (dr.RowState != DataRowState.Deleted)
                    dr["tno"] = unigTranNo;
            }
    
		}

		public string getByMenuItemId(string menuItemId)
		{
			DataBase dataBase = new DataBase();

			string sqlCommText = "SELECT FavoriteId,AppUserId FROM Favorite where Favorite.R=0 and Favorite.T=0 and Favorite.MenuItemId='";
			sqlCommText=sqlCommText+escapeSql(menuItemId)+"' order by Printorder";
			
			string favoriteId;
			using (IDbConnection dbConnection = dataBase.GetConnection())
			{              
				// A null scalar result stays null through the string cast.
				favoriteId=(string)dataBase.ExecuteScalar(dbConnection,CommandType.Text,sqlCommText);
			}
			
			return favoriteId;
		}

		public string getFavoriteMenuIsExist(string menuItemId, string appuserId)
		{
			string favoriteId;
			DataBase dataBase = new DataBase();
			string sqlCommText = "SELECT FavoriteId,AppUserId FROM Favorite where Favorite.R=0 and Favorite.T=0 and Favorite.MenuItemId='";
			sqlCommText=sqlCommText+escapeSql(menuItemId)+"' and Favorite.AppUserId='"+escapeSql(appuserId)+"' order by Printorder";
			
			favoriteId=string.Empty;
			using (IDbConnection dbConnection = dataBase.GetConnection())
			{
				object Result=dataBase.ExecuteScalar(dbConnection,CommandType.Text,sqlCommText);
				// No row and a null FavoriteId both give an empty string, so callers test for
				// empty, never null.
				if(Result == null || Result == System.DBNull.Value || Result=="")
				{
					favoriteId = string.Empty;					
				}
				else
				{
					favoriteId = Result.ToString();
				}
			}
			return favoriteId;
		}

		/// <summary>
		/// doubles the quotes of a value placed inside a quoted sql literal
		/// </summary>
		private static string escapeSql(string value)
		{
			// A null value becomes an empty string, so the query then compares against ''.
			return value == null ? string.Empty : value.Replace("'", "''");
		}
	}
}
