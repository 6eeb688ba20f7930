/*
 * Reads the Fname of the Source row with R and T at 0; "as string" gives null for a null or DBNull
 * result or any non-string value.
 */
using System;
using System.Data;

namespace DataAccess
{
	
	public class SourceDB
	{
		public SourceDB()
		{
		}

        public string getFname(string sourceId)
        {
            DataBase dataBase = new DataBase();
            string command = "SELECT Source.Fname FROM Source WHERE (Source.R = 0) AND (Source.T = 0) AND SourceId ='" + (sourceId ?? string.Empty).Replace("'", "''") + "'";
            string fname;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                fname = dataBase.ExecuteScalar(conn, CommandType.Text, command) as string;
            }
            return fname;
        }
	}
}
