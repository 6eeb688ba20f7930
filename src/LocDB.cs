/*
 * Reads and writes location/section records: the LocSec table, plus locsecK, Village, LocRight,
 * LocView, UserLS and UserLSView where a query joins them. Every method creates its own DataBase
 * helper and opens a connection in a using block, so no state passes between calls except the
 * global Settings values that several queries read. String arguments are placed inside quoted SQL
 * literals after quoteValue doubles their single quotes. The filter-condition arguments are
 * appended as raw SQL. Only post writes to the database: in one transaction it saves the edited
 * locSec row and adds a FinPeriod row when none matches its year dates. Most reads return only
 * rows whose R and T columns are both zero.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Has no fields, so an instance carries no state and any number of instances behave the same;
    /// each public method builds its SQL text and hands it to a fresh DataBase object.
    /// </summary>
    public class LocDB
    {
        #region Constructor
        public LocDB()
        { }
        #endregion

        /// <summary>
        /// Doubles every single quote so the value cannot close the surrounding '...' literal
        /// early, for example O'Neil becomes O''Neil. A null value stays null and is then
        /// concatenated into the SQL as an empty string.
        /// </summary>
        private static string quoteValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Saves the locSec table of ds using the mode given by entry, then makes sure a FinPeriod
        /// row exists for the row's year start and end dates. Returns true on commit. Any failure
        /// comes back as a DALException that carries the dataset.
        /// </summary>
        public bool post(LocDS ds,EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction dbTransaction = null;
            try
            {
                // Only the first locSec row is read, so ds must hold at least one row in both
                // locSec and LogMast; otherwise the indexer throws and the catch below wraps the
                // error.
                DataRow dr = ds.Tables["locSec"].Rows[0];
                // Both dates pass through CleanDate before they are used, so the lookup, the
                // parsed years and the insert all work from the same cleaned text.
                string yearStartDt = Common.Utility.CleanDate(dr["yearStartDt"].ToString());
                string yearEndDt = Common.Utility.CleanDate(dr["YearEndDt"].ToString());
               
                // Looks for an existing FinPeriod whose R and T are zero and whose start and end
                // dates equal this row's dates. The result decides whether finPeriodInsertSql
                // runs.
                string strSQL = "SELECT FinPeriodId FROM FinPeriod WHERE     (R = 0) AND (T = 0) AND YearStartDt ='"
                              +quoteValue(yearStartDt)+"' AND YearEndDt ='"+ quoteValue(yearEndDt)+"'";
                // The period id is "#F" followed by the last two digits of the start year and the
                // last two digits of the end year.
                string finPeriodId="#F";
                // DateTime.Parse reads the cleaned text under the current culture and throws if it
                // cannot parse it. The exception is caught below like any other failure.
                int intYearStartDt = DateTime.Parse(yearStartDt).Year;
                string strYearStartDt = intYearStartDt.ToString();
                int intlengYearStartDt = strYearStartDt.Length;
                
                int intYearENdDt =DateTime.Parse(yearEndDt).Year;
                string strYearEndDt = intYearENdDt.ToString();
                int intlengYearEndDt = strYearEndDt.Length;
               
               
                        // Worked example: a start year of 2023 gives "2023", length 4,
                        // Substring(2,2) = "23"; an end year of 2024 gives "24", so finPeriodId
                        // becomes "#F2324".
                        finPeriodId +=strYearStartDt.Substring(intlengYearStartDt -2,2);
                        finPeriodId +=strYearEndDt.Substring(intlengYearEndDt -2 ,2);
                // The new period is tagged with the session's location from Settings.locationInfo,
                // not with the locSecId of the row being saved.
                string finPeriodInsertSql = "INSERT INTO FinPeriod (FinPeriodId,YearStartDt,YearEndDt,LocId) VALUES ('"
                              + finPeriodId + "','" + quoteValue(yearStartDt) + "','" + quoteValue(yearEndDt) 
                              + "','" + quoteValue(Settings.locationInfo.locationID) + "')";
                

                // Copies the record's locSecId into the log row's description before the dataset
                // is prepared and written, so the log entry names the record it belongs to.
                ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["locSec"].Rows[0]["locSecId"];

                // Runs before the connection and transaction are opened, so this step works on the
                // in-memory dataset only.
                dataBase.prepareDsForUpdation(ds, "locSec", entry);

                // The using block closes the connection on every path. The transaction is disposed
                // separately in finally.
                using (IDbConnection dbConnection = dataBase.GetConnection())
                {
                    // All four database steps below share this one transaction, so the locSec
                    // update and the FinPeriod insert are committed together or not at all.
                    dbTransaction = dbConnection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                    // Both calls receive the same table name and key column, and they run in this
                    // order before the period lookup.
                    dataBase.TrackUpdate(ds, entry, dbTransaction, "locSec", "locSecId");
                    dataBase.UpdateDataset(ds, entry, dbTransaction, "locSec", "locSecId");
                    // The lookup runs inside the transaction, so it sees the locSec changes just
                    // written.
                    DataSet dt = dataBase.ExecuteDataset(dbTransaction, CommandType.Text, strSQL);
                    // The insert runs only when the lookup returned no rows, so saving a second
                    // record with the same year dates does not add a duplicate period.
                    if (dt.Tables[0].Rows.Count == 0 || dt.Tables[0]==null)
                    {
                        dataBase.ExecuteNonQuery(dbTransaction, CommandType.Text, finPeriodInsertSql);
                    }
                    // Reached only after every step succeeded. An exception thrown before this
                    // line leaves the transaction uncommitted, and finally disposes it.
                    dbTransaction.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                // Keeps the original exception as the inner exception, appends " [Updatefailure]"
                // to its message, and passes ds along to the caller.
                throw new DALException(e.Message + " [Updatefailure]", e, ds);
            }
            finally
            {
                // dbTransaction stays null if the failure happened before BeginTransaction, so
                // this check prevents a null dereference in that case.
                if (dbTransaction != null)
                {
                    dbTransaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Asks TranDB for a transaction number and stores it in the TNo column of the first locSec
        /// row. This changes only the in-memory dataset; nothing is saved here.
        /// </summary>
        private void replanceTranNo(LocDS ds)
        {
            string str =TranDB.getTranNo();
            DataRow dr = ds.Tables["locSec"].Rows[0];
            dr["TNo"]=str;
        }

        #region getByID.
        /// <summary>
        /// Fills ds with the DataBase helper's by-ID routine, using "locSecID" as the key column
        /// name and locSecID as its value.
        /// </summary>
        public void fillByID(LocDS ds, string locSecID)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, dbConnection, "locSecID", locSecID);
            }
           
        }

        /// <summary>
        /// Loads one LocSec row and its locsecK columns into FillableDS under the table name the
        /// caller supplies. The left join keeps the LocSec row even when no locsecK row exists, and
        /// then the K columns are null.
        /// </summary>
        public void fillDSByID(string strLSID, DataSet FillableDS, string tblName)
        {
            DataBase dataBase = new DataBase();

            string strSql = "SELECT LocSec.*,locseck.Namek,locseck.mailNameK,locsecK.add1K, locsecK.Add2K,locsecK.Add3K,locsecK.postK,"
                + "locsecK.RptFoot1K, locsecK.RptFoot2K,locsecK.RptFoot3K,locsecK.RptFoot4K, locsecK.RptFoot5K "
                + "FROM LocSec  " + Settings.dbNoLockString + "  left join locsecK  " + Settings.dbNoLockString
                + "  on  locsec.locsecId = locsecK.locsecid WHERE (locsec.R = 0) AND (locsec.T = 0) AND locsec.LocSecId = '" + quoteValue(strLSID) + "'";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                dataBase.FillDataset(dbConnection, CommandType.Text, strSql, FillableDS, tblName);
            }
        }

        /// <summary>
        /// With a null locSecID the extra condition is skipped, so the result holds every locSec
        /// row with T and R zero. Otherwise it holds at most the matching rows.
        /// </summary>
        public DataSet getentityproperty(string locSecID)
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT locSec.* FROM locSec  " + Settings.dbNoLockString + "   WHERE (locSec.T = 0) AND (locSec.R = 0) ";
            if (locSecID != null)
            {
                sqlString = sqlString + " AND locSec.locSecId='" + quoteValue(locSecID) + "'";
            }

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlString);
            }

        }

        /// <summary>
        /// Returns the BrPfix of one live record, or an empty string when the scalar call yields
        /// null.
        /// </summary>
        public string getBrPfix(string locSecID)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT BrPfix FROM LocSec  " + Settings.dbNoLockString + " WHERE (T = 0) AND (R = 0)  AND LocSecId = '" + quoteValue(locSecID) + "'";
            object objectKey;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
               objectKey = dataBase.ExecuteScalar(dbConnection, CommandType.Text, strSql);
            }
            // Only a null result is mapped to empty. A DBNull result falls through to ToString,
            // which also gives an empty string.
            if (objectKey != null)
            {
                return objectKey.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Lists the distinct non-null AreaId values, with their names, for the sections that
        /// LocView links to the given locSecId. Rows are sorted by AreaName.
        /// </summary>
        public DataSet getArea(string locSecId)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT distinct AreaId,AreaName AS Name from LOCSEC  " + Settings.dbNoLockString + " INNER JOIN LocView  " 
                + Settings.dbNoLockString + "  ON LocSec.LocSecId = LocView.SecId  WHERE LocView.LocSecId = '" + quoteValue(locSecId) + "' and areaid is not null order by AreaName";
            DataSet myDs;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
            return myDs;
        }

        /// <summary>
        /// Same shape as getArea, but for StateId and StateName. Rows with a null StateId are
        /// dropped and the rest are sorted by state name.
        /// </summary>
        public DataSet getState(string locSecId)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT distinct StateId ,StateName AS Name from LOCSEC  " + Settings.dbNoLockString + " INNER JOIN LocView  " 
                + Settings.dbNoLockString + "  ON LocSec.LocSecId = LocView.SecId  WHERE LocView.LocSecId = '" + quoteValue(locSecId) + "' and StateId is not null order by stateName";
            DataSet myDs;         
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
            return myDs;
        }
        /// <summary>
        /// A wider version of fillDSByID's query: it also returns RptFoot6K, the RptFinFoot columns
        /// and the Village names. Both joins are left outer joins, so a LocSec row with no locsecK
        /// or Village match still comes back, with nulls in those columns.
        /// </summary>
        public DataSet getByID(string strLSID)
        {
            DataBase dataBase = new DataBase();

            string strSql = "SELECT LocSec.*,locseck.Namek,locseck.mailNameK,locsecK.add1K, locsecK.Add2K,locsecK.Add3K,locsecK.postK,"
                + "locsecK.RptFoot1K, locsecK.RptFoot2K,locsecK.RptFoot3K,locsecK.RptFoot4K, locsecK.RptFoot5K,locsecK.RptFoot6K, " 
                + "locsecK.RptFinFoot1K,locsecK.RptFinFoot2K, locsecK.RptFinFoot3K,locsecK.RptFinFoot4K, locsecK.RptFinFoot5K, " 
                + "Village.PlaceName, Village.Talukname, Village.DistrictName, "
                 + " Village.PlaceNameK,Village.TaluknameK, Village.DistrictNameK "
                + " FROM LocSec  " + Settings.dbNoLockString + " left outer join locsecK  " + Settings.dbNoLockString
                + "  on  locsec.locsecId = locsecK.locsecid" 
                + " LEFT OUTER JOIN  Village ON LocSec.VillageId = Village.villageId "
                + " WHERE (locsec.R = 0) AND (locsec.T = 0) AND locsec.LocSecId = '" + quoteValue(strLSID) + "'";
            DataSet myDs;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
            return myDs;

        }

        /// <summary>
        /// condiString is appended after AND exactly as given, without quoteValue. The caller must
        /// pass a complete, valid SQL condition with its own quoting. The results are ordered by
        /// name.
        /// </summary>
        public DataSet getLocSecListByCondi(string condiString)
        {
            DataBase dataBase = new DataBase();
            DataSet myDs;
            string strSql = "SELECT LocSecID ,Name,IsLoc,IsSec,"
                                        +"Brpfix,T FROM locsec  " 
                                        + Settings.dbNoLockString + "  where "
                                        + "locSec.R=0 and locSec.T=0 AND " + condiString + " ORDER BY name";
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSql);
            }
            return myDs;
        }

        /// <summary>
        /// Returns the zonal rows whose t and r are zero and whose type is 2. The dataset is filled
        /// before the return leaves the using block, so closing the connection does not empty it.
        /// </summary>
        public DataSet getZone()
        {
            DataBase dataBase = new DataBase();
            DataSet myDs;
            string sqlString = "select zonal.zonalId,zonal.name from zonal  " + Settings.dbNoLockString + " where t = 0 and r=0 and type = 2 ";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection,CommandType.Text, sqlString);
                return myDs;
            }


        }

         /// <summary>
         /// Same filter as getZone (t, r zero and type 2), applied to the region table.
         /// </summary>
         public DataSet getRegion()
        {
            DataBase dataBase = new DataBase();
            DataSet myDs;
            string sqlString = "select region.regionId,region.name from region  " + Settings.dbNoLockString + " where t = 0 and r=0 and type = 2";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection,CommandType.Text, sqlString);
                return myDs;
            }


        }

        /// <summary>
        /// Same filter again, applied to lockind; returns the kind id and name.
        /// </summary>
        public DataSet getKind()
        {
            DataBase dataBase = new DataBase();
            DataSet myDs;
            string sqlString = "select lockind.lockindId,lockind.name from lockind  " + Settings.dbNoLockString + " where t = 0 and r=0 and type = 2 ";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                 myDs = dataBase.ExecuteDataset(dbConnection,CommandType.Text, sqlString);
                return myDs;
            }


        }
        /// <summary>
        /// Returns the live sections (isSec = 1) of one kind. locSecID is returned twice, once
        /// under its own name and once aliased as ID, along with renamed location, head-office and
        /// corporate-office flags.
        /// </summary>
        public DataSet getSecListbyKindId(string strkindId)
        {
            DataBase dataBase = new DataBase();
            DataSet myDs;
            string sqlString = "SELECT locSecID,LOCSecID AS ID ,Name,isLoc as IsLocation, isHo as IsHO,isCorpOff as IsCorpOffice  " 
                             + "FROM locSec  " + Settings.dbNoLockString + " where locSec.isSec =1 and locSEc.R=0 and locSec.T=0 and LocKindid ='"+quoteValue(strkindId)+"'";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlString);
                return myDs;
            }

        }
        #endregion end getByID

        #region Financial Init, For Reports

        /// <summary>
        /// Lists live locations whose AcActId is '#HOAC', the same literal isHeadOffice checks.
        /// Name is built as the left-trimmed BrPfix, a dash, and the name; for example a BrPfix of
        /// " 01" and a name of "Main" give "01-Main".
        /// </summary>
        public DataSet getHoLocations()
        {
            DataBase dataBase = new DataBase();

            string sqlString = "SELECT LocSecId,LTRIM(BrPfix) + '-' + name As Name "
                                + " FROM LocSec " + Settings.dbNoLockString + " WHERE IsLoc = 1 AND AcActId ='#HOAC' AND "
                                + "R = 0 AND T = 0";

            DataSet myDs;

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlString);
            }

            return myDs;
        }

        /// <summary>
        /// Same shape as getHoLocations, but selects AcActId '#BRDIV'.
        /// </summary>
        public DataSet getBranchLocations()
        {
            DataBase dataBase = new DataBase();

            string sqlString = "SELECT LocSecId,LTRIM(BrPfix) + '-' + name AS Name  FROM LocSec  " + Settings.dbNoLockString + " WHERE AcActId ='#BRDIV' "
                               + "AND R = 0 AND T = 0 AND IsLoc = 1";

            DataSet myDs;
 
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlString);
            }

            return myDs;
        }

        /// <summary>
        /// Looks up AcActId for one live record. Returns false when no row matches, when the value
        /// is DBNull, or when it is anything other than exactly "#HOAC".
        /// </summary>
        public bool isHeadOffice(string locSecId)
        {
            string sqlString = "SELECT AcActId FROM LocSec  " + Settings.dbNoLockString + " WHERE LocSecId ='" + quoteValue(locSecId) + "' AND R = 0 AND T = 0"; 
            DataBase dataBase = new DataBase();
            object objectKey;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                objectKey = dataBase.ExecuteScalar(dbConnection, CommandType.Text, sqlString);
            }
            if ((objectKey != null) && (objectKey != DBNull.Value) && (objectKey.ToString() == "#HOAC"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses an inner join with LocSecK limited to the language in Settings.generalSetting.lang.
        /// A location without a live LocSecK row in that language does not appear at all.
        /// </summary>
        public DataSet getLocationsList()
        {
            string sqlString;

            DataBase dataBase = new DataBase();
            DataSet myDs;
            sqlString = "SELECT LocSec.LocSecId,LTRIM(LocSec.BrPfix) + '-' + LocSec.name AS Name, "
                        + " LocSecK.NameK FROM LocSec "+ Settings.dbNoLockString +" INNER JOIN LocSecK "
                        + Settings.dbNoLockString +" ON LocSec.LocSecId = LocSecK.LocSecID AND LocSecK.Lang ='"+quoteValue(Settings.generalSetting.lang)+"' WHERE LocSec.IsLoc = 1 AND LocSec.R = 0 AND LocSec.T = 0 AND LocSecK.R = 0";

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlString);
            }

            return myDs;

        }

        /// <summary>
        /// Every live location (IsLoc = 1), with no other filter.
        /// </summary>
        public DataSet getLocations()
        {
            DataBase dataBase = new DataBase();

            string sqlString = "SELECT LocSecId,LTRIM(BrPfix) + '-' + name AS Name  FROM LocSec " + Settings.dbNoLockString 
                                + " WHERE IsLoc = 1 AND R = 0 AND T = 0";

            DataSet myDs;

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlString);
            }

            return myDs;
        }

        /// <summary>
        /// Every live record, whether it is a location or a section, because no IsLoc or IsSec
        /// filter is applied.
        /// </summary>
        public DataSet getLocationAndSections()
        {
            DataBase dataBase = new DataBase();

            string sqlString = "SELECT LocSecId, LTRIM(BrPfix) + '-' + name AS Name  FROM LocSec " + Settings.dbNoLockString 
                                + " WHERE R = 0 AND T = 0";

            DataSet myDs;

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlString);
            }

            return myDs;
        }

        /// <summary>
        /// Every live section (IsSec = 1).
        /// </summary>
        public DataSet getSections()
        {
            DataBase dataBase = new DataBase();

            string sqlString = "SELECT LocSecId,LTRIM(BRPFIX) + '-' + name AS Name  FROM LocSec " + Settings.dbNoLockString 
                                + " WHERE IsSec = 1 AND R = 0 AND T = 0";


            DataSet myDs;

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlString);
            }

            return myDs;

        }

        #endregion

        #region Location Section Queries on UserLocSec, EntryCode starts here
        
        /// <summary>
        /// getLocSecRight
        /// This method returns the List of Assigned locations with the User.
        /// </summary>
        /// <param name="filterCondiString">Filter condition appended to the query.</param>
        /// <returns>Return the Assigned child sections with the User's Location</returns>
        public DataSet getLocSecRight(string filterCondiString)
        {
            DataBase dataBase = new DataBase();

            // filterCondiString is appended as raw SQL after AND, so it must be a full condition
            // the caller has already quoted.
            string sqlSelectString = "SELECT SecId FROM LocRight " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0"
                                     + " AND " + filterCondiString;
            DataSet myDs;

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlSelectString);
            }

            return myDs;
        }
        
        /// <summary>
        /// getLocSecView
        /// This method returns the List of Viewable locations with the User.
        /// </summary>
        /// <param name="filterCondiString">Filter condition appended to the query.</param>
        /// <returns>Return the viewable child sections with the User's Location</returns>
        public DataSet getLocSecView(string filterCondiString)
        {
            DataBase dataBase = new DataBase();

            // Same as getLocSecRight but reads LocView; the condition is again taken as raw SQL.
            string sqlSelectString = "SELECT SecId FROM LocView " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0"
                                     + " AND " + filterCondiString;
            DataSet myDs;

            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
               
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlSelectString);
            }

            return myDs;

        }

        #endregion

        #region utility methods
        /// <summary>
        /// This lookup filters on R only, not T, so it can return the name of a record that other
        /// methods here exclude.
        /// </summary>
        public string getNameByID(string strLSID)
        {
            DataBase dataBase = new DataBase();
            object objectKey;                        
            string strSql = "SELECT LocSec.Name From LocSec " + Settings.dbNoLockString 
                            +" WHERE R = 0 AND locSecId ='" + quoteValue(strLSID) + "'";
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                 objectKey = dataBase.ExecuteScalar(dbConnection, CommandType.Text, strSql);
            }
            // A DBNull Name also ends up as an empty string, because DBNull's ToString is empty.
            if (objectKey != null)
            {
                return objectKey.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion

        #region getLocationByID
        
        /// <summary>
        /// Returns at most the matching live row, with the same "prefix-name" display column the
        /// list methods build.
        /// </summary>
        public DataSet getLocSecByID(string locSecID)
        {
            DataBase dataBase = new DataBase();

            string sqlString = "SELECT LocSecId, LTRIM(BrPfix) + '-' + Name AS Name  FROM LocSec " + Settings.dbNoLockString + " WHERE (R = 0) AND (T = 0)"
                                + " AND LocSecId ='" + quoteValue(locSecID) + "'";

            DataSet myDS;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                 myDS = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlString);
            }
            return myDS;
        }
        #endregion
        #region Get Bpfix by pfix txt
        /// <summary>
        /// Returns the BrPfix when a live row has exactly this prefix. The cast turns a null scalar
        /// into null, so a caller can test the result against null to learn whether the prefix is
        /// already taken.
        /// </summary>
        public  string getByPfix(string Brpfix)
        {
            DataBase dataBase = new DataBase();

            string strSql = "SELECT locSec.Brpfix from locsec "+Settings.dbNoLockString
                            +" where locsec.R=0 and locsec.T=0  and locsec.Brpfix='"+quoteValue(Brpfix)+"'";

            string temp;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                temp = (string)dataBase.ExecuteScalar(dbConnection, CommandType.Text, strSql);
            }
              return temp;
            
        }
        #endregion

        #region Get Branch HO DOI and corporate ofiice etc...
        /// <summary>
        /// Getting Entry Locations
        /// </summary>
        public DataSet getEntryLocationsByUserID(string userID)
        {
            DataBase dataBase = new DataBase();
            string strSelectString = "SELECT ";
            UserDB userDB = new UserDB();
            // A user whose entry flag is 1 gets the locations listed for them in UserLS. Any other
            // value falls back to the LocRight rows of the session's home location.
            if (userDB.getIsSelectedEntry(userID) == 1)
            {
                strSelectString = strSelectString + "UserLS.LocSecID AS EntryLocID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name"
                                 + "  FROM LocSec " + Settings.dbNoLockString + " INNER JOIN UserLS " + Settings.dbNoLockString
                                 + " ON LocSec.LocSecID = UserLS.LocSecId WHERE LocSec.R = 0 AND LocSec.T = 0  AND "
                                 + "UserLS.R = 0 AND UserLS.T = 0 AND UserLS.AppUserID ='" + quoteValue(userID) + "' AND LocSec.IsLoc = 1";
            }
            else
            {
                // This branch ignores userID and filters on Settings.userInfo.homeLocId, so the
                // list depends on who is logged in rather than on the argument.
                strSelectString = strSelectString + "LocRight.SecId As EntryLocID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name"
                                 + "  FROM LocSec  " + Settings.dbNoLockString + " INNER JOIN LocRight "
                                 + Settings.dbNoLockString + " ON LocSec.LocSecId = LocRight.SecId "
                                 + " WHERE LocSec.R = 0 AND LocSec.T = 0 AND LocRight.R = 0 "
                                 + " AND LocSec.IsLoc = 1 AND LocRight.LocSecID ='" + quoteValue(Settings.userInfo.homeLocId) + "'";
            }
            DataSet locDs;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                 locDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSelectString);
            }
            return locDs;
        }
        /// <summary>
        ///  Getting Entry Sections
        /// </summary>
        public DataSet getEntrySectionsByUserID(string userID)
        {
            DataBase dataBase = new DataBase();
            string strSelectString = "SELECT ";
            UserDB userDB = new UserDB();
            // Same choice as getEntryLocationsByUserID, but it keeps sections (IsSec = 1) and
            // names the id column EntrySecID.
            if (userDB.getIsSelectedEntry(userID) == 1)
            {
                strSelectString = strSelectString + "UserLS.LocSecID As EntrySecID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name"
                                 + "  FROM LocSec " + Settings.dbNoLockString + " INNER JOIN UserLS " + Settings.dbNoLockString
                                 + " ON LocSec.LocSecID = UserLS.LocSecId WHERE LocSec.R = 0 AND LocSec.T = 0  AND "
                                 + "UserLS.R = 0 AND UserLS.T = 0 AND UserLS.AppUserID ='" + quoteValue(userID) + "' AND LocSec.IsSec = 1";
            }
            else
            {
                // As with the location variant, this fallback reads LocRight for the session's
                // home location, not for userID.
                strSelectString = strSelectString + "LocRight.SecId As EntrySecID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name"
                                 + "  FROM LocSec  " + Settings.dbNoLockString + "  INNER JOIN LocRight  " + Settings.dbNoLockString
                                 + " ON LocSec.LocSecId = LocRight.SecId "
                                 + " WHERE LocSec.R = 0 AND LocSec.T = 0 AND LocRight.R = 0 "
                                 + " AND LocSec.IsSec = 1 AND LocRight.LocSecID ='" + quoteValue(Settings.userInfo.homeLocId) + "'";
            }

            DataSet locDS;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                locDS = dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSelectString);
            }

            return locDS;
        }
        /// <summary>
        /// Getting View Locations
        /// </summary>
        public DataSet getViewLocationsByUserID(string userID)
        {
            DataBase dataBase = new DataBase();
            string strSelectString = "SELECT ";
            UserDB userDB = new UserDB();
            // The view lists use getIsSelectedView instead of the entry flag: UserLSView for a
            // user whose flag is 1, otherwise LocView for the session's home location.
            if (userDB.getIsSelectedView(userID) == 1)
            {
                strSelectString = strSelectString + "UserLSView.LocSecID AS ViewLocID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name"
                                 + " FROM LocSec  " + Settings.dbNoLockString + "  INNER JOIN UserLSView  " + Settings.dbNoLockString
                                 + " ON LocSec.LocSecID = UserLSView.LocSecId WHERE LocSec.R = 0 AND LocSec.T = 0  AND UserLSView.R = 0 AND "
                                 + "UserLSView.T = 0 AND UserLSView.AppUserID ='" + quoteValue(userID) + "' AND LocSec.IsLoc = 1";
            }
            else
            {
                // Filters on LocView.R only; the join has no LocView.T condition.
                strSelectString = strSelectString + "LocView.SecId As ViewLocID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name"
                                 + " FROM LocSec  " + Settings.dbNoLockString + "  INNER JOIN LocView  " + Settings.dbNoLockString
                                 + " ON LocSec.LocSecId = LocView.SecId  WHERE LocSec.R = 0 AND LocSec.T = 0 AND LocView.R = 0 "
                                 + " AND LocSec.IsLoc = 1 AND LocView.LocSecID ='" + quoteValue(Settings.userInfo.homeLocId) + "'";
            }
            DataSet locDS;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                locDS = dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSelectString);
            }
            return locDS;
        }
        /// <summary>
        /// Getting View Sections
        /// </summary>
        public DataSet getViewSectionsByUserID(string userID)
        {
            DataBase dataBase = new DataBase();
            string strSelectString = "SELECT ";
            UserDB userDB = new UserDB();
            // Section counterpart of getViewLocationsByUserID, keeping rows with IsSec = 1 and
            // naming the column ViewSecID.
            if (userDB.getIsSelectedView(userID) == 1)
            {
                strSelectString = strSelectString + "UserLSView.LocSecID AS ViewSecID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name"
                                 + " FROM LocSec  " + Settings.dbNoLockString + "  INNER JOIN UserLSView  " + Settings.dbNoLockString
                                 + " ON LocSec.LocSecID = UserLSView.LocSecId WHERE LocSec.R = 0 AND LocSec.T = 0  AND UserLSView.R = 0 AND "
                                 + "UserLSView.T = 0 AND UserLSView.AppUserID ='" + quoteValue(userID) + "' AND LocSec.IsSec = 1";
            }
            else
            {
                strSelectString = strSelectString + "LocView.SecId AS ViewSecID,LTRIM(LocSec.BrPfix) + '-' + LocSec.Name AS Name"
                                 + " FROM LocSec  " + Settings.dbNoLockString + "  INNER JOIN LocView  " + Settings.dbNoLockString
                                 + " ON LocSec.LocSecId = LocView.SecId  WHERE LocSec.R = 0 AND LocSec.T = 0 AND LocView.R = 0 "
                                 + " AND LocSec.IsSec = 1 AND LocView.LocSecID ='" + quoteValue(Settings.userInfo.homeLocId) + "'";
            }
            DataSet locDS;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                locDS = dataBase.ExecuteDataset(dbConnection, CommandType.Text, strSelectString);
            }
            return locDS;



        }

        /// <summary>
        /// Unlike most lookups here, the date getters below apply no R or T filter, so any row with
        /// this id can supply the value.
        /// </summary>
        public string getBookBeginingDateByLocID(string locID)
        {
           
            string strSelectString = "SELECT  BookBeginDT FROM LocSec " + Settings.dbNoLockString 
                                     + " WHERE LocSecID ='" + quoteValue(locID) + "'";

            DataBase dataBase = new DataBase();
            object result;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                result = dataBase.ExecuteScalar(dbConnection, CommandType.Text, strSelectString);
            }

            // Convert.ToString turns both null and DBNull into an empty string, so a missing row
            // and an empty column give the same result.
            return Convert.ToString(result);
        }

        /// <summary>
        /// Same pattern as the book-begin lookup, returning YearStartDt as text, or empty when
        /// there is no value.
        /// </summary>
        public string getYearStartDate(string locID)
        {
            
            string strSelectString = "SELECT  YearStartDt FROM LocSec " + Settings.dbNoLockString 
                                     + " WHERE LocSecID ='" + quoteValue(locID) + "'";

            DataBase dataBase = new DataBase();
            object result;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                 result = dataBase.ExecuteScalar(dbConnection, CommandType.Text, strSelectString);
            }
            return Convert.ToString(result);
        }


        /// <summary>
        /// Returns YearEndDt as text, or an empty string when there is no row or the value is null.
        /// </summary>
        public string getYearEndDate(string locID)
        {
            string strSelectString = "SELECT  YearEndDt FROM LocSec " + Settings.dbNoLockString 
                                    + " WHERE LocSecID ='" + quoteValue(locID) + "'";

            DataBase dataBase = new DataBase();
            object result;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                 result = dataBase.ExecuteScalar(dbConnection, CommandType.Text, strSelectString);
            }
            return Convert.ToString(result);
        }
        /// <summary>
        /// Checks null and DBNull explicitly instead of using Convert.ToString, which gives the
        /// same empty-string result.
        /// </summary>
        public string getDayBeginDate(string locID)
        {

            string strSelectString = "SELECT DayBeginDt FROM LocSec " + Settings.dbNoLockString 
                                   + " WHERE LocSecID ='" + quoteValue(locID) + "'";

            DataBase dataBase = new DataBase();
            object result;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                 result = dataBase.ExecuteScalar(dbConnection, CommandType.Text, strSelectString);
            }
            // Any other value is returned through ToString, so its text format is whatever that
            // conversion produces for the stored type.
            if ((result != null) && (result != System.DBNull.Value))
            {
                return result.ToString();
            }
            else
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Same as getDayBeginDate, but for DayEndDt.
        /// </summary>
        public string getDayEndDt(string locID)
        {
            string strSelectString = "SELECT DayEndDt FROM LocSec " + Settings.dbNoLockString 
                                   + " WHERE LocSecID ='" + quoteValue(locID) + "'";

            DataBase dataBase = new DataBase();
             object result;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                 result = dataBase.ExecuteScalar(dbConnection, CommandType.Text, strSelectString);
            }
            if ((result != null) && (result != System.DBNull.Value))
            {
                return result.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion
        #region To write Transaction in relative location Section...

        /// <summary>
        /// Returns 1 if the user may post to strLocSecID and 0 otherwise. A user whose entry flag
        /// is 1 is checked against their own UserLS rows; any other user is checked against
        /// LocRight.
        /// </summary>
        public int isEntryLocSecRight(string strUserID, string strLocSecID)
        {
            DataBase dataBase = new DataBase();
            string strSelectString = "SELECT ";
            UserDB userDB = new UserDB();
            if (userDB.getIsSelectedEntry(strUserID) == 1)
            {
                strSelectString = strSelectString + " UserLS.LocSecID FROM UserLS " + Settings.dbNoLockString 
                                + " WHERE UserLS.R = 0 AND UserLS.T = 0 "
                                + "AND  UserLS.AppUserID ='" + quoteValue(strUserID) + "' AND UserLS.LocSecID ='" + quoteValue(strLocSecID) + "'";
            }

            else
            {
                // The fallback checks LocRight for the session's current location from
                // Settings.locationInfo, whereas getEntryLocationsByUserID uses
                // Settings.userInfo.homeLocId.
                strSelectString = strSelectString + " LocSecId FROM LocRight " + Settings.dbNoLockString 
                                + " WHERE  (R = 0) AND (T = 0) "
                                + "AND  LocRight.SecId ='" + quoteValue(strLocSecID) + "' AND LocRight.LocSecId ='" + quoteValue(Settings.locationInfo.locationID) + "'";
            }
             object objectKey;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                 objectKey = dataBase.ExecuteScalar(dbConnection, CommandType.Text, strSelectString);
            }
             // Any non-null, non-DBNull scalar counts as a grant, so only the existence of a
             // matching row matters.
             if ((objectKey != null) && (objectKey != DBNull.Value))
             {
                 return 1;
             }
             else return 0;

        }

        #endregion
        #region for getting all locs brpfix and all sections BrPfx

        /// <summary>
        /// BrPfix of every live location, ordered by prefix, with the same "prefix-name" display
        /// column.
        /// </summary>
        public DataSet getLocPfixList()
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT BrPfix, LTRIM(BrPfix) + '-' + name AS Name  FROM LocSec " + Settings.dbNoLockString 
                                + " WHERE  R= 0 AND T = 0 AND IsLoc = 1 ORDER BY BrPfix";

            DataSet myDs;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlString);
            }
             
            return myDs;

        }
        /// <summary>
        /// Section counterpart of getLocPfixList, keeping rows with IsSec = 1.
        /// </summary>
        public DataSet getSecPfixList()
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT BrPfix, LTRIM(BrPfix) + '-' + name AS Name  FROM LocSec " + Settings.dbNoLockString 
                                + " WHERE  R= 0 AND T = 0 AND IsSec = 1 ORDER BY BrPfix";

            DataSet myDs;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                 myDs = dataBase.ExecuteDataset(dbConnection, CommandType.Text, sqlString);
            }
             
            return myDs;
        }
        #endregion

        #region Utility methods

        /// <summary>
        /// Reads the Dt column of LocAcBegin for one location and account pair. Neither R nor T is
        /// filtered here.
        /// </summary>
        public string getLocAcBeginDtByAcMastIdandLocId(string strAcMastId, string strLocID)
        {
            DataBase dataBase = new DataBase();
            object objectKey;
            string strSql = "SELECT Dt FROM LocAcBegin " + Settings.dbNoLockString 
                            + " WHERE LocSecID ='" + quoteValue(strLocID) + "' and AcMastID = '" + quoteValue(strAcMastId) 
                            + "'";
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                 objectKey = dataBase.ExecuteScalar(dbConnection, CommandType.Text, strSql);
            }
            // A missing row and a null Dt both return an empty string; otherwise the value goes
            // through ToString.
            if ((objectKey != null) && (objectKey != DBNull.Value))
            {                
                return objectKey.ToString();
            }
            return string.Empty;

        }
        #endregion

        #region For getting the Loc/Sec Mail name by Locid

        /// <summary>
        /// Same as getNameByID but returns MailName. It likewise filters on R only, and a null or
        /// DBNull value gives an empty string.
        /// </summary>
        public string getMailNameByID(string strLSID)
        {
            DataBase dataBase = new DataBase();
            object objectKey;
            string strSql = "SELECT LocSec.MailName From LocSec " + Settings.dbNoLockString 
                            + " WHERE R = 0 AND locSecId ='" + quoteValue(strLSID) + "'";
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {
                 objectKey = dataBase.ExecuteScalar(dbConnection, CommandType.Text, strSql);
            }
            if (objectKey != null)
            {
                return objectKey.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion Ended


    }
}
