/*
 * Loads pipe item classification masters (product, dimension, size, gauge, make) and pipe lengths
 * for selection lists. The ByCondi methods read one master table and keep rows with R = 0 and T =
 * 0. They splice the caller's condition and sort strings in verbatim, so both must be non-empty
 * SQL fragments. The dimension, size, gauge and make tree methods join their master to ItMast and
 * group by master fields plus the item's classification ids. That grouping gives each combination
 * that occurs among items. Each method opens its own connection, which is disposed as the DataSet
 * is returned.
 */
#region using...
using System;
using System.Data.SqlClient;
using System.Data;
#endregion

namespace DataAccess
{
    public class ItemClassDB
    {
        public ItemClassDB()
        {
        }

        public DataSet getProductByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase dataBase = new DataBase();
            // Returns products with their StockCount, Mcolumn and Tcolumn values alongside the
            // Type and ParentId columns read from every master here.
            string qry = "SELECT PipeProductId,Name,Code,StockCount,Mcolumn,Tcolumn,Type,ParentId FROM PipeProduct " +
                                "WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString ;

            using (IDbConnection myCon = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
        }

        public DataSet getDimByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase dataBase = new DataBase();
            string qry = "SELECT PipeDimId,Name,Code,Type,ParentId FROM PipeDim " +
                                "WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
        }

        public DataSet getSizeByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase dataBase = new DataBase();
            // PipeDimId is aliased dimId, the same name the tree queries give the item's dimension
            // id.
            string qry = "SELECT PipeSizeId,Name,Code,SizePara,Type,ParentId,PipeDimId as dimId FROM PipeSize " +
                               "WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString ;
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
        }

        public DataSet getGaugeByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase dataBase = new DataBase();
            string qry = "SELECT PipeGaugeId,Name,Code,gaugePara,Type,ParentId FROM PipeGauge " +
                                "WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString ;
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
        }

        public DataSet getMakeByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase dataBase = new DataBase();
            string qry = "SELECT MakeMastId,Name,Code,Type,ParentId FROM MakeMast " +
                                "WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString ;

            using (IDbConnection myCon = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
        }

        public DataSet getLengthByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase dataBase = new DataBase();
            // With SELECT DISTINCT, SQL Server requires ORDER BY items to appear in the select
            // list, so commonOrderString can only sort on pipemtr.
            string qry = "SELECT  distinct pipemtr FROM ItMast " +
                                "WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
        }

        /// <summary>
        /// Returns one row per distinct pairing of a dimension with an item's make, product, gauge,
        /// size and dimension ids. For example, three items with dimension D and equal other ids
        /// yield one row, and a fourth item with another gauge adds a second.
        /// </summary>
        public DataSet getDimTree()
        {
            DataBase dataBase = new DataBase();
            // The RIGHT OUTER JOIN would keep dimensions without items, but the WHERE tests
            // ItMast.R and ItMast.T, which are NULL for such rows. Only dimensions matched by an
            // item with R = 0 and T = 0 remain; PipeDim rows failing the ON tests are dropped the
            // same way.
            string qry = "SELECT     PipeDim.PipeDimId, PipeDim.Code, PipeDim.Name, PipeDim.Type, PipeDim.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, " +
                                "ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId " +
                                " FROM ItMast RIGHT OUTER JOIN PipeDim ON ItMast.pipedimid = PipeDim.PipeDimId AND PipeDim.R = 0 AND " +
                                " PipeDim.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0) " +
                                " GROUP BY PipeDim.PipeDimId, PipeDim.Code, PipeDim.Name, PipeDim.Type, PipeDim.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, " +
                                "ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";

            using (IDbConnection myCon = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
        }

        public DataSet getSizeTree()
        {
            DataBase dataBase = new DataBase();
            // Same pattern as getDimTree, with PipeSize as the master joined on the item's
            // pipesizeid.
            string qry = "SELECT     PipeSize.PipeSizeId, PipeSize.Code, PipeSize.Name, PipeSize.Type, PipeSize.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, " +
                              "ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId  FROM ItMast RIGHT OUTER JOIN " +
                              "PipeSize ON ItMast.pipesizeid = PipeSize.PipeSizeId AND PipeSize.R = 0 AND  PipeSize.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0) " +
                              " GROUP BY PipeSize.PipeSizeId, PipeSize.Code, PipeSize.Name, PipeSize.Type, PipeSize.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, " +
                              "ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
        }

        public DataSet getGaugeTree()
        {
            DataBase dataBase = new DataBase();
            // Same pattern as getDimTree, keyed on pipegaugeid against Pipegauge.
            string qry = "SELECT     Pipegauge.PipeGaugeId, Pipegauge.Code, Pipegauge.Name, Pipegauge.Type, Pipegauge.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, " +
                              "ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId  FROM ItMast RIGHT OUTER JOIN " +
                              "Pipegauge ON ItMast.pipegaugeid = Pipegauge.PipeGaugeId AND Pipegauge.R = 0 AND  Pipegauge.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0) " +
                              " GROUP BY Pipegauge.PipeGaugeId, Pipegauge.Code, Pipegauge.Name, Pipegauge.Type, Pipegauge.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, " +
                              "ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection myCon = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
        }

        public DataSet getMakeTree()
        {
            DataBase dataBase = new DataBase();
            // Same pattern for MakeMast; MakeMastId and makeId carry equal values, because that
            // column is the join key.
            string qry = "SELECT     MakeMast.MakeMastId, MakeMast.Code, MakeMast.Name, MakeMast.Type, MakeMast.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, " +
                                "ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId " +
                                " FROM ItMast RIGHT OUTER JOIN MakeMast ON ItMast.MakeMastId = MakeMast.MakeMastId AND MakeMast.R = 0 AND " +
                                " MakeMast.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0) " +
                                " GROUP BY MakeMast.MakeMastId, MakeMast.Code, MakeMast.Name, MakeMast.Type, MakeMast.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, " +
                                "ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";

            using (IDbConnection myCon = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
        }

        public DataSet getLengthTree()
        {
            DataBase dataBase = new DataBase();
            // Lists each distinct pipemtr among items with R = 0 and T = 0, with no caller filter
            // or ordering, unlike getLengthByCondi.
            string qry = "SELECT    distinct pipemtr  from ItMast WHERE  (ItMast.R = 0) AND (ItMast.T = 0) ";

            using (IDbConnection myCon = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(myCon, CommandType.Text, qry);
            }
        }
    }
}
