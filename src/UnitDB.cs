/*
 * Maintains Unit records. post stamps a transaction number on new entries and prepares the
 * DataSet. In one ReadCommitted transaction it then tracks the change, renames dependent units on
 * updates, sets the log description from UnitName and writes the Unit table before committing. The
 * other methods are reads, each on its own connection. They place Settings.dbNoLockString after
 * the table name and escape values that go into quoted literals.
 */
using System;
using System.Data;
using Common;


namespace DataAccess
{
	/// <summary>
	/// Summary description for Unit.
	/// </summary>
	public class UnitDB
	{
		public UnitDB()
		{
		 
		}

		/// <summary>
		/// Save transaction in database
		/// </summary>
		///<param name="ds">dataset</param>
		///<param name="entry">transaction type</param>
		///<returns>status(boolean)</returns>
		public bool post(UnitDS ds, EntryEnum entry)
		{
			DataBase dataBase = new DataBase();
			IDbTransaction tran = null;

			try
			{

				// Only new entries are stamped, and this happens before prepareDsForUpdation, so
				// preparation already sees the new TNO.
				if(entry == EntryEnum.New)
				{
					//replace trno with transaction number
					this.replanceTranNo(ds);
				}

				dataBase.prepareDsForUpdation(ds,"Unit",entry);
				
				using(IDbConnection cn = dataBase.GetConnection())
				{
					// tran lives outside the try so finally can dispose it whether Commit ran or
					// an exception escaped.
					tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);

					dataBase.TrackUpdate(ds,entry,tran,"Unit","UnitId");

                    // This runs before UpdateDataset writes the Unit row, because
                    // chainUpdateUnitName reads the stored old name to know what text to replace.
                    if (entry == EntryEnum.Update)
                    {
                        chainUpdateUnitName(ds, tran,dataBase);
                    }

                    // The first LogMast row's LogDesc gets the unit's name; both tables must have
                    // a row at index 0.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Unit"].Rows[0]["UnitName"];

					dataBase.UpdateDataset(ds,entry,tran,"Unit","UnitId");
						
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

		public void fillByID(UnitDS ds, string unitId)
		{
			DataBase dataBase = new DataBase();
			
			using(IDbConnection cn = dataBase.GetConnection())
			{
				dataBase.FillDatasetByID(ds,cn,"unitId",unitId);
			}
		}

		/// <summary>
		/// replace trno with transaction number
		/// </summary>
		/// <param name="ds">dataset</param>
		private void replanceTranNo(UnitDS ds)
		{
			string tranNo = TranDB.getTranNo();

			DataRow row = ds.Tables["Unit"].Rows[0];

			// Needs at least one Unit row; the number comes from TranDB.getTranNo.
			row["TNO"] = tranNo;
		}

        private void chainUpdateUnitName(UnitDS ds, IDbTransaction tran,DataBase dataBase)
        {
            // The cascade runs only when UnittypeId is exactly "#S1"; any other type leaves
            // dependent units untouched.
            if (ds.Tables["Unit"].Rows[0]["UnittypeId"].ToString() == "#S1")
            {
                string unitId = ds.Tables["Unit"].Rows[0]["UnitId"].ToString();
                string newUName = ds.Tables["Unit"].Rows[0]["UnitName"].ToString().Trim();
                // getNameByUnitId uses its own connection outside tran and returns an empty string
                // when no row matches.
                string oldUName = getNameByUnitId(unitId).Trim();

                // Finds live units whose ConvUnitId or StockUnitId points at this unit, reading
                // through the open transaction.
                string sqlStrID = "SELECT Unit.* FROM Unit " + Settings.dbNoLockString + "  WHERE Unit.T = 0 AND Unit.R =0 AND (Unit.ConvUnitId = '" + escapeSql(unitId) + "' OR Unit.StockUnitId = '" + escapeSql(unitId) + "')";

                DataSet retDS = dataBase.ExecuteDataset(tran, CommandType.Text, sqlStrID);

                if (retDS.Tables[0].Rows.Count != 0)
                {
                    for (int i = 0; i < retDS.Tables[0].Rows.Count; i++)
                    {
                        string uName = retDS.Tables[0].Rows[i]["UnitName"].ToString().Trim();
                        // Every occurrence is replaced. For example, with old name Kg, new name
                        // Kilo and a dependent named Box 10 Kg, the result is Box 10 Kilo. If
                        // oldUName is empty, String.Replace throws ArgumentException, which post
                        // rethrows as a DALException.
                        string repUName = uName.Replace(oldUName, newUName);
                        // The UPDATE matches on the old full name rather than UnitId, so every
                        // live unit with that exact name is renamed, including any that retDS did
                        // not return.
                        string strSql = "UPDATE Unit SET Unit.Unitname = '" + escapeSql(repUName) + "' WHERE Unit.UnitName = '" + escapeSql(uName) + "' AND Unit.T = 0 AND Unit.R = 0";
                        dataBase.ExecuteDataset(tran, CommandType.Text, strSql);
                    }
                }
            }
        }

        public DataSet getUnit()
		{
			// "1=1" is always true, so the overload then applies only the R and T filters.
			return getUnit("1=1");

		}

		public DataSet getUnit(string strCondi)
		{
			DataBase dataBase = new DataBase();
			
			// Replacing an empty or null condition with "1=1" keeps the WHERE clause valid after
			// its trailing AND.
			if(strCondi == string.Empty || strCondi == null)
			{
				strCondi = "1=1";
			}
			string strSql = "SELECT unit.unitid,unit.unitname FROM Unit " + Settings.dbNoLockString + "  where unit.R=0 and unit.T=0 and "+strCondi +" ORDER BY Unit.UnitName";

			using(IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn,CommandType.Text,strSql);
			}
		}
		/// <summary>
		/// Looks the unit up by name among rows with R = 0, returning the first unitId or an empty
		/// string when none matches.
		/// </summary>
		public string getByName(string unitname)
		{
			DataBase dataBase = new DataBase();
			
			string strSql = "SELECT unit.unitId FROM unit  " + Settings.dbNoLockString + " WHERE unit.R=0 and unit.unitName='"+escapeSql(unitname)+"'";

			using(IDbConnection cn = dataBase.GetConnection())
			{
				object obj = dataBase.ExecuteScalar(cn,CommandType.Text,strSql);
				if(obj != null)
					return obj.ToString();

				return string.Empty;
			}
		}


		/// <summary>
		/// Used by chainUpdateUnitName to read the stored name before the update is written.
		/// </summary>
		public string getNameByUnitId(string unitID)
		{
			DataBase dataBase = new DataBase();
			
			string strSql = "SELECT unit.unitName FROM unit " + Settings.dbNoLockString + "  WHERE unit.R=0 and unit.unitid='"+escapeSql(unitID)+"'";

			using(IDbConnection cn = dataBase.GetConnection())
			{
				object obj = dataBase.ExecuteScalar(cn,CommandType.Text,strSql);
				if(obj != null)
					return obj.ToString();

				return string.Empty;
			}
		}

		public DataSet getListByUnitId(string unitID)
		{
			DataBase dataBase = new DataBase();
			
			string strSql;
            // Returns conversion details (ConvQty, ConvUnitId, StockUnitId) for one unit
            // regardless of T.
            strSql = " SELECT Unit.UnitId, Unit.UnitTypeId, Unit.ConvQty, Unit.ConvUnitId, Unit.StockUnitId FROM Unit  " + Settings.dbNoLockString + " WHERE (Unit.R = 0) AND Unit.UnitId ='" + escapeSql(unitID) + "'";
			using(IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn,CommandType.Text,strSql);
			}
		}

