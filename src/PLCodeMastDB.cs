/*
 * Saves and reads PLCodeMast rows, which are grouped by PLEntityId and split by TYPE. Rows of TYPE
 * 1 are returned by the parent and entity lists, and rows of type 2 by the code, NameK and salute
 * reads. post checks inside its transaction that no other live row already uses the name, then
 * tracks and updates the dataset. getPLCodeList serves lists from a static DataSet of type 2 rows
 * that is loaded on first use and never reloaded by this class, so later saves do not appear in it
 * for the life of the process. Other reads query the table directly, several with
 * Settings.dbNoLockString after the table name.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
    public class PLCodeMastDB
    {
        /// <summary>
        /// Cache for getPLCodeList, shared by every instance. It is null until the first call to
        /// that method.
        /// </summary>
        private static DataSet plCodeDS;

        public PLCodeMastDB()
        {
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted literal. Null returns null.
        /// </summary>
        private static string sqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region Add/Update PLCodeMast
        /// <summary>
        /// Returns true after commit. A duplicate name throws an Exception with message DUPLICATE
        /// NAME, and the catch rethrows each failure without wrapping it.
        /// </summary>
        public bool post(PlCodeMastDS plCodeMastDS, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;

            try
            {
                dataBase.prepareDsForUpdation(plCodeMastDS, "Plcodemast", entry);
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // The name check reads through tran and runs before anything is tracked or
                    // written. On failure the throw skips Commit, and finally disposes the
                    // transaction.
                    if (validatePlcodeName(plCodeMastDS.Tables["Plcodemast"].Rows[0], entry, tran, dataBase))
                    {
                        dataBase.TrackUpdate(plCodeMastDS, entry, tran, "Plcodemast", "PlcodemastId");
                        // Copies the first row's PlcodeName into the first LogMast row. Both
                        // tables need a row.
                        plCodeMastDS.Tables["LogMast"].Rows[0]["LogDesc"] = plCodeMastDS.Tables["Plcodemast"].Rows[0]["PlcodeName"];
                        dataBase.UpdateDataset(plCodeMastDS, entry, tran, "Plcodemast", "PlcodemastId");
                        tran.Commit();
                    }
                    else
                    {
                        throw new Exception("DUPLICATE NAME");
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and failure alike. Disposing a transaction that was never
                // committed rolls back its work.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }
        #endregion Add/Update PLCodeMast

        #region fillbyid
        /// <summary>
        /// Loads the dataset for one row through FillDatasetByID, using PlcodeMastId as the key
        /// column name.
        /// </summary>
        public void fillByID(PlCodeMastDS plCodeMastDS, string plcodemastId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(plCodeMastDS, conn, "PlcodeMastId", plcodemastId);
            }
        }
        #endregion fillbyi

        #region Validation
        /// <summary>
        /// Fails only when a non-empty name already belongs to a live row that is not the one being
        /// saved. Any match fails a New entry, while an edit passes when the match is its own id.
        /// Editing P1 named Cash passes if Cash belongs to P1 and fails if it belongs to P2. An
        /// empty name is never checked.
        /// </summary>
        private bool validatePlcodeName(DataRow myPlcodeMastRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            bool validmsg = true;
            if (myPlcodeMastRow["PlcodeName"].ToString() != string.Empty)
            {
                string existingTransPLCodemastID = getPlcodeMastIDByPlcodeName(myPlcodeMastRow["PlcodeName"].ToString(), tran, dataBase);
                if ((existingTransPLCodemastID != null) && (existingTransPLCodemastID != string.Empty))
                {
                    if (entry == EntryEnum.New)
                    {
                        validmsg = false;
                    }
                    else if (existingTransPLCodemastID != myPlcodeMastRow["PlcodemastId"].ToString())
                    {
                        validmsg = false;
                    }
                }
            }
            return validmsg;
        }
        #endregion

        /// <summary>
        /// Runs on the transaction's connection, so it works inside post's transaction. A null
        /// scalar returns null, and when the name appears twice only the first id comes back.
        /// </summary>
        private string getPlcodeMastIDByPlcodeName(string plcodename, IDbTransaction tran, DataBase dataBase)
        {
            string sqlString = "SELECT PlcodemastId FROM Plcodemast " + Settings.dbNoLockString + " WHERE R = 0 AND Plcodename ='" + sqlText(plcodename) + "'";
            return (string)dataBase.ExecuteScalar(tran, CommandType.Text, sqlString);
        }

        #region getentityproperty
        /// <summary>
        /// Returns every column of the one row with R = 0 and the given id, read with the no-lock
        /// setting.
        /// </summary>
        public DataSet getentityproperty(string plCodeMastId)
        {
            string sqlString;
            DataSet ds;
            DataBase dataBase;

            sqlString = "SELECT PlCodeMast.* " +
                "FROM PlCodeMast " + Settings.dbNoLockString +
                " WHERE PlCodeMast.R = 0  AND PlCodeMast.PlCodeMastId = '" + sqlText(plCodeMastId) + "'";


            dataBase = new DataBase();

            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }
        #endregion getentityproperty

        /// <summary>
        /// Returns the name, or string.Empty for a null scalar. A DBNull name also yields empty
        /// text, because DBNull.ToString returns an empty string.
        /// </summary>
        public string getPlCodeNameByID(string plCodeMastID)
        {
            DataBase dataBase = new DataBase();
            string sql = "SELECT PlcodeMast.PlCodeName From PlCodemast  " + Settings.dbNoLockString + " where PlcodeMast.R=0 and PlcodeMast.PlcodeMastId='" + sqlText(plCodeMastID) + "'";
            object obj;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(conn, CommandType.Text, sql);
            }
            if (obj != null)
            {
                return obj.ToString();
            }
            return string.Empty;

        }

        #region getPlCodeParent
        /// <summary>
        /// Returns the id and name of TYPE 1 rows with R and T zero for one PLEntityId.
        /// </summary>
        public DataSet getPlParentListByPlEntityID(string plEntityID)
        {
            string sqlString;
            DataSet ds;
            DataBase dataBase;

            sqlString = "SELECT PLCodeMastId, PLCodeName FROM PLCodeMast " +
                "WHERE R= 0 AND T = 0 AND TYPE = 1 AND  PLEntityId = '" + sqlText(plEntityID) + "'";

            dataBase = new DataBase();

            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }
        #endregion getPlCodeParent

        #region getPLEntityList
        /// <summary>
        /// Applies the same TYPE 1 filter as the parent list, plus the caller's raw predicate,
        /// which must not be empty. Rows are sorted by PLCodeName.
        /// </summary>
        public DataSet getPLEntityList(string filterCondition)
        {
            string sqlString;
            DataSet ds;
            DataBase dataBase;
            sqlString = "SELECT PLCodeMastId, PLCodeName, PLParentId, PLEntityId, IsAllow, type " +
                " FROM PLCodeMast WHERE R= 0 AND T = 0 AND TYPE = 1 AND " + filterCondition + " ORDER BY PLCodeName";

            dataBase = new DataBase();

            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }
        #endregion getPLEntityList

        #region getPLCodeMastListByCondi
        /// <summary>
        /// Has no TYPE or T filter, so T is returned for the caller to inspect. filterCondiString
        /// must be a non-empty SQL predicate.
        /// </summary>
        public DataSet getPLCodeMastListByCondi(string filterCondiString)
        {
            string sqlString;
            DataSet ds;
            DataBase dataBase;
            sqlString = "SELECT PLCodeMastId, PLCodeName, PLParentId, IntCode, StrCode, DecValue, PLEntityId, remark,T " +
                " FROM  PLCodeMast WHERE R= 0 AND " + filterCondiString + " ORDER BY PLCodeName";

            dataBase = new DataBase();

            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }
        #endregion getPLCodeMastListByCondi

        #region getPLCodeList
        /// <summary>
        /// strCondi is a DataTable.Select filter evaluated in memory, not SQL, and an empty string
        /// selects every cached row. strIntCodeOrStrCode names the cached column to copy, such as
        /// IntCode or StrCode, and an unknown name throws. Each call builds a fresh one-table
        /// DataSet named PLCode, so callers can change it without touching the cache.
        /// </summary>
        public DataSet getPLCodeList(string strCondi, string strIntCodeOrStrCode)
        {
            // Only the first call reaches the database; once plCodeDS is set, later calls read the
            // cache.
            if (plCodeDS == null)
            {
                plCodeDS = populatePLCodeDS();
            }
            DataSet dsNew = new DataSet();
            DataTable dtNew = new DataTable("PLCode");
            // The column is typed object, so it can take values from either an integer or a text
            // code column.
            dtNew.Columns.Add(strIntCodeOrStrCode, typeof(object));
            dtNew.Columns.Add("PLCodeName", typeof(string));
            foreach (DataRow dRow in plCodeDS.Tables[0].Select(strCondi))
            {
                dtNew.Rows.Add(new object[] { dRow[strIntCodeOrStrCode], dRow["PLCodeName"] });
            }
            dsNew.Tables.Add(dtNew);
            return dsNew;
        }
        #endregion getPLCodeList

        #region populatePLCodeDS
        /// <summary>
        /// Loads type 2 rows with R and T zero, ordered by name. Returning from inside the using
        /// block still yields a usable DataSet, because a DataSet keeps its rows after the
        /// connection closes.
        /// </summary>
        private DataSet populatePLCodeDS()
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT PLCodeMast.PLCodeMastId,PLCodeMast.PLCodeName,PLCodeMast.PLParentId, " +
                "PLCodeMast.IntCode,PLCodeMast.StrCode, PLCodeMast.DecValue, PLCodeMast.PLEntityId,PLCodeMast.PLCode " +
                " FROM  PLCodeMast " + Settings.dbNoLockString + " WHERE (PLCodeMast.R = 0) AND (PLCodeMast.T = 0) AND PLCodeMast.type = 2 ORDER BY PLCodeName";

            using (IDbConnection conn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
        }
        #endregion populatePLCodeDS

        #region getNameKByCondi
        /// <summary>
        /// Returns NameK of the first matching type 2 row with R = 0, or string.Empty for a null or
        /// DBNull scalar. T is not tested, and paraCondiString must be a non-empty predicate.
        /// </summary>
        public string getNameKByCondi(string paraCondiString)
        {
            string sqlString = "SELECT PlcodeMast.NameK from PlCodeMAst  " + Settings.dbNoLockString + " where plcodeMast.Type = 2 AND PlCodeMast.R=0  AND " + paraCondiString;

            DataBase dataBase = new DataBase();
            object obj;
            string strNameK = string.Empty;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(conn, CommandType.Text, sqlString);
            }
            if (obj == null || obj == DBNull.Value)
            {
                strNameK = string.Empty;
            }
            else
            {
                strNameK = obj.ToString();
            }

            return strNameK;
        }
        #endregion getNameKByCondi

        /// <summary>
        /// Returns name and strCode for live type 2 rows whose PLEntityId is #SALUTE. The caller's
        /// predicate narrows them, and they are sorted by name.
        /// </summary>
        public DataSet getSaluteByPLGrpCode(string strCondi)
        {
            DataBase dataBase = new DataBase();
            string sqlString = "SELECT PLCodeMast.PLCodeName,PLCodeMast.strCode  FROM  PLCodeMast " + Settings.dbNoLockString + " WHERE (PLCodeMast.R = 0) AND (PLCodeMast.T = 0) AND PLCodeMast.type = 2  AND PLCodeMast.PLEntityId='#SALUTE' AND " + strCondi + " Order by PLCodeMast.PLCodeName";

            DataSet ds;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, sqlString);
            }
            return ds;
        }
    }
}
