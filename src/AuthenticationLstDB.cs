/*
 * Reads change-log and pending-approval lists, each time building SQL text from a caller-supplied
 * condition and returning the rows as a DataSet. Every method creates its own DataBase, opens a
 * connection only for the one call inside a using block, and runs one ExecuteDataset or
 * ExecuteScalar. Nothing is shared between calls, so the methods can be called in any order. Most
 * queries keep only rows with R=0 and T=0 and sort newest first by an edt column. The condition
 * argument is pasted into the query as given, so it must be a valid SQL boolean expression over
 * the joined tables.
 */
using System.Data;

using Common;

namespace DataAccess
{
    /// <summary>
    /// Summary description for AuthenticationLstDB.
    /// </summary> 

    public class AuthenticationLstDB
    {
        public AuthenticationLstDB()
        {
        }
        #region "public funcationality"
        /// <summary>
        /// strCondi is appended after "AND", so it must be a non-empty expression; an empty string
        /// leaves a dangling AND and the query fails to parse.
        /// </summary>
        public DataSet getAuthenMastlst(string strCondi)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT LogMastId,FactTableId,edt,un,mid,MenuName,LogDesc, parentID,FormId,AuthenticationModule" +
                             " FROM  AuthenMast " + Settings.dbNoLockString + "  Where R=0 and T=0 AND " + strCondi + " ORDER BY edt DESC";

