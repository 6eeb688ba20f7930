/*
 * Reads ConfigMast, ConfigSub and UserConfig rows into DataSets, saves edited DataSets back and
 * stamps SMSMast rows. The ConfigMast reads add a filter that keeps rows whose SoftwareIdList
 * holds the running software id or is NULL. post and postConfigSub each save in one ReadCommitted
 * transaction. post first prepares the DataSet with the entry date and records tracking with the
 * user, location and active company values from Settings.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;
using Common.Model;

namespace DataAccess
{
    public class UserConfigDB
    {

        public UserConfigDB()
        {

        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public bool post(DataSet userConfigDS, EntryEnum entry)
        {
            try
            {
                DataBase objData = new DataBase();
                // The entry date comes from the helper, and the fourth argument is passed empty.
                objData.prepareDsForUpdation(userConfigDS, entry, objData.GetEntrydt(), string.Empty);

                using (IDbConnection objConnection = objData.GetConnection())
                {
                    IDbTransaction objTran = objConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                    objData.TrackUpdate(userConfigDS, entry, objTran, "ConfigMast",
                       Settings.userInfo.userId, "#B39", Settings.locationInfo.locationID, Settings.companyInfo.ActivePHID);
                    objData.UpdateDataset(userConfigDS, entry, objTran);
                    objTran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown wrapped, with the DataSet attached.
                throw new DALException("Updataion failure", ex, userConfigDS);
            }
        }

        public void fillConfigMast(DataSet ds, string parentID)
        {
            DataBase objData = new DataBase();
            string strCondi = string.Empty;
            #region Software CONDI
           
                // A comma is put in front of the stored list so the first id also matches the
                // delimited pattern. For example, with id 7, ",4,7," matches '%,7,%'. A list with
                // no trailing comma, such as "4,7", would not match 7. Because the pattern is
                // delimited, id 1 never matches 11.
                strCondi = " AND (',' + SoftwareIdList LIKE '%," + Settings.softwareInfo.softwareId + ",%' OR SoftwareIdList IS NULL)";
            
            #endregion
            using (IDbConnection objConnection = objData.GetConnection())
            {
                objData.FillDataset(objConnection, CommandType.Text,
                    "Select * from ConfigMast where R=0 and T=0 and ParentId='" + EscapeSql(parentID) + "' " + strCondi + " Order By ConfigNo",
                    ds, "ConfigMast");
            }
        }
        public void fillConfigMastALL(DataSet ds, string filterString)
        {
            DataBase objData = new DataBase();

            // The same software filter, joined after filterString, which must be a non-empty SQL
            // expression.
            string strCondiForSftwreId = " (',' + SoftwareIdList LIKE '%," + Settings.softwareInfo.softwareId + ",%' OR SoftwareIdList IS NULL)";
            using (IDbConnection objConnection = objData.GetConnection())
            {
                objData.FillDataset(objConnection, CommandType.Text,
                    "Select * from ConfigMast where configmast.R=0 and configmast.T=0 and " + filterString + " AND " + strCondiForSftwreId + " Order By ConfigNo",
                    ds, "ConfigMast");
            }
        }
        public void fillUserConfigByID(DataSet ds, string configMastID)
        {
            DataBase objData = new DataBase();
            using (IDbConnection objConnection = objData.GetConnection())
            {
                // Rows are returned in edt order.
                objData.FillDataset(objConnection, CommandType.Text,
                    "Select * from UserConfig where R=0 and T=0 and ConfigMastID='" + EscapeSql(configMastID) + "' Order By edt ",
                    ds, "UserConfig");
                return;
            }
        }

        public void fillConfigMast(DataSet ds)
        {
            DataBase objData = new DataBase();
            string strCondi = string.Empty;
            #region Software CONDI
           
                strCondi = " AND (',' + SoftwareIdList LIKE '%," + Settings.softwareInfo.softwareId + ",%' OR SoftwareIdList IS NULL)";
            
            #endregion
            using (IDbConnection objConnection = objData.GetConnection())
            {
                // Only TYPE = 2 rows, newest CDT first.
                objData.FillDataset(objConnection, CommandType.Text,
                    "Select * from ConfigMast where R=0 and T=0 AND TYPE = 2 " + strCondi + " Order By CDT DESC",
                    ds, "ConfigMast");
                return;
            }
        }

        public DataSet getUserConfigByConfigMastID(string configMastID)
        {
            // Returns the value columns of every active UserConfig row for one ConfigMast.
            string strSql = "SELECT UserConfigId, AcMastID, NumValue,  CharValue, DtValue," +
                             " AcActID, AcSuperID, ConfigKindFieldName, ConfigKindFieldValue, CharSubValue " +
                             " FROM UserConfig " +
                  "  WHERE R = 0 AND T = 0 AND ConfigMastId ='" + EscapeSql(configMastID) + "'";

            DataSet ds;
            DataBase objData = new DataBase();
            using (IDbConnection objConnection = objData.GetConnection())
            {
                ds = objData.ExecuteDataset(objConnection, CommandType.Text, strSql);
            }
            return ds;
        }

        public void fillConfigSub(DataSet ds, string configMastID)
        {
            // Rows come back in PRINTORDER.
            string strSql = "SELECT * FROM ConfigSub WHERE R = 0 AND T = 0 AND ConfigmastID = '" + EscapeSql(configMastID) + "' ORDER BY PRINTORDER";
            DataBase objData = new DataBase();
            using (IDbConnection objConnection = objData.GetConnection())
            {
                objData.FillDataset(objConnection, CommandType.Text, strSql, ds, "ConfigSub");

            }
        }

        /// <summary>
        /// No prepare call is made here. Instead the PrepareDSForUpdation flag is added only when
        /// missing, because ExtendedProperties.Add throws on a duplicate key.
        /// </summary>
        public bool postConfigSub(DataSet ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            IDbTransaction objTram = null;
            try
            {
                if (!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
                {
                    ds.ExtendedProperties.Add("PrepareDSForUpdation", true);
                }
                using (IDbConnection objConnection = db.GetConnection())
                {
                    objTram = objConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                    db.UpdateDataset(ds, entry, objTram, "ConfigSub", "ConfigSubId");
                    objTram.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The transaction is disposed whether the commit ran or an exception was thrown.
                if (objTram != null) objTram.Dispose();
            }
        }
        public void setSMSMailLastEdtTNo(string strNewTNo, string strCondi)
        {
            try
            {
                DataBase objData = new DataBase();
                // Sets InnerLEDt to the database server's current time and InnerLTNo to the new
                // number on every matching SMSMast row. strCondi is appended raw, and only R = 0
                // is checked.
                string sqlCmd = "Update SMSMast Set InnerLEDt=getdate(), InnerLTNo='" + EscapeSql(strNewTNo) + "' where SMSMast.R=0 and " + strCondi;
                using (IDbConnection objConnection = objData.GetConnection())
                {
                    IDbTransaction objTran = objConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                    objData.ExecuteNonQuery(objTran, CommandType.Text, sqlCmd);
                    objTran.Commit();
                }
            }
            catch (Exception ex)
            {
                // The wrapper carries no DataSet because this update does not use one.
                throw new DALException("Updataion failure", ex, null);
            }
        }
    }
}
