/*
 * Manages application users and their access rights. post saves a UserDS inside one ReadCommitted
 * transaction and rejects a user name that another user already holds before TrackUpdate and
 * UpdateDataset run. Small update methods change single AppUser columns. Lookup methods return
 * users, roles, rule sets, menu items and per-user flags. The getPermission overloads call stored
 * procedures keyed by the user id held in Settings.userInfo.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;
using Common.Model;

namespace DataAccess
{
	public class UserDB
	{
		public UserDB()
		{
		}
		
		/// <summary>
		/// Returns true or throws. A duplicate name raises "DUPLICATE USER NAME", which, like any
		/// other failure, is rewrapped as a DALException that carries ds.
		/// </summary>
		public bool post(UserDS ds,EntryEnum entry)
		{
			DataBase dataBase=new DataBase();
			
			try{
				dataBase.prepareDsForUpdation(ds, "AppUser", entry);
				using(IDbConnection conn = dataBase.GetConnection())
				{
					IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
					// The name check runs on the same transaction before TrackUpdate, so a
					// rejected name stops the save before any tracking or update call.
					if(!validateAppUserName(ds.Tables["AppUser"].Rows[0], entry, tran, dataBase)) throw new Exception("DUPLICATE USER NAME");
					dataBase.TrackUpdate(ds, entry, tran, "AppUser", "AppUserId");
					// Needs a LogMast table with a first row; the user name becomes its LogDesc.
					ds.Tables["LogMast"].Rows[0]["LogDesc"]=ds.Tables["AppUser"].Rows[0]["AppUserName"];
					dataBase.UpdateDataset(ds, entry, tran, "AppUser", "AppUserId");					
				tran.Commit();						
				}
				return true;
			}
			catch(Exception ex){
				throw new DALException(ex.Message + " [Updatefailure]" , ex, ds);
			}
		}
		/// <summary>
		/// Passes the date text through Utility.CleanDate before doubling its quotes. The update
		/// has no R or T filter, so it changes whichever AppUser row has this id.
		/// </summary>
		public void updateLastLogDt(string appUserID,string lastLogDate)
		{
			lastLogDate = Utility.CleanDate(lastLogDate);
			string command = "UPDATE AppUser SET LastLogDt ='" + (lastLogDate ?? string.Empty).Replace("'", "''") + "' WHERE AppUserId ='" + (appUserID ?? string.Empty).Replace("'", "''") + "'";
			DataBase dataBase = new DataBase();
			using (IDbConnection conn = dataBase.GetConnection())
			{
				dataBase.ExecuteNonQuery(conn, CommandType.Text, command);
			}
		}
		/// <summary>
		/// Sets IsInActive to 1 for the id; this class has no call that sets it back.
		/// </summary>
		public void updateIsInActive(string appUserID)
		{
			string command = "UPDATE AppUser SET IsInActive = 1 WHERE AppUserId ='" + (appUserID ?? string.Empty).Replace("'", "''") + "'";
			DataBase dataBase = new DataBase();
			using (IDbConnection conn = dataBase.GetConnection())
			{
				dataBase.ExecuteNonQuery(conn, CommandType.Text, command);
			}
		}
		/// <summary>
		/// Returns true when the name is empty or no user with R and T at 0 holds it. If one does,
		/// a New entry fails. An edit fails only when the holder's id differs from the row's
		/// AppUserId: renaming user A to a name B holds finds B and fails, while saving A unchanged
		/// finds A and passes.
		/// </summary>
		private bool validateAppUserName(DataRow myAppUserRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
		{
			bool rslt=true;
			if(myAppUserRow["AppUserName"].ToString() != string.Empty)
			{
				string srcAppUserId = getAppUserID(myAppUserRow["AppUserName"].ToString(), tran , dataBase);
				if(srcAppUserId!=null && srcAppUserId!=string.Empty)
				{
					if(entry == EntryEnum.New) rslt=false;
					else if(srcAppUserId!=myAppUserRow["AppUserId"].ToString()) rslt=false;

				}
			}
			return rslt;
		}
		/// <summary>
		/// Runs on the caller's transaction, so the lookup belongs to the same unit of work as
		/// post. The scalar is cast straight to string, so a null result returns null.
		/// </summary>
		private string getAppUserID(string userName, IDbTransaction tran, DataBase dataBase)
		{
			string command="SELECT AppUser.AppUserId FROM AppUser "				
							+ Settings.dbNoLockString + " WHERE AppUser.R=0 and AppUser.T=0 and AppUser.AppUserName = '" 
							+ (userName ?? string.Empty).Replace("'", "''") + "'";				
			string appUserId=(string)dataBase.ExecuteScalar(tran, CommandType.Text, command);			
			return appUserId;
		}
		/// <summary>
		/// Fills ds with the user whose AppUserId matches, using FillDatasetByID.
		/// </summary>
		public void fillByID(UserDS ds, string appUserId)
		{
			DataBase dataBase=new DataBase();
			using(IDbConnection conn = dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(ds, conn, "AppUserId", appUserId);
			}		
		}

		/// <summary>
		/// updateString is run as the whole SQL statement. Any exception is caught and becomes
		/// false, so callers learn whether it worked but not why it failed.
		/// </summary>
		public bool updateHomeLocSecID(string updateString)
		{
			try{
				DataBase dataBase = new DataBase();
				using(IDbConnection conn=dataBase.GetConnection())
				{
					dataBase.ExecuteNonQuery(conn, CommandType.Text, updateString);
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

        /// <summary>
        /// The name and password must both match a user with R and T at 0. extraFilterExpr follows
        /// AND as-is, so it must be a non-empty predicate such as "1=1". The caller judges the
        /// result from the returned rows, which include IsInActive, PwdExpDt and PwdExpDays.
        /// </summary>
        public DataSet authenticateUser(string userName, string passWord, string extraFilterExpr)
        {
            DataBase dataBase = new DataBase();
            string command = "SELECT AppUser.AppUserId, AppUser.AppUserName, AppUser.PassWord,AppUser.RuleSetId, AppUser.IsInActive,AppUser.HomeLocId,AppUser.HOmeSecId,AppUser.LastLogDt,AppUser.PwdExpDt,AppUser.PwdExpDays  FROM AppUser "
                            + Settings.dbNoLockString
                            + " WHERE AppUser.R=0 and AppUser.T=0 and  AppUser.AppUserName = '"
                            + (userName ?? string.Empty).Replace("'", "''")
                            + "' and password = '"
                            + (passWord ?? string.Empty).Replace("'", "''")
                            + "' AND " + extraFilterExpr;
            DataSet dataSet;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);
            }
            return dataSet;
        }

        /// <summary>
        /// Only R is filtered here, so users with any T value are listed, and T is returned for the
        /// caller to check. condiString must be a complete predicate.
        /// </summary>
        public DataSet getUserList(string condiString)
        {
            DataBase dataBase = new DataBase();
            string command = "SELECT AppUser.AppUserId, AppUser.AppUserName,T FROM AppUser " + Settings.dbNoLockString + " where AppUser.R=0 AND " + condiString;
            DataSet dataSet;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);
            }
            return dataSet;
        }

        /// <summary>
        /// Lists RolemastID and RoleName for every role with T and R at 0.
        /// </summary>
        public DataSet getAllRolemast()
        {
            DataBase dataBase = new DataBase();
            string command = "SELECT RolemastID, RoleName FROM Rolemast " + Settings.dbNoLockString + " where T=0 and R=0";
            DataSet dataSet;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);
            }
            return dataSet;
        }

        /// <summary>
        /// Returns the user's UserRole links to roles, with T and R at 0.
        /// </summary>
        public DataSet getUserRolemast(string appUserId)
        {
            DataBase dataBase = new DataBase();
            string command = "SELECT UserRoleID, RolemastID FROM UserRole "
                            + Settings.dbNoLockString
                            + " where T=0 and R=0 and AppUserID='" + (appUserId ?? string.Empty).Replace("'", "''") + "'";
            DataSet dataSet;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);
            }
            return dataSet;
        }

        /// <summary>
        /// Lists rule set ids and names with T and R at 0.
        /// </summary>
        public DataSet getRuleSet()
        {
            DataBase dataBase = new DataBase();
            string command = "SELECT RuleSetId,RuleSetName FROM RuleSet " + Settings.dbNoLockString + " where T=0 and R=0";
            DataSet dataSet;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);
            }
            return dataSet;
        }

        public DataSet getPermission()
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetPermissionByAppUserID");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addInParameter(cmd, "@appUserID", DbType.String, Settings.userInfo.userId);
                dataBase.addInParameter(cmd, "@rightsfor", DbType.String, null);
                dataBase.addInParameter(cmd, "@menuItemId", DbType.String, null);
                return dataBase.ExecuteDataset(conn, cmd);
            }
        }

        public DataSet getPermission(string menuItemId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetPermissionByAppUserID");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addInParameter(cmd, "@appUserID", DbType.String, Settings.userInfo.userId);
                dataBase.addInParameter(cmd, "@rightsfor", DbType.String, null);
                dataBase.addInParameter(cmd, "@menuItemId", DbType.String, menuItemId);
                return dataBase.ExecuteDataset(conn, cmd);
            }
        }

        /// <summary>
        /// Passes an empty allMastId, so only the account branch of the overload below can run; the
        /// result is null when acMastId is empty or null.
        /// </summary>
        public DataSet getPermission(string menuItemId, string acMastId)
        {
            return getPermission(menuItemId, acMastId, string.Empty);
        }

        /// <summary>
        /// allMastId comes first: when it is non-empty, GetAllPermissionByAppUserID runs. Otherwise
        /// a non-empty acMastId runs GetAcPermissionByAppUserID. When both are empty or null, no
        /// procedure runs and null is returned, so callers must check for null.
        /// </summary>
        public DataSet getPermission(string menuItemId, string acMastId, string allMastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                if (allMastId != string.Empty && allMastId != null)
                {
                    DbCommand allCmd = dataBase.getStoredProcCommand("GetAllPermissionByAppUserID");
                    allCmd.CommandType = CommandType.StoredProcedure;
                    dataBase.addInParameter(allCmd, "@appUserID", DbType.String, Settings.userInfo.userId);
                    dataBase.addInParameter(allCmd, "@menuItemId", DbType.String, menuItemId);
                    dataBase.addInParameter(allCmd, "@allMastID", DbType.String, allMastId);
                    return dataBase.ExecuteDataset(conn, allCmd);
                }
                if (acMastId != string.Empty && acMastId != null)
                {
                    DbCommand acCmd = dataBase.getStoredProcCommand("GetAcPermissionByAppUserID");
                    acCmd.CommandType = CommandType.StoredProcedure;
                    dataBase.addInParameter(acCmd, "@appUserID", DbType.String, Settings.userInfo.userId);
                    dataBase.addInParameter(acCmd, "@menuItemId", DbType.String, menuItemId);
                    dataBase.addInParameter(acCmd, "@acMastID", DbType.String, acMastId);
                    return dataBase.ExecuteDataset(conn, acCmd);
                }
            }
            return null;
        }

        public DataSet getSubPermission(string menuItemId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetSubPermission");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addInParameter(cmd, "@appUserID", DbType.String, null);
                dataBase.addInParameter(cmd, "@menuItemId", DbType.String, menuItemId);
                return dataBase.ExecuteDataset(conn, cmd);
            }
        }

        public DataSet getSubPremissionByMenuHeadId(string menuHeadId)
        {
            DataBase dataBase = new DataBase();
            DataSet dataSet;
            // Returns the MenuItem rows of one MenuHeadId with R and T at 0, ordered by PrintOrder
            // and then by menu name.
            string command = " SELECT  MenuItem.MenuItemID, MenuItem.MenuName, MenuItem.MISelect, MenuItem.MIDelete, MenuItem.MIInsert, MenuItem.MIModify, MenuItem.MIPrint,MenuItem.MIViewAdv, MenuItem.AppUserID, MenuItem.ParentID, MenuItem.Type, MenuItem.FormID, MenuItem.FormType, "
                            + " MenuItem.ParamCount, MenuItem.parameter1, MenuItem.parameter2, MenuItem.parameter3, MenuItem.DesignedBy, MenuItem.Qa, MenuItem.TestBy, MenuItem.PrintOrder, MenuItem.CrystalFileName, MenuItem.MethodName, MenuItem.Parameter, MenuItem.ShortCut, MenuItem.RightsFor, MenuItem.ModuleName, "
                            + " MenuItem.FromTable, MenuItem.SelectCondi, MenuItem.EnableOption, "
                            + " MenuItem.MenuDesc,MenuItem.HasMdiParent,MenuItem.ReportId,MenuItem.MenuHeadId FROM MenuItem "
                            + Settings.dbNoLockString
                            + " where MenuHeadId='" + (menuHeadId ?? string.Empty).Replace("'", "''")
                            + "' and MenuItem.r=0 and MenuItem.t=0 Order by MenuItem.PrintOrder,MenuItem.menuName";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);
            }
            return dataSet;
        }

        /// <summary>
        /// Returns the mid column of the user's AppUser row with T and R at 0.
        /// </summary>
        public DataSet getentityproperty(string appUserId)
        {
            DataBase dataBase = new DataBase();
            string command = "SELECT AppUser.mid FROM AppUser "
                            + Settings.dbNoLockString
                            + " WHERE (AppUser.T = 0) AND (AppUser.R = 0)  AND AppUser.AppUserId='" + (appUserId ?? string.Empty).Replace("'", "''") + "'";
            DataSet dataSet;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);
            }
            return dataSet;
        }

        /// <summary>
        /// Lists software ids and names with T and R at 0.
        /// </summary>
        public DataSet getSoftwareList()
        {
            DataBase dataBase = new DataBase();
            string command = "SELECT Software.SoftwareId ,Software.SoftwareName  FROM Software " + Settings.dbNoLockString + " WHERE Software.T = 0 AND Software.R = 0";
            DataSet dataSet;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);
            }
            return dataSet;
        }

        /// <summary>
        /// Any casing of "#admin", such as "#ADMIN", returns true without a query. Other ids need a
        /// UserRole row that links them to '#ADMINROLE'. A null id throws on ToLower.
        /// </summary>
        public bool hasAdminRole(string strAppUserId)
        {
            if (strAppUserId.ToLower() != "#admin")
            {
                DataBase dataBase = new DataBase();
                string command = "SELECT UserRoleID FROM UserRole "
                                + Settings.dbNoLockString
                                + " where T=0 and R=0 and RolemastID =  '#ADMINROLE' and AppUserID='" + strAppUserId.Replace("'", "''") + "'";
                DataSet dataSet;
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    dataSet = dataBase.ExecuteDataset(conn, CommandType.Text, command);
                }
                return dataSet.Tables[0].Rows.Count > 0;
            }
            return true;
        }

        /// <summary>
        /// Returns the AppUserId for this name, or null when the scalar result is null.
        /// </summary>
        public string getByUserName(string userName)
        {
            string command = "SELECT AppUserId FROM AppUser "
                            + Settings.dbNoLockString
                            + " WHERE R = 0 AND T = 0  AND AppUserName ='" + (userName ?? string.Empty).Replace("'", "''") + "'";
            DataBase dataBase = new DataBase();
            string appUserId;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                appUserId = (string)dataBase.ExecuteScalar(conn, CommandType.Text, command);
            }
            return appUserId;
        }

        /// <summary>
        /// int.Parse on the scalar's text needs a matching row with a numeric IsAllLoc; a missing
        /// row or a NULL value makes the call throw.
        /// </summary>
        public int getIsAllLoc(string userID)
        {
            string command = "SELECT IsAllLoc FROM AppUser "
                            + Settings.dbNoLockString
                            + " WHERE R = 0 AND T = 0 AND AppUserID ='" + (userID ?? string.Empty).Replace("'", "''") + "'";
            DataBase dataBase = new DataBase();
            int rslt;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                rslt = int.Parse(dataBase.ExecuteScalar(conn, CommandType.Text, command).ToString());
            }
            return rslt;
        }

        /// <summary>
        /// Same rule as getIsAllLoc, applied to IsAllSec.
        /// </summary>
        public int getIsAllSec(string userID)
        {
            string command = "SELECT IsAllSec FROM AppUser "
                            + Settings.dbNoLockString
                            + " WHERE R = 0 AND T = 0 AND AppUserID ='" + (userID ?? string.Empty).Replace("'", "''") + "'";
            DataBase dataBase = new DataBase();
            int rslt;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                rslt = int.Parse(dataBase.ExecuteScalar(conn, CommandType.Text, command).ToString());
            }
            return rslt;
        }

        /// <summary>
        /// Same rule as getIsAllLoc, applied to IsSelectedEntry.
        /// </summary>
        public int getIsSelectedEntry(string userID)
        {
            string command = "SELECT IsSelectedEntry FROM AppUser "
                            + Settings.dbNoLockString
                            + " WHERE R = 0 AND T = 0 AND AppUserID ='" + (userID ?? string.Empty).Replace("'", "''") + "'";
            DataBase dataBase = new DataBase();
            int rslt;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                rslt = int.Parse(dataBase.ExecuteScalar(conn, CommandType.Text, command).ToString());
            }
            return rslt;
        }

        /// <summary>
        /// Same rule as getIsAllLoc, applied to IsSelectedView.
        /// </summary>
        public int getIsSelectedView(string userID)
        {
            string command = "SELECT IsSelectedView FROM AppUser "
                            + Settings.dbNoLockString
                            + " WHERE R = 0 AND T = 0 AND AppUserID ='" + (userID ?? string.Empty).Replace("'", "''") + "'";
            DataBase dataBase = new DataBase();
            int rslt;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                rslt = int.Parse(dataBase.ExecuteScalar(conn, CommandType.Text, command).ToString());
            }
            return rslt;
        }

        /// <summary>
        /// Unlike the flag readers above, this has no R or T filter. It returns 0 instead of
        /// throwing when the result is null or SecurePwd is NULL.
        /// </summary>
        public int getIsSecurePwd(string appUserID)
        {
            string command = "SELECT SecurePwd FROM AppUser WHERE AppUserId ='" + (appUserID ?? string.Empty).Replace("'", "''") + "'";
            DataBase dataBase = new DataBase();
            object rslt;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                rslt = dataBase.ExecuteScalar(conn, CommandType.Text, command);
            }            
            if (rslt != null && rslt != DBNull.Value) return int.Parse(rslt.ToString()); else return 0;  
        }
	}
}