		public DataSet getUnitList()
		{
			DataBase dataBase = new DataBase();
			
			string strSql;

			strSql = "SELECT Unit.UnitId, Unit.UnitName FROM Unit  " + Settings.dbNoLockString + " WHERE  Unit.R = 0 AND Unit.T = 0 ";
			using(IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn,CommandType.Text,strSql);
			}
		}

		/// <summary>
		/// get UnitList By Condition
		/// </summary>
		/// <returns>dataset</returns>
		public DataSet getUnitListByCondi(string condition)
		{
			DataBase dataBase = new DataBase();
			string strSql;
			// Unlike getUnit, the condition is not defaulted, so an empty string leaves the
			// statement with a dangling AND.
			strSql = "SELECT Unit.UnitId, Unit.UnitName,T FROM Unit  " + Settings.dbNoLockString + " WHERE  Unit.R = 0 AND " + condition + " ORDER BY Unit.UnitName";
			using(IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn,CommandType.Text,strSql);
			}
		}
		
		public DataSet getSimpleUnit()
		{
			DataBase dataBase = new DataBase();
			
			// Lists only the live units whose unittypeid is "#S1".
			string strSql = "SELECT unit.unitid,unit.unitname FROM unit  " + Settings.dbNoLockString + " where unit.unittypeid='#S1' and unit.R=0 and unit.T=0";
			using(IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn,CommandType.Text,strSql);
			}
		}

		public DataSet getCompUnitListbySimpID(string simpUnitId)
		{
			DataBase dataBase = new DataBase();
			
			string strSql;
			// UNION ALL joins every "#S1" unit with the units converting to simpUnitId, and keeps
			// duplicates. ORDER BY 3 sorts the combined rows by the third column, ConvQty.
			strSql = " SELECT unit.unitid,unit.unitname,unit.ConvQty FROM unit  " + Settings.dbNoLockString + " where unit.unittypeid='#S1' and unit.R=0 and unit.T=0  UNION ALL SELECT unit.UnitId,unit.unitname,unit.ConvQty FROM unit where unit.Convunitid='"+escapeSql(simpUnitId)+"' and  unit.R=0 and unit.T=0  ORDER BY 3 ";

			using(IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn,CommandType.Text,strSql);
			}
		}

		public DataSet getByConvUnitId(string unitId)
		{
			DataBase db = new DataBase();

			// Returns the unit itself together with every live unit whose ConvUnitId points to it.
			string strSql = "SELECT unit.unitid,unit.unitname FROM unit " + Settings.dbNoLockString + "  where unit.R=0 and unit.T=0 AND (Unit.ConvUnitId ='" +escapeSql(unitId) + "' OR Unit.UnitId = '"+escapeSql(unitId)+"')";
			
			using(IDbConnection cn = db.GetConnection())
			{
				return db.ExecuteDataset(cn,CommandType.Text,strSql);
			}
			
		}

		public decimal getConvQtyByUnitId(string unitID)
		{
			DataBase dataBase = new DataBase();
			
			string strSql = "SELECT  Unit.ConvQty FROM Unit  " + Settings.dbNoLockString + " WHERE (Unit.R = 0) AND (Unit.T = 0) AND Unit.UnitId = '" + escapeSql(unitID) + "'";
            
			using(IDbConnection cn = dataBase.GetConnection())
			{
				object obj = dataBase.ExecuteScalar(cn,CommandType.Text,strSql);
				// A missing row returns 0. A database NULL becomes an empty string, which
				// decimal.Parse rejects with FormatException; parsing follows the current culture.
				if(obj != null)
					return decimal.Parse(obj.ToString());

				return 0;
			}
		}
		
		public DataSet getentityproperty(string itUnitId)
		{
			DataBase dataBase = new DataBase();
			string strSql;
            // This queries ItUnit rather than Unit, keyed by ItUnitId, and returns the item and
            // unit ids.
            strSql = "SELECT ItUnit.ItMastId, ItUnit.UnitId FROM ItUnit  " + Settings.dbNoLockString + " WHERE (ItUnit.R = 0) AND ItUnit.ItUnitId='" + escapeSql(itUnitId) + "'";
			using(IDbConnection cn = dataBase.GetConnection())
			{
				return dataBase.ExecuteDataset(cn,CommandType.Text,strSql);
			}
		}

		private static string escapeSql(string value)
		{
			// Doubles single quotes for quoted literals; null stays null.
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
