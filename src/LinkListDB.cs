/*
 * Lists the accounts linked to one sub-account, with their balances. For each account with
 * vouchers against that sub-account, it returns the closing balance up to the to-date and the
 * credit and debit totals for the period, location and section. It also returns an opening balance
 * worked back from those figures. Every value is quoted into a single query, and the connection is
 * closed once the data set is filled.
 */
using System;
using System.Data;
using Common;  

namespace DataAccess
{


	/// <summary>
	/// Summary description for LinkListDB.
	/// </summary>
	public class LinkListDB
	{
		public DataSet getLinkedListByAcMastID(string strAcMastId,string strFDt,string strTDt,string strYrStartDt,string strLocID, string strSecID)
		{
			// OpBal is ClBal - Cr + Dr, with nulls taken as 0; for example ClBal 500 with period
			// Cr 200 and Dr 50 gives 350. ClBal counts credits minus debits over all vouchers up
			// to the to-date. The left join keeps accounts with no activity in the period.
			// Accounts with no Account row flagged linksub = 1 show as 'xxx', and the HAVING
			// clause drops them.
			string mySqlText=" Select isnull(account.Account,'xxx') as Account ,Outersql.*,ISNULL(ClBal,0)-ISNULL(Cr,0)+ISNULL(Dr,0)"
				            +" as OpBal  from " 
				            +" (select Distinct(Voucher.AcMAstID)as AcMastId,"
				            +" sum(voucher.Cr)-sum(voucher.Dr) as ClBal  ,innerquery.Cr,InnerQuery.Dr from Voucher" //20060928
				            +" Left Join  \n" 
				            +" ( select acmast.AcMAstID, sum(voucher.Cr) as Cr,Sum(Voucher.Dr) as DR from acmast  "
				            +" inner join Voucher on Voucher.AcMastId= AcMast.AcMastId  "
				            +" where voucher.AcMastId <> Voucher.AcHeadId and voucher.r = 0 and voucher.t = 0 and "
				            +" voucher.acsubid ='"+escapeSql(strAcMastId)+"' and Voucher.Dt >='"+escapeSql(strFDt)+"'"
				            +" and Voucher.Dt <= '"+escapeSql(strTDt)+"' " 
				            +" and voucher.LocID = '"+escapeSql(strLocID)+"'"
				            +" and Voucher.SecId ='"+escapeSql(strSecID)+"' " 
				            +" group by acmast.AcMastId ) as InnerQuery "            
				            +" on Voucher.Acmastid = innerquery.acMastId Where Voucher.AcSubID = '"+escapeSql(strAcMastId)+"'" 
				            +" and voucher.Dt<='"+escapeSql(strTDt)+"' and Voucher.T= 0 and Voucher.R = 0"			            
				            +"	group by voucher.AcMastID,innerquery.Cr,InnerQuery.Dr" //20060928
				            +" ) as OuterSql " 
				            +" left join Account on Outersql.AcMastId = account.AcmastId and Account.linksub = 1 " 
                            +" group by account,Outersql.acmastid,clbal,Outersql.Cr,Outersql.DR " 
                            + " having Account <>'xxx'"
                            +"	";

			DataBase dataBase = new DataBase();
			DataSet outerDs;
            using (IDbConnection dbConnection = dataBase.GetConnection())
            {               
                outerDs=dataBase.ExecuteDataset(dbConnection,CommandType.Text,mySqlText);
            }
            return outerDs;
		}

		/// <summary>
		/// doubles the quotes of a value placed inside a quoted sql literal
		/// </summary>
		private static string escapeSql(string value)
		{
			return value == null ? string.Empty : value.Replace("'", "''");
		}
	}
}
