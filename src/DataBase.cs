/*
 * Wraps a provider layer chosen from configuration to open connections, run queries, and save,
 * back up and load the typed DataSets of this program. A save goes in steps: prepareDsForUpdation
 * stamps EDT and TNo and marks the set as prepared, TrackUpdate may copy the stored state of
 * edited documents into the photo database's BackLog, and UpdateDataset, which refuses an unmarked
 * set, writes deletions children first and inserts and edits parents first, then clears the mark.
 * FillDatasetByID loads one document by id and then walks the relations. Parameterized helpers
 * name their values @p0, @p1 and so on, in order.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using Common;
using Common.Model;
using DataAccess.RDBMS;

namespace DataAccess
{
	/// <summary>
	/// Provider-neutral helper over the RDBMS layer: connections, queries and the save pipeline of the typed DataSets.
	/// </summary>
	public class DataBase
	{
		/// <summary>
		/// Key in ExtendedProperties that marks a DataSet as stamped; update throws without it and
		/// removes it at the end, so each save needs a fresh prepare.
		/// </summary>
		private const string PreparedFlag = "PrepareDSForUpdation";
		private readonly BaseClassDB layer;
		private readonly string connectionString;

		/// <summary>
		/// The provider and connection string come from the DatabaseType and ConnectionString app
		/// settings.
		/// </summary>
		public DataBase() : this(getDefaultProviderName(), ConfigurationManager.AppSettings["ConnectionString"])
		{
		}

		public DataBase(string providerName, string connectionString)
		{
			// The configured provider uses BaseClassHelper's layer; any other name is resolved by
			// reflection as DataAccess.RDBMS.<name>DB, so "Sql" loads DataAccess.RDBMS.SqlDB, and
			// an unknown name throws because throwOnError is true.
			layer = providerName == getDefaultProviderName() ? BaseClassHelper.GetRDBMSLayer()
				: (BaseClassDB)Activator.CreateInstance(Type.GetType("DataAccess.RDBMS." + providerName + "DB", true));
			this.connectionString = connectionString;
		}

		public static string getDefaultProviderName()
		{
			return ConfigurationManager.AppSettings["DatabaseType"];
		}

		/// <summary>An open connection; the caller disposes it.</summary>
		public IDbConnection GetConnection()
		{
			IDbConnection conn = layer.Connection(connectionString);
			conn.Open();
			return conn;
		}

		public string getDataBaseName()
		{
			// The connection is never opened here; only its Database property is read before
			// disposal.
			using (IDbConnection conn = layer.Connection(connectionString))
			{
				return conn.Database;
			}
		}

		/// <summary>The server's date and time, as entries are stamped with it.</summary>
		public DateTime GetEntrydt()
		{
			// Opens its own connection, so the stamp is read outside any transaction the caller
			// holds.
			using (IDbConnection conn = GetConnection())
			{
				return (DateTime)ExecuteScalar(conn, CommandType.Text, "SELECT GETDATE()");
			}
		}

		#region query helpers

		private IDbCommand command(IDbConnection conn, IDbTransaction tran, CommandType commandType, string commandText)
		{
			// A committed or rolled-back transaction has a null Connection; that case is caught
			// here instead of failing later in the provider.
			if (tran != null && tran.Connection == null)
				throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "tran");
			IDbCommand cmd = layer.commmand();
			// With a transaction, its connection is used instead of conn, so callers may pass null
			// for conn.
			layer.prepareCmd(cmd, tran != null ? tran.Connection : conn, tran, commandType, commandText, null);
			return cmd;
		}

		private DataSet fill(IDbCommand cmd)
		{
			IDbDataAdapter adapter = layer.adapter();
			adapter.SelectCommand = cmd;
			DataSet ds = new DataSet();
			layer.adapterFill(adapter, ds);
			return ds;
		}

		public DataSet ExecuteDataset(IDbConnection conn, CommandType commandType, string commandText)
		{
			return fill(command(conn, null, commandType, commandText));
		}

		public DataSet ExecuteDataset(IDbTransaction tran, CommandType commandType, string commandText)
		{
			return fill(command(null, tran, commandType, commandText));
		}

		public DataSet ExecuteDataset(IDbConnection conn, DbCommand cmd)
		{
			// Attaches the connection to a command such as one from getStoredProcCommand; the cast
			// requires conn to be a DbConnection.
			cmd.Connection = (DbConnection)conn;
			return fill(cmd);
		}

		public object ExecuteScalar(IDbConnection conn, CommandType commandType, string commandText)
		{
			return layer.cmdExecuteScalar(command(conn, null, commandType, commandText));
		}

		public object ExecuteScalar(IDbTransaction tran, CommandType commandType, string commandText)
		{
			return layer.cmdExecuteScalar(command(null, tran, commandType, commandText));
		}

		/// <summary>Runs SQL whose values are the parameters @p0, @p1 ... in order.</summary>
		internal object ExecuteScalar(IDbConnection conn, IDbTransaction tran, string commandText, params object[] values)
		{
			return layer.cmdExecuteScalar(command(conn, tran, commandText, values));
		}

		private IDbCommand command(IDbConnection conn, IDbTransaction tran, string commandText, object[] values)
		{
			IDbCommand cmd = command(conn, tran, CommandType.Text, commandText);
			for (int i = 0; i < values.Length; i++)
			{
				IDbDataParameter p = cmd.CreateParameter();
				// Names follow argument position, so the third value binds to @p2.
				p.ParameterName = "@p" + i;
				// A null argument is sent as SQL NULL.
				p.Value = values[i] ?? DBNull.Value;
				cmd.Parameters.Add(p);
			}
			return cmd;
		}

		public int ExecuteNonQuery(IDbConnection conn, CommandType commandType, string commandText)
		{
			return command(conn, null, commandType, commandText).ExecuteNonQuery();
		}

		public int ExecuteNonQuery(IDbTransaction tran, CommandType commandType, string commandText)
		{
			return command(null, tran, commandType, commandText).ExecuteNonQuery();
		}

		public void FillDataset(IDbConnection conn, CommandType commandType, string commandText, DataSet ds, string[] tableNames)
		{
			layer.FillDataSet(ds, tableNames, command(conn, null, commandType, commandText));
		}

		public void FillDataset(IDbConnection conn, CommandType commandType, string commandText, DataSet ds, string tableName)
		{
			FillDataset(conn, commandType, commandText, ds, new string[] { tableName });
		}

		public DbCommand getStoredProcCommand(string procName)
		{
			// No connection or CommandType is set here; the caller sets them, for example the
			// connection through ExecuteDataset(conn, cmd).
			DbCommand cmd = (DbCommand)layer.commmand();
			cmd.CommandText = procName;
			return cmd;
		}

		public void addInParameter(DbCommand cmd, string name, DbType dbType, object value)
		{
			DbParameter p = cmd.CreateParameter();
			p.ParameterName = name;
			p.DbType = dbType;
			// A null value is sent as SQL NULL, as in the positional helper.
			p.Value = value ?? DBNull.Value;
			cmd.Parameters.Add(p);
		}

		#endregion

		#region save pipeline

		/// <summary>Stamps the server's EDT and the master row's TNo on every row to be saved.</summary>
		public void prepareDsForUpdation(DataSet ds, string tableName, EntryEnum entry)
		{
			// The master table is found by name; if it is absent or has no live row, tNo stays
			// empty and existing TNo values are left alone.
			DataTable master = ds.Tables[tableName];
			string tNo = string.Empty;
			// Deleted rows are skipped because reading a field of a deleted row's current version
			// throws.
			DataRow first = master == null ? null : master.Rows.Cast<DataRow>().FirstOrDefault(r => r.RowState != DataRowState.Deleted);
			if (first != null && master.Columns.Contains("TNo"))
				tNo = first["TNo"].ToString();
			// Example: a master row with TNo "T7" gives every non-deleted row of every table TNo
			// "T7" and the same server EDT.
			prepareDsForUpdation(ds, entry, GetEntrydt(), tNo);
		}

		public void prepareDsForUpdation(DataSet ds, EntryEnum entry, DateTime entryDate, string tNo)
		{
			foreach (DataTable table in ds.Tables)
			{
				foreach (DataRow row in table.Rows)
				{
					// Deleted rows keep only their original values and cannot be written to.
					if (row.RowState == DataRowState.Deleted)
						continue;
					if (table.Columns.Contains("EDT"))
						row["EDT"] = entryDate;
					if (tNo != string.Empty && table.Columns.Contains("TNo"))
						row["TNo"] = tNo;
				}
			}
			// The mark is added last, so a set is flagged only after all stamps succeed.
			prepareDsForUpdationWithoutEDT(ds);
		}

		public void prepareDsForUpdationWithoutEDT(DataSet ds)
		{
			// PropertyCollection.Add throws on a duplicate key, so the check keeps a second
			// prepare before a save harmless.
			if (!ds.ExtendedProperties.Contains(PreparedFlag))
				ds.ExtendedProperties.Add(PreparedFlag, true);
		}

		/// <summary>Keeps the stored state of an edited document in the photo database's BackLog before it changes.</summary>
		public void TrackUpdate(DataSet ds, EntryEnum entry, IDbTransaction tran, string tableName, string idColumn)
		{
			// Uses the session user and location from Settings and no form id, so mid falls back
			// to the stored master row or LogMast.
			TrackUpdate(ds, entry, tran, tableName, idColumn, Settings.userInfo.userId, null, Settings.locationInfo.locationID, null);
		}

		public void TrackUpdate(DataSet ds, EntryEnum entry, IDbTransaction tran, string tableName, string idColumn, RelationData relations)
		{
			TrackUpdate(ds, entry, tran, tableName, idColumn, Settings.userInfo.userId, null, Settings.locationInfo.locationID, relations);
		}

		public void TrackUpdate(DataSet ds, EntryEnum entry, IDbTransaction tran, string tableName, string userId, string formId, string locationId, string phId)
		{
			DataTable master = ds.Tables[tableName];
			// The id column is the master's first primary key column, or the table name plus "Id"
			// when there is none, so "Billmast" gives "BillmastId".
			string idColumn = master != null && master.PrimaryKey.Length > 0 ? master.PrimaryKey[0].ColumnName : tableName + "Id";
			TrackUpdate(ds, entry, tran, tableName, idColumn, userId, formId, locationId, null);
		}

		private void TrackUpdate(DataSet ds, EntryEnum entry, IDbTransaction tran, string tableName, string idColumn,
			string userId, string formId, string locationId, RelationData relations)
		{
			DataTable master = ds.Tables[tableName];
			// A new entry has nothing stored yet to back up, so only edits and deletes of existing
			// master rows are tracked.
			if (entry == EntryEnum.New || master == null || !master.Columns.Contains(idColumn))
				return;
			foreach (DataRow row in master.Rows)
			{
				// Rows added during an edit have no stored copy either.
				if (row.RowState == DataRowState.Added)
					continue;
				// A deleted row exposes only its Original version, so the id is read from that
				// version.
				DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
				string id = row[idColumn, version].ToString();
				// The backup set takes the DataSet's name, so its XML root matches the typed
				// set's, for example TradeDS.
				DataSet stored = new DataSet(ds.DataSetName);
				foreach (DataTable table in ds.Tables)
				{
					// Each table holding the id column except LogMast adds its stored rows,
					// queried with that table's own spelling of the column; in TradeDS with
					// BillmastId, AcRefDet has no such column and is not read here.
					if (table.Columns.Contains(idColumn) && string.Compare(table.TableName, "LogMast", true) != 0)
						fillWhere(stored, tran.Connection, tran, table.TableName, "SELECT * FROM " + table.TableName + " WHERE " + table.Columns[idColumn].ColumnName + " = @p0", id);
				}
				if (relations != null)
				{
					// Each RelationData row reaches one level deeper: child AcRefMast, subchild
					// AcRefDet and key AcRefMastId read the AcRefDet rows whose AcRefMastId
					// belongs to an AcRefMast row of this document.
					foreach (DataRow rel in relations.Tables[0].Rows)
					{
						string fk = rel["subchildForeignKey"].ToString();
						fillWhere(stored, tran.Connection, tran, rel["subchild"].ToString(), "SELECT * FROM " + rel["subchild"] + " WHERE " + fk
							+ " IN (SELECT " + fk + " FROM " + rel["child"] + " WHERE " + idColumn + " = @p0)", id);
					}
				}
				DataTable storedMaster = stored.Tables[master.TableName];
				// A master row with no stored copy gets no BackLog entry.
				if (storedMaster == null || storedMaster.Rows.Count == 0)
					continue;
				// mid is formId if given, else the stored master's mid, else the first LogMast
				// row's MID; a stored mid column stops the fallback even when its value is empty.
				string mid = formId;
				if (mid == null && storedMaster.Columns.Contains("mid"))
					mid = storedMaster.Rows[0]["mid"].ToString();
				DataTable log = ds.Tables["LogMast"];
				if (mid == null && log != null && log.Rows.Count > 0 && log.Columns.Contains("MID"))
					mid = log.Rows[0]["MID"].ToString();
				// The location comes from the stored master row when it has LocId, otherwise from
				// the locationId argument.
				string locId = storedMaster.Columns.Contains("LocId") ? storedMaster.Rows[0]["LocId"].ToString() : locationId;
				// BackLog lives in a companion database named after the current one plus _P, for
				// example Shop_P.dbo.BackLog with the default prefix.
				string photoDb = tran.Connection.Database + "_P." + Settings.dbFuncPfix;
				// One BackLog row per tracked master row holds the whole stored document as
				// DataSet XML, keyed by a new GUID in its 32-digit "N" form.
				ExecuteScalar(null, tran, "INSERT INTO " + photoDb + "BackLog (BackLogId, FactId, mid, uid, LocId, LogDesc, xmlDs, EDT, CDt, R, T)"
					+ " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, GETDATE(), GETDATE(), 0, 0)",
					Guid.NewGuid().ToString("N"), id, mid, userId, locId, master.TableName, stored.GetXml());
			}
		}

		private void fillWhere(DataSet ds, IDbConnection conn, IDbTransaction tran, string tableName, string commandText, params object[] values)
		{
			IDbDataAdapter adapter = layer.adapter();
			adapter.SelectCommand = command(conn, tran, commandText, values);
			// Rows from several queries for the same table accumulate in one DataTable; a name not
			// yet in the set gets a new table.
			DataTable table = ds.Tables[tableName] ?? ds.Tables.Add(tableName);
			layer.adapterFill(adapter, table);
		}

		/// <summary>Writes every table of the DataSet, inside the caller's transaction.</summary>
		public void UpdateDataset(DataSet ds, EntryEnum entry, IDbTransaction tran, string tableName, string idColumn)
		{
			// The order comes from the relations, starting with the named master table.
			update(ds, tran, orderedTables(ds, ds.Tables[tableName]));
		}

		public void UpdateDataset(DataSet ds, EntryEnum entry, IDbTransaction tran, DataTable table)
		{
			// Writes only the given table, with no ordering against other tables.
			update(ds, tran, new List<DataTable> { table });
		}

		public void UpdateDataset(DataSet ds, EntryEnum entry, IDbTransaction tran)
		{
			// With no master, the order starts at whichever table has all its parents placed.
			update(ds, tran, orderedTables(ds, null));
		}

		/// <summary>The tables with each parent before its children, the master first.</summary>
		private static List<DataTable> orderedTables(DataSet ds, DataTable master)
		{
			List<DataTable> ordered = new List<DataTable>();
			if (master != null)
				ordered.Add(master);
			// Each pass adds one table: the first whose parent tables are all placed, or, when
			// none qualifies, the first unplaced one, so cycles still end. For ProvTrDS with no
			// master this gives Billmast, ProvTrMast, ProvTrDet, voucher, Narration.
			while (ordered.Count < ds.Tables.Count)
			{
				DataTable next = null;
				foreach (DataTable table in ds.Tables)
				{
					if (ordered.Contains(table))
						continue;
					bool parentsFirst = true;
					foreach (DataRelation relation in table.ParentRelations)
						parentsFirst &= relation.ParentTable == table || ordered.Contains(relation.ParentTable);
					if (next == null || parentsFirst)
						next = table;
					if (parentsFirst)
						break;
				}
				ordered.Add(next);
			}
			return ordered;
		}

		private void update(DataSet ds, IDbTransaction tran, List<DataTable> tables)
		{
			if (!ds.ExtendedProperties.Contains(PreparedFlag))
				throw new InvalidOperationException("The DataSet is not prepared for updation.");
			// Deletions run children first, in reverse order, so no parent row is removed while
			// its children remain.
			for (int i = tables.Count - 1; i >= 0; i--)
				update(tables[i], tran, DataViewRowState.Deleted);
			// Inserts and edits run parents first, so a parent row exists before its children
			// arrive.
			foreach (DataTable table in tables)
				update(table, tran, DataViewRowState.Added | DataViewRowState.ModifiedCurrent);
			// The mark is removed only when every write has returned; after a failure the set
			// stays marked.
			ds.ExtendedProperties.Remove(PreparedFlag);
		}

		private void update(DataTable table, IDbTransaction tran, DataViewRowState states)
		{
			// Only rows in the given states are passed on, so the delete pass and the write pass
			// of one table touch disjoint rows.
			DataRow[] rows = table.Select(null, null, states);
			if (rows.Length == 0)
				return;
			// A new adapter per table and pass, bound to the transaction's connection and
			// transaction; DbDataAdapter.Update accepts each row's changes on success, so saving
			// the same set again writes nothing.
			IDbDataAdapter adapter = layer.adapter("SELECT * FROM " + table.TableName, tran.Connection);
			adapter.SelectCommand.Transaction = tran;
			layer.builder(adapter, tran.Connection, tran);
			((DbDataAdapter)adapter).Update(rows);
		}

		/// <summary>Loads one document: the rows of each table that holds the id, then the rows their relations reach.</summary>
		public void FillDatasetByID(DataSet ds, IDbConnection conn, string idColumn, string id)
		{
			// Constraints are off while tables fill in any order and are restored at the end,
			// where a broken key throws.
			bool enforce = ds.EnforceConstraints;
			ds.EnforceConstraints = false;
			List<DataTable> loaded = new List<DataTable>();
			foreach (DataTable table in ds.Tables)
			{
				// First pass: each table holding the id column, except LogMast, gets the rows with
				// that id.
				if (table.Columns.Contains(idColumn) && string.Compare(table.TableName, "LogMast", true) != 0)
				{
					fillWhere(ds, conn, null, table.TableName, "SELECT * FROM " + table.TableName + " WHERE " + table.Columns[idColumn].ColumnName + " = @p0", id);
					loaded.Add(table);
				}
			}
			// Relations are then followed from loaded tables to unloaded ones, in either
			// direction, repeating until a full sweep loads nothing new; LogMast is never loaded
			// this way.
			for (bool more = true; more; )
			{
				more = false;
				foreach (DataRelation relation in ds.Relations)
				{
					DataTable from = loaded.Contains(relation.ParentTable) ? relation.ParentTable : relation.ChildTable;
					DataTable to = from == relation.ParentTable ? relation.ChildTable : relation.ParentTable;
					if (!loaded.Contains(from) || loaded.Contains(to) || string.Compare(to.TableName, "LogMast", true) == 0)
						continue;
					// Only the first column of each relation is used, which covers the
					// single-column relations TableDef builds.
					DataColumn fromColumn = from == relation.ParentTable ? relation.ParentColumns[0] : relation.ChildColumns[0];
					DataColumn toColumn = from == relation.ParentTable ? relation.ChildColumns[0] : relation.ParentColumns[0];
					List<object> keys = new List<object>();
					List<string> names = new List<string>();
					// Distinct non-null key values become @p0, @p1 and so on; ItRefMast rows with
					// ids A, A, B give IN (@p0, @p1).
					foreach (DataRow row in from.Rows)
					{
						if (row[fromColumn] != DBNull.Value && !keys.Contains(row[fromColumn]))
						{
							names.Add("@p" + keys.Count);
							keys.Add(row[fromColumn]);
						}
					}
					if (keys.Count > 0)
						fillWhere(ds, conn, null, to.TableName, "SELECT * FROM " + to.TableName + " WHERE " + toColumn.ColumnName + " IN (" + string.Join(", ", names) + ")", keys.ToArray());
					// The target counts as loaded even with no keys, so it is not visited again.
					loaded.Add(to);
					more = true;
				}
			}
			ds.EnforceConstraints = enforce;
		}

		#endregion
	}
}
