/*
 * Saves and reads ElementAc rows. post flags the DataSet for preparation, opens a connection and,
 * within one ReadCommitted transaction, runs TrackUpdate and then UpdateDataset before committing.
 * Any failure is rethrown as a DALException that carries the DataSet. The two readers return
 * ElementAc rows filtered by a caller-built ID list, or joined to element names.
 */
using System;
using Common;
using System.Data;

namespace DataAccess
{
	/// <summary>
	/// ElementAcDB - ElementAc Database operations
	/// </summary>
	public class ElementAcDB
	{
		/// <summary>
		/// Method used for save the transaction in Database
		/// </summary>
		/// <param name="ds">DataSet</param>
		/// <param name="entry">Transaction Type</param>
		/// <returns>Status (boolean)</returns>
		public bool post(DataSet ds,EntryEnum entry)
		{
			//Save Data in DB
			DataBase dataBase = new DataBase();

			// Declared outside the try so the finally block can dispose it even when an exception
			// escapes before Commit.
			IDbTransaction tran = null;
			try
			{
				// ExtendedProperties is a Hashtable, and adding a key that is already there
				// throws. The Contains check lets the same DataSet be posted more than once.
				if(!ds.ExtendedProperties.Contains("PrepareDSForUpdation"))
					ds.ExtendedProperties.Add("PrepareDSForUpdation",true);

				using(IDbConnection cn = dataBase.GetConnection())
				{
					tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);

					// Both calls share tran; if either throws, Commit is skipped and the
					// uncommitted transaction is disposed in finally.
					dataBase.TrackUpdate(ds,entry,tran,"ElementAc","ElementAcId");

					dataBase.UpdateDataset(ds,entry,tran,"elementac", "ElementACId");
						
					tran.Commit();

					return true;
				}
				
			}
			catch(Exception e)
			{
				throw new DALException(e.Message+" [Updatefailure]",e,ds);
			}
			finally
			{
                if (tran != null)
                    tran.Dispose();
			}
		}
    
		public void fillByAcSuperIDList(DataSet ds,string acSuperIDInList)
		{
            // acSuperIDInList is inserted verbatim inside IN( ), so it must already be a non-empty
            // comma-separated list of literals, such as 'A1','B2'.
            string strSql = "SELECT * FROM ElementAc WHERE R = 0 AND T = 0  AND AcSuperID IN(" + acSuperIDInList + ")";

			DataBase dataBase = new DataBase();			
			
			using(IDbConnection cn = dataBase.GetConnection())
			{
				dataBase.FillDataset(cn,CommandType.Text,strSql,ds,new string[] { "ElementAc" });
			}
		}

		public DataSet getElementList()
		{
            // The WHERE conditions on element drop rows that have no matching element, so despite
            // the left join the result keeps only ElementAc rows that have a live element.
            string strSql = " SELECT elementAcId, ELEMENT.ELEMENTNAME,elementAc.ElementID, ElementAC.AcSuperId,ElementAc.VoAcMAstID,elementAc.T from ElementAc left join element on ElementAc.ElementId = element.ElementId  where element.r =0 and element.t = 0 and elementac.r = 0 and elementac.t = 0 ";

			DataBase dataBase = new DataBase();
			
			using(IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn,CommandType.Text,strSql);
			}
			
		}
		
	}
}
