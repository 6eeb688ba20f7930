/*
 * Supplies the data behind a query builder: field lists from the GetGQField stored procedure and
 * GQOperator rows. It also returns saved condition and sort lines from GQDet and GQOrderDet for a
 * query file and report type, and the result of caller-supplied SQL text. Each method opens its
 * own connection, fills a DataSet and returns it after the connection is disposed. The empty
 * DataSet created first is replaced by the query result.
 */
using Common;
using System;
using System.Data;
using System.Data.Common;

namespace DataAccess
{
	/// <summary>
	/// Summary description for DACommand.
	/// </summary>
	public class DACommand
	{
		public DACommand()
		{
		}

		public DataSet DSField(string ReportId)
		{
			DataBase dtb = new DataBase();
			DataSet dsFromDB = new DataSet();
			using(IDbConnection dbConnection=dtb.GetConnection())
			{
				DbCommand dbCommand = dtb.getStoredProcCommand("GetGQField");
				dbCommand.CommandType = CommandType.StoredProcedure;
				dtb.addInParameter(dbCommand,"@ReportId",System.Data.DbType.String,ReportId);
				dsFromDB=dtb.ExecuteDataset(dbConnection,dbCommand);
			}
			return dsFromDB;
		}
		/// <summary>
		/// Runs QueryString exactly as given, as SQL text. DSReport does the same. Both return
		/// whatever tables the statement produces.
		/// </summary>
		public DataSet DSType(string QueryString)
		{
			DataBase dtb = new DataBase();


			DataSet dsFromDB = new DataSet();
			using(IDbConnection dbConnection = dtb.GetConnection() )
			{
				dsFromDB = dtb.ExecuteDataset(dbConnection, CommandType.Text, QueryString);
			}

			return dsFromDB;
		}

		public DataSet DSOperator()
		{
			DataBase dtb = new DataBase ();
			
			
			DataSet dsFromDB = new DataSet ();
			using (IDbConnection dbConnection = dtb.GetConnection ())
			{
				// Returns the id, symbol and name of each GQOperator row with R and T both zero.
				dsFromDB = dtb.ExecuteDataset (dbConnection, CommandType.Text, "Select GQOperatorId,OperatorSymbol,OperatorName from GQOperator where GQOperator.R=0 and GQOperator.T=0");
			}
			
			return dsFromDB;
		}

		public DataSet DSOperatorForId()
		{
			DataBase dtb = new DataBase ();
			
			
			DataSet dsFromDB = new DataSet ();
			using (IDbConnection dbConnection = dtb.GetConnection ())
			{
				// Same as DSOperator, but limited to the ids '#Opt1' and '#Opt2'.
				dsFromDB = dtb.ExecuteDataset (dbConnection, CommandType.Text, "Select GQOperatorId,OperatorSymbol,OperatorName from GQOperator where GQOperator.R=0 and GQOperator.T=0 and (GQOperatorID='#Opt1' or GQOperatorID='#Opt2')  ");
			}
			
			return dsFromDB;
		}

		public DataSet DSReport(string QueryString)
		{
			DataBase dtb = new DataBase ();
			
			
			DataSet dsFromDB = new DataSet ();
			
			using (IDbConnection dbConnection = dtb.GetConnection ())
			{
				dsFromDB = dtb.ExecuteDataset (dbConnection, CommandType.Text, QueryString);
			}
			return dsFromDB;
		}
		//For Getting the values for QueryConstruct
		public DataSet DSQuery(string QueryFilename,string reportType)
		{
			DataBase dtb = new DataBase ();
			
			
			DataSet dsFromDB = new DataSet ();
			using (IDbConnection dbConnection = dtb.GetConnection ())
			{
				// The join keeps only GQMast rows with T and R zero that match the file name and
				// report type, and only GQDet rows with T and R zero. Quotes in both arguments are
				// doubled and null becomes empty. Lines come back in ascending SlNo order.
				dsFromDB = dtb.ExecuteDataset (dbConnection, CommandType.Text, "Select GQDetID,QJoin,QOpenBracket,QFields,QOperator,Qvalue,QCloseBracket from GQDet INNER JOIN GQMast ON GQMast.GQMastID=GQDet.GQMastID and GQMast.T=0 and GQMast.R=0 where GQMast.Queryfilename='"+(QueryFilename ?? string.Empty).Replace("'", "''")+"' and GQMast.GQRptMastID='"+(reportType ?? string.Empty).Replace("'", "''")+"'  and GQDet.R=0 and GQDet.T=0 order by GQDet.SlNo ASC ");
			}
			return dsFromDB;
		}
		//For Getting the values for OrderConstruct
		public DataSet DSOrder(string QueryFilename,string reportType)
		{
			DataBase dtb = new DataBase ();
			
			
			DataSet dsFromDB = new DataSet ();
			using (IDbConnection dbConnection = dtb.GetConnection ())
			{
				// Filters the same way as DSQuery, but over GQOrderDet. There is no ORDER BY, so
				// row order is left to the database.
				dsFromDB = dtb.ExecuteDataset (dbConnection, CommandType.Text, "Select GQOrderDetID,GQFields,GQOrderBy from GQOrderDet INNER JOIN GQMast ON GQMast.GQMastID=GQOrderDet.GQMastID and GQMast.T=0 and GQMast.R=0 where GQMast.Queryfilename='"+(QueryFilename ?? string.Empty).Replace("'", "''")+"' and GQMast.GQRptMastID='"+(reportType ?? string.Empty).Replace("'", "''")+"'  and GQOrderDet.R=0 and GQOrderDet.T=0");
			}
			return dsFromDB;
		}

	}
}