            using (IDbConnection cnDb = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cnDb, CommandType.Text, strSql);
            }
        }
        /// <summary>
        /// The inner joins keep only bills whose mid matches an active MenuItem and whose
        /// VcTypeSubId matches an active VoucherBillType. AuthenBillMast itself has no R/T filter
        /// here, so strCondi is the only filter applied to its own rows. ISNULL turns a null type
        /// name into a single space rather than null.
        /// </summary>
        public DataSet getAcAuthenMastlst(string strCondi)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT AuthenBillMast.BillmastId,AuthenBillMast.Dt,AuthenBillMast.edt," +
                            " AuthenBillMast.BillNo,AuthenBillMast.VcTypeSubId,ISNULL(VoucherBillType.Name,' ') AS VcTypeSubName," +
                            " AuthenBillMast.un, AuthenBillMast.mid,AuthenBillMast.TotCr,AuthenBillMast.UCID," +
                            " AuthenBillMast.LocId,MenuItem.MenuName,MenuItem.parentID,MenuItem.FormID," +
                            " MenuItem.AuthenticationModule FROM AuthenBillMast " + Settings.dbNoLockString + "" +
                            " INNER JOIN  MenuItem " + Settings.dbNoLockString + "" +
                            " ON AuthenBillMast.mid = MenuItem.MenuItemID AND MenuItem.T=0 AND MenuItem.R=0" +
                            " INNER JOIN VoucherBillType " + Settings.dbNoLockString + "" +
                            " ON AuthenBillMast.VcTypeSubId = VoucherBillType.VoucherbilltypeId" +
                            " AND VoucherBillType.R=0 AND VoucherBillType.T=0" +
                            " WHERE " + strCondi + " ORDER BY AuthenBillMast.edt DESC";

            using (IDbConnection cnDb = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cnDb, CommandType.Text, strSql);
            }
        }
        /// <summary>
        /// Takes no condition and returns every AuthenDet row with R=0 and T=0, unsorted, so
        /// callers must filter or match by LogMastId themselves.
        /// </summary>
        public DataSet getAuthenDetlst()
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT LogDetId,LogMastId,FactTableId,ConfigMastId,Response," +
                "Remark,Name,ErrorMessage FROM AuthenDet " + Settings.dbNoLockString + "" +
                "  Where R=0 and T=0";
            using (IDbConnection cnDb = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cnDb, CommandType.Text, strSql);
            }
        }
        /// <summary>
        /// Counts only bills that have no UCID, treating NULL and empty string alike, on top of
        /// paraCondition, which must be a non-empty expression because it is followed by AND.
        /// </summary>
        public int getTotAcAuthenMast(string paraCondition)
        {
            DataBase dataBase = new DataBase();
            object totVal;
            string strSql;
            strSql = "Select Count(BillmastId) FROM AuthenBillMast " + Settings.dbNoLockString + "" +
                      "  WHERE " + paraCondition + " AND (UCID IS NULL OR UCID ='')";

            using (IDbConnection cnDb = dataBase.GetConnection())
            {
                totVal = dataBase.ExecuteScalar(cnDb, CommandType.Text, strSql);
            }
            // COUNT returns a number even when no rows match, so 0 normally comes back through
            // int.Parse; the fallback covers a null from the scalar call.
            if (totVal != null)
                return int.Parse(totVal.ToString());
            return 0;
        }
        /// <summary>
        /// The MenuItem join uses FactMid rather than mid, so menu details describe the entry the
        /// undo rule points at. UndoRule rows are filtered only by strCondi.
        /// </summary>
        public DataSet getUndoRulelst(string strCondi)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT UndoRule.FactID,UndoRule.edt,UndoRule.mid,UndoRule.Reason," +
                "UndoRule.FactMid,UndoRule.UN,UndoRule.xmlDS," +
                "MenuItem.MenuName,MenuItem.parentID,MenuItem.FormID," +
                "MenuItem.AuthenticationModule " +
                 " FROM UndoRule " + Settings.dbNoLockString + "" +
                 " INNER JOIN  MenuItem " + Settings.dbNoLockString + "" +
                 " ON UndoRule.FactMid = MenuItem.MenuItemID AND MenuItem.T=0 AND MenuItem.R=0 " +
                 " WHERE " + strCondi + " ORDER BY UndoRule.edt DESC";

            using (IDbConnection cnDb = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cnDb, CommandType.Text, strSql);
            }
        }
        #endregion

        #region "For ACSub,AllMast,PartyMast"

        /// <summary>
        /// Joins AcSub on both the id and TNo, so a log row only appears when its transaction
        /// number matches the account row's. The result is sorted by the account's edt, not the
        /// log's.
        /// </summary>
        public DataSet getAuthenMastlstByAcSuperId(string strCondi)
        {
            DataBase dataBase = new DataBase();

            string strSql = " select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName," +
            " AcSub.AcParentId, AcSub.Account, AcSub.Name, AcSub.Pname, AcSub.vcno as ShortNo,AuthenMast.edt," +
                "AuthenMast.un," +
                "AuthenMast.mid," +
                "AuthenMast.MenuName," +
                "AuthenMast.LogDesc," +
                "AuthenMast.parentID," +
                "AuthenMast.FormId from AuthenMast  "
              + Settings.dbNoLockString +

            " inner join AcSub" +
            " on AcSub.AcMastId=AuthenMast.FactTableId and AuthenMast.TNo = AcSub.TNo " +
            " where AcSub.R=0 and AcSub.T=0 and AuthenMast.R=0 and AuthenMast.T=0 and "
            + strCondi + " ORDER BY AcSub.edt DESC";

            using (IDbConnection cnDb = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cnDb, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// Returns log rows that match no AcSub, PartyMast or AllMast row, using left joins
        /// followed by IS NULL tests. AcSub's R/T filter sits in the join clause, so a log row
        /// whose only match is an inactive AcSub still qualifies. PartyMast and AllMast have no
        /// such filter, so any match there, active or not, removes the row. The AcSub columns in
        /// the result are therefore always null. This query does not insert dbNoLockString.
        /// </summary>
        public DataSet getAuthenMastlstForOtherMaster(string strCondi)
        {
            DataBase dataBase = new DataBase();
            string strSql = " select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName," +
                            " AcSub.AcParentId, AcSub.Account, AcSub.Name, AcSub.Pname, " +
                            " AcSub.vcno as ShortNo," +
                            " AuthenMast.edt,AuthenMast.un," +
                            "AuthenMast.mid, " +
                            "AuthenMast.MenuName, " +
                            "AuthenMast.LogDesc, " +
                            "AuthenMast.parentID, " +
                            "AuthenMast.FormId " +
                            " from AuthenMast " +
        " left join AcSub" +
        " on AcSub.AcMastId=AuthenMast.FactTableId and AuthenMast.TNo = AcSub.TNo " +
        " and AcSub.R=0 and AcSub.T=0 " +
        " left join PartyMast" +
        " on PartyMast.PartyMastId=AuthenMast.FactTableId and AuthenMast.TNo = PartyMast.TNo " +
        " left join AllMast" +
        " on AllMast.AllMastId=AuthenMast.FactTableId and AuthenMast.TNo = AllMast.TNo " +
        " where AuthenMast.R=0 and AuthenMast.T=0 and AcSub.AcMastId is null " +
         " and PartyMast.PartyMastId is null " +
         " and allmastid is null and "
        + strCondi + " ORDER BY AuthenMast.edt DESC";

            using (IDbConnection cnDb = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cnDb, CommandType.Text, strSql);
            }
        }
        /// <summary>
        /// Inner join on id and TNo limits output to active AllMast entries, sorted by AllMast.edt.
        /// </summary>
        public DataSet getAuthenMastlstForAllMaster(string strCondi)
        {
            DataBase dataBase = new DataBase();
            string strSql = " select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName," +
                            " AllMast.Name, AllMast.Pname, " +
                            " AuthenMast.edt,AuthenMast.un," +
                            "AuthenMast.mid, " +
                            "AuthenMast.MenuName, " +
                            "AuthenMast.LogDesc, " +
                            "AuthenMast.parentID, " +
                            "AuthenMast.FormId " +
                            " from AuthenMast " +

    " inner join AllMast" +
    " on AllMast.AllMastId=AuthenMast.FactTableId and AuthenMast.TNo = AllMast.TNo " +
    " where AllMast.R=0 and AllMast.T=0 and AuthenMast.R=0 and AuthenMast.T=0 and "
    + strCondi + " ORDER BY AllMast.edt DESC ";

            using (IDbConnection cnDb = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cnDb, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// PartyNo is returned twice, once under its own name and once as ShortNo, which gives the
        /// same ShortNo column the AcSub-based lists expose.
        /// </summary>
        public DataSet getAuthenMastlstForPartyMaster(string strCondi)
        {
            DataBase dataBase = new DataBase();

            string strSql = " select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName," +
             "Partymast.PartyNo, Partymast.Name, " +
             " Partymast.PartyNo as ShortNo," +
             " AuthenMast.edt,AuthenMast.un," +
            "AuthenMast.mid, " +
            "AuthenMast.MenuName," +
            "AuthenMast.LogDesc," +
            "AuthenMast.parentID," +
            "AuthenMast.FormId " +
             " from AuthenMast" +
        " inner join PartyMast" +
        " on PartyMast.PartyMastId=AuthenMast.FactTableId and AuthenMast.TNo = PartyMast.TNo " +
        " where AuthenMast.R=0 and AuthenMast.T=0 and PartyMast.R=0 and PartyMast.T=0 and "
    + strCondi + " ORDER BY AuthenMast.edt DESC ";

            using (IDbConnection cnDb = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cnDb, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// Same join, filters and ordering as getAuthenMastlstByAcSuperId, but without
        /// dbNoLockString after AuthenMast.
        /// </summary>
        public DataSet getAuthenMastlstForOtherSubMaster(string strCondi)
        {
            DataBase dataBase = new DataBase();

            string strSql = " select AuthenMast.LogMastId, AuthenMast.FactTableId, AuthenMast.MenuName," +
            " AcSub.AcParentId, AcSub.Account, AcSub.Name, AcSub.Pname, AcSub.vcno as ShortNo," +
            " AuthenMast.edt,AuthenMast.un," +
                "AuthenMast.mid," +
                "AuthenMast.MenuName," +
                "AuthenMast.LogDesc," +
                "AuthenMast.parentID," +
                "AuthenMast.FormId from AuthenMast " +
        " inner join AcSub" +
        " on AcSub.AcMastId=AuthenMast.FactTableId and AuthenMast.TNo = AcSub.TNo " +
        " where AcSub.R=0 and AcSub.T=0 and AuthenMast.R=0 and AuthenMast.T=0 and "
        + strCondi + " ORDER BY AcSub.edt DESC ";

            using (IDbConnection cnDb = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cnDb, CommandType.Text, strSql);
            }
        }
        #endregion
    }
}
