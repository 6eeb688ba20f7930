/*
 * Reads the GodCategory id and name pairs into a DataSet through the shared DataBase helper,
 * closing the connection before returning.
 */
#region NameSpaces
using System.Data;
#endregion

namespace DataAccess
{
    public class GodDB
    {
        #region Constructor
        public GodDB()
        { 
        }
        #endregion

        #region Methods
        public DataSet getGodCategory()
        {
            DataBase db = new DataBase();
            DataSet ds;

            // Only rows with R and T both zero are returned; the query takes no input.
            string strCmd = " SELECT GodCategory.GodCategoryid,GodCategory.name FROM GodCategory WHERE GodCategory.R=0 and GodCategory.T=0 ";
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, strCmd);

            }
            return ds;
        }

        #endregion
    }
}
