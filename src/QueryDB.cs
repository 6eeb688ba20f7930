/*
 * Reads stored query definitions from GQMast. getQryMastList lists the entries for one
 * GQRptMastID. The four get...ByID methods each fetch one text column for a GQMastID and return an
 * empty string when there is nothing to read. Every method opens and disposes its own connection
 * and escapes the key before quoting it.
 */
using System;
using System.Data;

namespace DataAccess
{
	/// <summary>
	/// Summary description for Grid Query.
	/// </summary>
	public class QueryDB
	{
		public QueryDB()
		{
		}
		public DataSet getQryMastList(string reportType)
		{
			DataBase dataBase = new DataBase();
			DataSet ds;
			// Rows are limited to R = 0 and T = 0 and matched on GQRptMastID; the result holds the
			// id, report id and QueryFilename.
			string ps="SELECT GQMastID,GQRptMastID,QueryFilename FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQRptMastID='"+escapeSql(reportType)+"'";
			using(IDbConnection cn = dataBase.GetConnection())
			{
				ds=dataBase.ExecuteDataset(cn,CommandType.Text,ps);
				return ds;
			}
		}

		public string getQryStrByID(string mastID)
		{
			DataBase dataBase = new DataBase();
			string strQuery;
			
			// ExecuteScalar returns the first column of the first row, so only QQueryString is
			// read and GQMastID in the select list is ignored.
			string ps="SELECT QQueryString,GQMastID FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQMastID='"+escapeSql(mastID)+"'";

			using(IDbConnection cn = dataBase.GetConnection())
			{
				object obj = dataBase.ExecuteScalar(cn,CommandType.Text,ps);
				// A missing row (null) and a database NULL both give an empty string. Any other
				// value is cast directly, so a non-string column type would throw
				// InvalidCastException.
				if(obj==null || obj == System.DBNull.Value)
					strQuery = string.Empty;
				else
					strQuery=(string)obj;
				
				return strQuery;
			}

		}
		public string getCryQryStrByID(string mastID)
		{
			DataBase dataBase = new DataBase();
			string strQuery;
			
			// Same lookup as getQryStrByID, but it reads CrQueryString.
			string ps="SELECT CrQueryString,GQMastID FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQMastID='"+escapeSql(mastID)+"'";

			using(IDbConnection cn = dataBase.GetConnection())
			{
				object obj = dataBase.ExecuteScalar(cn,CommandType.Text,ps);
				if(obj==null || obj == System.DBNull.Value)
					strQuery = string.Empty;
				else
					strQuery=(string)obj;
				
				return strQuery;
			}

		}


		public string getOrderStrByID(string mastID)
		{
			DataBase dataBase = new DataBase();
			string strOrder;
			
			// Same pattern; QOrderString is the first column, so it is the value returned.
			string ps="SELECT QOrderString,GQMastID FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQMastID='"+escapeSql(mastID)+"'";

			using(IDbConnection cn = dataBase.GetConnection())
			{
				object obj = dataBase.ExecuteScalar(cn,CommandType.Text,ps);
				if(obj==null || obj == System.DBNull.Value)
					strOrder = string.Empty;
				else
					strOrder=(string)obj;
				
				return strOrder;
			}

		}
		public string getCryOrderStrByID(string mastID)
		{
			DataBase dataBase = new DataBase();
			string strOrder;
			
			// Same pattern again, returning CrOrderString.
			string ps="SELECT CrOrderString,GQMastID FROM GQMast where GQMast.R=0 and GQMast.T=0 and GQMast.GQMastID='"+escapeSql(mastID)+"'";

			using(IDbConnection cn = dataBase.GetConnection())
			{
				object obj = dataBase.ExecuteScalar(cn,CommandType.Text,ps);
				if(obj==null || obj == System.DBNull.Value)
					strOrder = string.Empty;
				else
					strOrder=(string)obj;
				
				return strOrder;
			}

		}

		/// <summary>
		/// Doubles single quotes for use inside a quoted literal; null passes through unchanged.
		/// </summary>
		private static string escapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

	}

}
