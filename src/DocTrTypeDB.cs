/*
 * Reads rows of the DocTrType table through the shared DataBase helper. Each method opens its own
 * connection in a using block, so the connection is disposed as soon as the result is returned.
 * Methods return either a whole DataSet or a single scalar turned into a string. Any value placed
 * inside a quoted SQL literal first passes through escapeSql.
 */
using System;
using System.Data;

using Common;
using System.Data.SqlClient;

namespace DataAccess
{
    
    /// <summary>
	/// DocTrTypeDB.
	/// </summary>
	public class DocTrTypeDB
	{
		
        public DataSet getByDocEntityIDCondiString(string entityIDString)
        {

            DataBase dataBase = new DataBase();
            // The caller's fragment follows a trailing AND with no parentheses around it, so it
            // must be a complete boolean expression and cannot be empty.
            string strSql="SELECT DocTrTypeID, Name, Pfix FROM DocTrType WHERE R = 0 AND T = 0 AND Type = 2  AND " + entityIDString; 
            using(IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn,CommandType.Text,strSql);
            }
		}

        public DataSet getByCondi(string StrCondi)
        {
            DataBase dataBase = new DataBase();
            // Same shape as the method above but without the Type = 2 filter, so the caller's
            // condition alone narrows the R = 0, T = 0 rows.
            string strSql = "SELECT DocTrTypeID, Name, Pfix FROM DocTrType WHERE R = 0 AND T = 0 AND " + StrCondi;
            using(IDbConnection cn = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(cn,CommandType.Text,strSql);
            }
         }

        public string getNoID(string docTrTypeId)
        {
            DataBase dataBase = new DataBase();

            string strSql = "SELECT NomastId FROM DocTrType WHERE DocTrType.R = 0 AND DocTrType.DocTrTypeId='" + escapeSql(docTrTypeId) + "'";
            
            using (IDbConnection cn = dataBase.GetConnection())
            {
                object noMastId = dataBase.ExecuteScalar(cn, CommandType.Text, strSql);
                // A null from ExecuteScalar means no row matched and maps to an empty string; a
                // database NULL also yields an empty string, because DBNull.ToString returns one.
                if (noMastId != null)
                    return noMastId.ToString();

                return string.Empty;
            }

        }

        public DataSet getByID(string docTrTypeId)
		{
			DataBase dataBase = new DataBase();

            // Unlike the other queries this one applies no R or T filter and returns every column
            // of the matching row.
            string strSql = "SELECT DocTrType.* from DocTrType where DocTrtype.DocTrTypeId ='" + escapeSql(docTrTypeId) + "'";

			using(IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn,CommandType.Text,strSql);
			}

		}

        private static string escapeSql(string value)
        {
            // Doubles each single quote so the value fits inside a '...' literal, for example it's
            // becomes it''s. Null stays null and then concatenates as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }
	}

}
