/*
 * Reads stock balances for items by running aggregate SQL over the current-item, day-item and item
 * reference detail tables. Every method appends a caller-supplied WHERE fragment verbatim and
 * creates a new DataBase for its single call. Each connection is disposed before the method
 * returns. The scalar methods turn a DBNull result into 0 and otherwise parse the value as
 * decimal. The location-wise method returns its grouped rows as a DataSet.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Common;

namespace DataAccess
{
    public class ITStockDB
    {
        /// <summary>
        /// Get the current stock of the Item for Quantity "Mrp Item" only.
        /// </summary>
        /// <param name="filterCondiString">Condition String</param>
        /// <returns></returns>
        public decimal getCurrentItStock(string filterCondiString)
        {
            // filterCondiString goes after WHERE unchanged, so it must be a complete boolean
            // expression over Trig_CurItem columns; Settings.dbNoLockString sits between the table
            // name and WHERE.
            string qry = "SELECT SUM(PhyBalQty) AS PhyBalQty " +
                         "FROM Trig_CurItem " + Settings.dbNoLockString;
            qry = qry + " WHERE " + filterCondiString;
            object qryResult;

            DataBase dataBase = new DataBase();
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                qryResult = dataBase.ExecuteScalar(myCon, CommandType.Text, qry);
            }
            // SUM over no matching rows yields NULL; a DBNull result is reported as 0 stock, and
            // any other value is parsed through its string form.
            if (qryResult != System.DBNull.Value)
            {
                return decimal.Parse(qryResult.ToString());
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Get the current stock of the Item for Quantity "Mrp Item" only.
        /// </summary>
        /// <param name="filterCondiString">Condition String without Location</param>
        /// <returns></returns>
        public DataSet getCurrentItStockLocWise(string filterCondiString)
        {
            // The INNER JOIN keeps only locations with a LocSec row where R = 0, and grouping
            // gives one row per location, e.g. rows (L1, 4), (L1, 6), (L2, 3) become (L1, 10) and
            // (L2, 3). The filter is applied after the join, so it may name columns of either
            // table.
            string qry = "SELECT Trig_CurItem.LocId, SUM(Trig_CurItem.PhyBalQty) AS PhyBalQty " +
                         ", LocSec.name AS LocName " +
                         " FROM Trig_CurItem " + Settings.dbNoLockString +
                         " INNER JOIN " +
                         " LocSec ON Trig_CurItem.LocId = LocSec.LocSecId AND LocSec.R = 0 " +

                         " WHERE " + filterCondiString +
                         " GROUP BY Trig_CurItem.LocId,LocSec.name";

            DataBase dataBase = new DataBase();
            DataSet myDataSet;

            using (IDbConnection myCon = dataBase.GetConnection())
            {
                // The DataSet is filled before the using block closes the connection and stays
                // readable afterwards.
                myDataSet = dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
            return myDataSet;
        }


        /// <summary>
        /// Apply itrefdet.phypurchqt-itrefdet.physalesqty for Total Current Stock.
        /// </summary>
        /// <param name="filterCondiString">Filter String</param>
        /// <returns></returns>
        public decimal getItStock(string filterCondiString)
        {
            // Subtracts per row before summing, so a row where either quantity is NULL drops out
            // entirely. The caller's filter is ANDed after the fixed R = 0 AND T = 0 guard.
            // Example: rows (10, 4) and (5, 0) give 11.
            string qry = "SELECT SUM(PHYPURCHQTY-PHYSALESQTY) AS PHYQTY FROM ITREFDET " +
                         " WHERE R=0 AND T=0 AND " + filterCondiString;

            object qryResult;
            DataBase dataBase = new DataBase();
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                qryResult = dataBase.ExecuteScalar(myCon, CommandType.Text, qry);
            }
            if (qryResult != System.DBNull.Value)
            {
                return decimal.Parse(qryResult.ToString());
            }
            else
            {
                return 0; 
            }

        }


        public decimal getItAcStock(string filterString)
        {
            // Sums each column first and then subtracts, so NULLs are skipped per column: rows
            // (10, 4) and (5, NULL) give 11 here, where the SUM(a - b) form in getItStock gives 6.
            // If either sum is NULL, the result is NULL and 0 is returned.
            string qry = "SELECT SUM(PurchQty)-SUM(SalesQty) As BalQty " +
                         "FROM Trig_DayItem " + Settings.dbNoLockString +
                         " WHERE " + filterString;

            object qryResult;
            DataBase dataBase = new DataBase();
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                qryResult = dataBase.ExecuteScalar(myCon, CommandType.Text, qry);
            }
            if (qryResult != System.DBNull.Value)
            {
                return decimal.Parse(qryResult.ToString());
            }
            else
            {
                return 0; 
            }
            
        }

        /// <summary>
        /// For Grn Nett Stock(Store) Report
        /// </summary>
        /// <param name="filterString"></param>
        /// <returns></returns>
        public decimal getItAcStockWithBatch(string filterString)
        {
            // Same sum-then-subtract balance as getItAcStock, but read from Itrefdet rows with R =
            // 0 and T = 0.
            string qry = "SELECT SUM(PurchQty)-SUM(SalesQty) As BalQty FROM Itrefdet "+ Settings.dbNoLockString 
                            +" WHERE R=0 AND T=0 AND " + filterString;

            object qryResult;
            DataBase dataBase = new DataBase();
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                qryResult = dataBase.ExecuteScalar(myCon, CommandType.Text, qry);
            }
            if (qryResult != System.DBNull.Value)
            {
                return decimal.Parse(qryResult.ToString());
            }
            else
            {
                return 0; 
            }
            
        }

        public decimal getItPhStock(string filterString)
        {
            // Uses PhyPurchQty and PhySalesQty from Trig_DayItem with the same sum-then-subtract
            // rule as getItAcStock.
            string qry = "SELECT SUM(PhyPurchQty)-SUM(PhySalesQty) As BalQty " +
                         "FROM Trig_DayItem " + Settings.dbNoLockString +
                         " WHERE " + filterString;

            object qryResult;
            DataBase dataBase = new DataBase();
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                qryResult = dataBase.ExecuteScalar(myCon, CommandType.Text, qry);
            }
            if (qryResult != System.DBNull.Value)
            {
                return decimal.Parse(qryResult.ToString());
            }
            else
            {
                return 0;
            }

        }

        /// <summary>
        /// For Grn Gross Stock(Store) Report
        /// </summary>
        /// <param name="filterString">Filter String</param>
        /// <returns></returns>
        public decimal getItPhStockWithBatch(string filterString)
        {
            // Reads the same columns as getItStock, but sums each column before subtracting and
            // adds Settings.dbNoLockString.
            string qry = "SELECT SUM(phyPurchQty)-SUM(PhySalesQty) As BalQty FROM Itrefdet " + Settings.dbNoLockString
                            +" WHERE R=0 AND T=0 AND " + filterString;

            object qryResult;
            DataBase dataBase = new DataBase();
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                qryResult = dataBase.ExecuteScalar(myCon, CommandType.Text, qry);
            }
            if (qryResult != System.DBNull.Value)
            {
                return decimal.Parse(qryResult.ToString());
            }
            else
            {
                return 0; 
            }

        }

    }
}
