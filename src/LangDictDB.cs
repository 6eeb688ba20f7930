/*
 * Saves and looks up dictionary entries that map an English word to a word in a configured
 * language. post checks the first LangDict row for a duplicate English word in the same language.
 * It then prepares, tracks and writes the DataSet inside one read-committed transaction,
 * committing only after all three steps return. Lookups read single values by English word, and
 * translation uses the language from Settings.generalSetting.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;

namespace DataAccess
{
    public class LangDictDB
    {
        public bool post(LangDictDS langDictDS, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;

            try
            {
                using (IDbConnection mycon = dataBase.GetConnection())
                {
                    tran = mycon.BeginTransaction(IsolationLevel.ReadCommitted);
                    // The duplicate check runs on the same transaction before anything is written,
                    // so a duplicate throws before Commit; only row 0 is checked.
                    if (!validateEngWord(langDictDS.Tables["LangDict"].Rows[0], entry, tran, dataBase))
                    {
                        throw new Exception("DUPLICATE : THIS ENGLISH WORD ALREADY FOUND");
                    }

                    // These three DataBase calls run in this order on the same transaction, keyed
                    // by LangDictId; if any throws, Commit is skipped.
                    dataBase.prepareDsForUpdation(langDictDS, "LangDict", entry);
                    dataBase.TrackUpdate(langDictDS, entry, tran, "LangDict", "LangDictId");
                    dataBase.UpdateDataset(langDictDS, entry, tran, "LangDict", "LangDictId");
                    tran.Commit();
                    return true;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Disposed in finally whether or not Commit ran, so a failed post leaves nothing
                // committed by this method.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }

        /// <summary>
        /// Fills langDictDS with the row whose LangDictId matches, on a connection disposed right
        /// after.
        /// </summary>
        public void fillByID(LangDictDS langDictDS, string langDictId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection mycon = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(langDictDS, mycon, "LangDictId", langDictId);
            }
        }

        public string getWordByEnglisth(string englishWord)
        {
            // Returns the translation for the current language setting; a null result gives an
            // empty string.
            string qry = "SELECT LangWord FROM LangDict " + Settings.dbNoLockString
                            + " WHERE R = 0 AND T = 0 AND EngWord ='" + escapeQuotes(englishWord) + "' AND Lang ='" + Settings.generalSetting.lang + "'";

            object objVal=null;
            DataBase dataBase = new DataBase();
            IDbConnection mycon = dataBase.GetConnection();
            try
            {
                objVal = dataBase.ExecuteScalar(mycon, System.Data.CommandType.Text, qry);
            }
            finally
            {
                if (mycon != null)
                {
                    mycon.Dispose();
                }
            }
            if (objVal != null)
                return objVal.ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// An empty EngWord always passes. For a new entry, any existing id for the same word and
        /// language counts as a duplicate. For an edit, it is a duplicate only when the found id
        /// differs from the row's own, e.g. re-saving entry X whose word maps to X passes.
        /// </summary>
        private bool validateEngWord(DataRow myLangDictRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            bool isValid = true;

            if (myLangDictRow["EngWord"].ToString() != string.Empty)
            {
                string langDictId = getLangDictIdByEngWord(myLangDictRow["EngWord"].ToString(), myLangDictRow["Lang"].ToString(), tran, dataBase);
                if (langDictId != null && langDictId != string.Empty)
                {
                    if (entry == EntryEnum.New)// for save
                    {
                        isValid = false;
                    }
                    else // for edit
                    {
                        if (langDictId != myLangDictRow["LangDictId"].ToString())
                        {
                            isValid = false;
                        }
                    }
                }
            }
            return isValid;
        }

        private string getLangDictIdByEngWord(string engWord, string lang, IDbTransaction tran, DataBase dataBase)
        {
            // Unlike getWordByEnglisth, this lookup has no R or T filter. lang is passed as
            // parameter @p0 while engWord is inlined after escaping, and the query runs on the
            // caller's transaction.
            string qry = "SELECT LangDictId FROM LangDict " + Settings.dbNoLockString + " WHERE  EngWord ='" + escapeQuotes(engWord) + "' AND Lang = @p0";
            return (String)dataBase.ExecuteScalar(null, tran, qry, lang);
        }

        private static string escapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
