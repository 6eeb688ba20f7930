/*
 * Implements the BaseClassDB operations for SQL Server by casting the generic ADO.NET interfaces
 * to their SqlClient types and calling SqlClient methods. Factory members hand out SqlConnection,
 * SqlCommand and SqlDataAdapter objects. prepareCmd readies a command on a connection with an
 * optional transaction and parameters, and builder derives insert, update and delete commands
 * bound to one connection and transaction. FillDataSet fills a DataSet under caller-chosen table
 * names. The casts assume SqlClient objects such as those the factories create, and throw
 * InvalidCastException for other types.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace DataAccess.RDBMS
{
    public class SqlServerDB : BaseClassDB
    {
        public SqlServerDB()
        {
        }

        public override object cmdExecuteScalar(IDbCommand cmd)
        {
            return ((SqlCommand)cmd).ExecuteScalar();
        }
        /// <summary>
        /// Overload for callers that don't need to know whether the connection was opened here. The
        /// flag is discarded, so a connection opened by this call stays open.
        /// </summary>
        public override void prepareCmd(IDbCommand command, IDbConnection connection,
                   IDbTransaction transaction, CommandType commandType, string commandText,
                   IDataParameter[] commandParameters)
        {
            bool mustCloseConnection = false;
            prepareCmd(command, connection, transaction, commandType, commandText,
                        commandParameters, out mustCloseConnection);
        }

        /// <summary>
        /// Casts the parameters to SqlParameter before any validation, so a non-SqlParameter throws
        /// InvalidCastException even when command is null. A Closed connection is opened and
        /// reports mustCloseConnection true; an already Open one reports false.
        /// </summary>
        public override void prepareCmd(IDbCommand command, IDbConnection connection,
                    IDbTransaction transaction, CommandType commandType, string commandText,
                    IDataParameter[] cmdParameter, out bool mustCloseConnection)
        {
            SqlParameter[] commandParameters;
            if (cmdParameter == null)
            {
                commandParameters = null;
            }
            else
            {
                commandParameters = new SqlParameter[cmdParameter.Length];
                for (int i = 0; i < cmdParameter.Length; i++)
                {
                    commandParameters[i] = (SqlParameter)cmdParameter[i];
                }
            }
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            if ((commandText == null) || (commandText.Length == 0))
            {
                throw new ArgumentNullException("commandText");
            }
            // Any state other than Open is treated as needing an Open call.
            if (connection.State != ConnectionState.Open)
            {
                mustCloseConnection = true;
                connection.Open();
            }
            else
            {
                mustCloseConnection = false;
            }
            command.Connection = connection;
            command.CommandText = commandText;
            // A transaction whose Connection is null has already been committed or rolled back, so
            // it is refused before being attached.
            if (transaction != null)
            {
                if (transaction.Connection == null)
                {
                    throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");
                }
                command.Transaction = transaction;
            }
            command.CommandType = commandType;
            if (commandParameters != null)
            {
                AttachParameters(command, commandParameters);
            }
            return;
        }

        public override void adapterUpdate(IDbDataAdapter adapter, DataSet ds)
        {
            ((SqlDataAdapter)adapter).Update(ds);
        }

        public override void adapterUpdate(IDbDataAdapter adapter, DataTable datatable)
        {
            ((SqlDataAdapter)adapter).Update(datatable);
        }

        public override void adapterUpdate(IDbDataAdapter adapter, DataSet ds, string tableName)
        {
            ((SqlDataAdapter)adapter).Update(ds, tableName);
        }

        /// <summary>
        /// SqlCommandBuilder derives the three commands from the adapter's SelectCommand, so that
        /// must already be set. That SELECT must also return a key column for the update and delete
        /// commands to be generated. The commands are then bound to c and t so a later
        /// adapterUpdate runs inside that transaction.
        /// </summary>
        public override void builder(IDbDataAdapter dataAdapter, IDbConnection c, IDbTransaction t)
        {
            SqlCommandBuilder cb = new SqlCommandBuilder((SqlDataAdapter)dataAdapter);
            dataAdapter.InsertCommand = cb.GetInsertCommand();
            dataAdapter.UpdateCommand = cb.GetUpdateCommand();
            dataAdapter.DeleteCommand = cb.GetDeleteCommand();
            dataAdapter.InsertCommand.Connection = (SqlConnection)c;
            dataAdapter.UpdateCommand.Connection = (SqlConnection)c;
            dataAdapter.DeleteCommand.Connection = (SqlConnection)c;
            dataAdapter.InsertCommand.Transaction = (SqlTransaction)t;
            dataAdapter.UpdateCommand.Transaction = (SqlTransaction)t;
            dataAdapter.DeleteCommand.Transaction = (SqlTransaction)t;

        }
        public override void adapterFill(IDbDataAdapter adapter, DataSet ds)
        {
            ((SqlDataAdapter)adapter).Fill(ds);
        }

        public override void adapterFill(IDbDataAdapter adapter, DataTable tbl)
        {
            ((SqlDataAdapter)adapter).Fill(tbl);
        }

        public override IDbDataAdapter adapter(String sqlString, IDbConnection c)
        {
            return new SqlDataAdapter(sqlString, (SqlConnection)c);
        }
        public override IDbDataAdapter adapter()
        {
            return new SqlDataAdapter();
        }

        public override IDbCommand commmand()
        {
            return new SqlCommand();
        }

        public override IDbConnection Connection(string connectionString)
        {
            return new SqlConnection(connectionString);
        }

        /// <summary>
        /// Result sets arrive named Table, Table1, Table2 and so on, and are mapped to tableNames
        /// in order. For example, {"Rate"} renames Table to Rate, and {"A","B"} maps Table to A and
        /// Table1 to B. A null or empty array keeps the default names.
        /// </summary>
        public override void FillDataSet(DataSet dataSet, string[] tableNames, IDbCommand command)
        {
            // Build an Adapter
            using (SqlDataAdapter adapter = new SqlDataAdapter())
            {
                // Set the SelectCommand property to the command value
                adapter.SelectCommand = (SqlCommand)command;

                // Fill the DataSet
                if (tableNames != null && tableNames.Length > 0)
                {
                    string TableName = "Table";
                    for (int index = 0; index < tableNames.Length; index++)
                    {
                        // A null or empty entry throws before Fill, so no data is read.
                        if ((tableNames[index] == null) || (tableNames[index].Length == 0))
                        {
                            throw new ArgumentException("The tableNames parameter must contain a list of tables, a value was provided as null or empty string.", "tableNames");
                        }
                        adapter.TableMappings.Add(TableName, tableNames[index]);
                        // After index 0 the next source name is Table1, because the adapter
                        // numbers extra result sets from 1.
                        TableName = "Table" + (index + 1).ToString();
                    }
                }
                // Fill opens the command's connection if it is closed and closes it again
                // afterwards; an open connection is left open.
                adapter.Fill(dataSet);

            }
        }

        /// <summary>
        /// Adds each non-null parameter to the command and silently skips null entries. A null
        /// Value on an Input or InputOutput parameter becomes DBNull.Value, so SQL Server receives
        /// NULL instead of reporting the parameter as not supplied.
        /// </summary>
        private static void AttachParameters(IDbCommand command, IDataParameter[] commandParameters)
        {

            if (command == null)
                throw new ArgumentNullException("command");
            if (commandParameters != null)
            {
                foreach (IDataParameter p in commandParameters)
                {
                    if (p != null)
                    {
                        // Check for input value with no value assigned
                        if ((p.Direction == ParameterDirection.InputOutput ||
                             p.Direction == ParameterDirection.Input) &&
                            (p.Value == null))
                        {
                            p.Value = DBNull.Value;
                        }

                        command.Parameters.Add(p);
                    }
                }
            }
        }

    }
}
