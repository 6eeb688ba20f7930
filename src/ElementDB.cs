/*
 * Looks up rows of the Element table and the ElementAc mappings between elements and accounts.
 * Each method builds SQL text, opens its own connection and returns either a DataSet or one scalar
 * value. Single quotes in quoted values are doubled by EscapeSql, while condition and filter
 * strings are inserted as given. getElementAccount and getAcElementListByVoAcmastID widen their
 * lookup when the first query finds nothing.
 */
using System;
using System.Data;
using Common.Model;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Summary description for ElementDB.
    /// </summary>
    public class ElementDB
    {
        /// <summary>
        /// Get the list of elements
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataSet getElementList(String condition)
        {

            // condition must be a complete boolean SQL expression; elements come highest
            // ElementOrd first.
            String strSql = "SELECT ElementID,ElementName,ElementOrd " +
                " FROM Element " + Common.Settings.dbNoLockString +
                " WHERE R = 0 AND T = 0 AND " + condition +
                " Order by  ElementOrd DESC";

            DataBase dataBase = new DataBase();

            using (IDbConnection connection = dataBase.GetConnection())
                return dataBase.ExecuteDataset(connection, CommandType.Text, strSql);
        }
		public DataSet getAcElementList(String acmastID, String elementID, String elementFilterString)
		{
			// IsExclude is computed per element by the database function getIsElementexclude,
			// named with the Settings.dbFuncPfix prefix.
			String strSql = " SELECT ElementID,ElementType,ElementOrd, ElementName ," +
				Settings.dbFuncPfix + "getIsElementexclude('" + EscapeSql(acmastID) + "',ElementID) AS IsExclude " +
				" FROM Element " + Settings.dbNoLockString +
                " WHERE " + elementFilterString + " AND R = 0 AND T = 0 ";

			// A null elementID returns every element matching the filter; otherwise only rows with
			// that ID.
			if(elementID != null)
				strSql = strSql + " AND ElementID ='" + EscapeSql(elementID) + "'";

            strSql = strSql + " Order by  ElementOrd DESC";

			DataBase dataBase = new DataBase();
			using(IDbConnection connection = dataBase.GetConnection())
				return dataBase.ExecuteDataset(connection, CommandType.Text, strSql);
		}
		/// <summary>
		/// Tries ElementAc rows for the account itself, then for its AcActId, then for its
		/// AcSuperID, stopping at the first non-null result. For example, with no direct row but a
		/// row for its AcActId, that row's VoAcmastID is returned.
		/// </summary>
		public String getElementAccount(String acmastID, String elementID)
		{
			String strSql;
			Object obj;

			strSql = "SELECT VoAcmastID FROM ElementAc " + Settings.dbNoLockString +
				" WHERE R = 0 AND T = 0 AND  ElementID ='" + EscapeSql(elementID) + "'";

			DataBase dataBase = new DataBase();

			using(IDbConnection connection = dataBase.GetConnection())
			{
				obj = dataBase.ExecuteScalar(connection, CommandType.Text, 
					strSql + " AND AcMastID ='" + EscapeSql(acmastID) + "'");
				if(obj == null)
				{
					AccountDB acd = new AccountDB();
					String acactid = acd.getAcActIdByID(acmastID);
					if(acactid != null && acactid != string.Empty)
					{
						obj = dataBase.ExecuteScalar(connection, CommandType.Text, 
							strSql + " AND AcActId ='" + EscapeSql(acactid) + "'");
					}
					if(obj == null)
					{
						string acsuperid = acd.getAcSuperIDByID(acmastID);
						// The third level is tried only when the first two gave null; an empty or
						// null id skips its query.
						if(acsuperid != null && acsuperid != string.Empty)
						{
							obj = dataBase.ExecuteScalar(connection, CommandType.Text,
								strSql + " AND AcSuperID ='" + EscapeSql(acsuperid) + "'");
						}
					}
				}
			}
			if(obj != null)
				return obj.ToString();
			// An empty string means no mapping was found at any level.
			return string.Empty;
		}
		public DataSet getAcElementListByVoAcmastID(String acmastID)
		{
			String strSql;

			strSql = "SELECT Element.ElementID, Element.ElementName FROM Element " + Settings.dbNoLockString +
				" INNER JOIN ElementAc " + Settings.dbNoLockString + " ON Element.ElementID = ElementAc.ElementID" +
				" WHERE Element.R = 0 AND Element.T = 0 AND ElementAc.R = 0 AND ElementAc.T = 0";
			DataBase dataBase = new DataBase();

			DataSet dataSet;

			using(IDbConnection connection = dataBase.GetConnection())
			{
				dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, 
					strSql + " AND ElementAc.VoAcMastID ='" + EscapeSql(acmastID) + "'");

				// With no mapped element, the list falls back to the element row with ID
				// '#OTHER-CH'.
				if(dataSet.Tables[0].Rows.Count == 0)
				{
					strSql = "SELECT ElementID, ElementName FROM Element " +
						"WHERE R = 0 AND T = 0 " + " AND ElementID = '#OTHER-CH'";

					dataSet = dataBase.ExecuteDataset(connection, CommandType.Text, strSql );
				}
			}
			return dataSet;
		}
		public String getElementType(String elementID)
		{
			String strSql;
			Object obj;
			strSql = "SELECT ElementType FROM Element " + Settings.dbNoLockString +
				" WHERE ElementID = '" + EscapeSql(elementID) + "' AND R = 0 AND T = 0";
			DataBase dataBase = new DataBase();

			using(IDbConnection connection = dataBase.GetConnection())
				obj = dataBase.ExecuteScalar(connection, CommandType.Text, strSql );

			// Convert.ToString turns a null or DBNull result into an empty string, so a missing
			// element yields "".
			return Convert.ToString(obj);
		}
		
		/// <summary>
		/// Get the order of Element
		/// </summary>
		/// <param name="elementID"></param>
		/// <returns></returns>
		public int getElementOrd(String elementID)
		{
			string sql = "SELECT ElementOrd FROM Element " + Settings.dbNoLockString +
				" WHERE ElementID = '" + EscapeSql(elementID) + "' AND R = 0 AND T = 0";
			DataBase dataBase = new DataBase();

            Object obj;
			using(IDbConnection connection = dataBase.GetConnection())
				obj = dataBase.ExecuteScalar(connection, CommandType.Text, sql );

			// A missing element returns 0, the same as a stored order of 0; int.Parse throws on
			// non-integer text.
			if(obj != null)
				return int.Parse(obj.ToString());
			return 0;
		}

		private static string EscapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
    }
}
