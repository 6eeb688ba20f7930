/*
 * Base for provider-specific database helpers. Every member is virtual with an empty body, so a
 * derived class overrides the hooks it supports. Any hook it does not override does nothing or
 * returns null.
 */
using System.Data;

namespace DataAccess.RDBMS {
	/// <summary>
	/// Summary description for BaseClassDB.
	/// </summary>
	public class BaseClassDB 
	{	
		public BaseClassDB()
		{
		}
		public virtual object cmdExecuteScalar(IDbCommand cmd) {
			return null;
		}
		public virtual void builder(IDbDataAdapter dataAdapter, IDbConnection c, IDbTransaction t) {
		}
		public virtual void prepareCmd(IDbCommand command, IDbConnection connection, IDbTransaction transaction, CommandType commandType, string commandText, IDataParameter[] commandParameters)
		{
			//no code
		}
		/// <summary>
		/// An out parameter must be assigned on every path, so the base sets it to false. A caller
		/// using this version is never told to close the connection.
		/// </summary>
		public virtual void prepareCmd(IDbCommand command, IDbConnection connection, IDbTransaction transaction, CommandType commandType, string commandText, IDataParameter[] commandParameters, out bool mustCloseConnection)
		{
			mustCloseConnection = false;//no code
		}
		public virtual void adapterFill(IDbDataAdapter adapter,DataTable tbl) {
			// no code
		}
		public virtual void adapterFill(IDbDataAdapter adapter,DataSet ds) {
			// no code
		}
		public virtual void adapterUpdate(IDbDataAdapter adapter, DataSet ds, string tableName) {
			// no code
		}
		public virtual void adapterUpdate(IDbDataAdapter adapter, DataSet ds) {
			// no code
		}
		public virtual void adapterUpdate(IDbDataAdapter adapter, DataTable datatable) {
			// no code
		}
		/// <summary>
		/// Here the adapter, command and connection factories all return null, so a usable instance
		/// must override them.
		/// </summary>
		public virtual IDbDataAdapter adapter() {
			return null;
		}
		public virtual IDbDataAdapter adapter(string sqlString, IDbConnection c) {
			return null;
		}
		public virtual IDbCommand commmand() {
			return null;
		}
		public virtual void FillDataSet(DataSet dataSet, string[] tableNames, IDbCommand command) {
			//no code
		}
		public virtual IDbConnection Connection(string connectionString) {
			return null;
		}
	}
}
