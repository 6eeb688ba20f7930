/*
 * Checks DALHelper's server utilities together with OneTimeScriptDB, TranDB and IntegStatusDB. The
 * DALHelper calls cover arbitrary SQL, backup dates, database status, the head-office URL, and the
 * sending and purging of queued DataForHo rows. The head-office tests depend on HEADOFFICE_URL for
 * the endpoint and on HEADOFFICE_DIR for where sent data lands as files. queue writes a DataForHo
 * row holding a DataSet serialized with its schema. openToHeadOffice counts established TCP
 * connections to that endpoint, so the test can show that sends leave no channel open.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Xunit;

namespace DataAccess.Tests
{
	public class SyncTests : DbTest
	{
		private readonly DALHelper helper = new DALHelper();

		// a branch change queued for head office: the changed rows as XML in byteData
		private static void queue(string id, DataSet changed, DateTime cdt, string tNo, int isSync, int r)
		{
			MemoryStream ms = new MemoryStream();
			// WriteSchema keeps the table and column definitions, so ReadXml can later rebuild the
			// rows with their columns.
			changed.WriteXml(ms, XmlWriteMode.WriteSchema);
			Insert("DataForHo", "DataForHoId", id, "byteData", ms.ToArray(), "CDT", cdt, "FactCode", "F-" + tNo, "FactEdt", cdt.AddMinutes(-5),
				"FactTable", changed.Tables[0].TableName, "IsNewData", 1, "IsSync", isSync, "PHId", "#L1", "TNo", tNo, "R", r);
		}

		// connections held open to the head office's port (the client ends, in /proc/net/tcp)
		private static int openToHeadOffice()
		{
			// /proc/net/tcp lists ports as four upper-case hex digits, so port 8080 becomes
			// ":1F90".
			string port = ":" + new Uri(Environment.GetEnvironmentVariable("HEADOFFICE_URL")).Port.ToString("X4");
			// After the header line, field 2 is the remote address:port and field 3 is the state,
			// where "01" is ESTABLISHED.
			return File.ReadAllLines("/proc/net/tcp").Skip(1).Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				.Count(f => f[2].EndsWith(port) && f[3] == "01");
		}

		[Fact]
		public void ArbitrarySqlRecordsAOneTimeScriptThatIsThenFound()
		{
			// The name contains an apostrophe, so each SQL literal below doubles it.
			string name = NewId("Upgrade_") + "'s.sql";
			OneTimeScriptDB scripts = new OneTimeScriptDB();
			Assert.False(scripts.isScriptUpdated(name));
			Exec("INSERT INTO OneTimeScript (OneTimeScriptId, ScriptName) VALUES ('" + NewId("#OS") + "', '" + name.Replace("'", "''") + "')");
			Exec("INSERT INTO OneTimeScript (OneTimeScriptId, ScriptName, R) VALUES ('" + NewId("#OS") + "', '" + name.Replace("'", "''") + "x', 1)");

			// The lookup is expected to ignore case. The "x" script has R 1 and is not reported.
			Assert.True(scripts.isScriptUpdated(name.ToUpper()));
			Assert.False(scripts.isScriptUpdated(name + "x"));
			DataTable t = helper.excuteAnySqlCommandString("SELECT ScriptName, R FROM OneTimeScript WHERE ScriptName LIKE '" + name.Replace("'", "''") + "%' ORDER BY R").Tables[0];
			Assert.Equal(new[] { name, name + "x" }, t.Rows.Cast<DataRow>().Select(r => (string)r["ScriptName"]));
			// A failing non-query is expected to reach the caller as a SqlClient exception.
			Assert.Throws<System.Data.SqlClient.SqlException>(() => helper.excuteAnyNonQuerySqlCommandString("INSERT INTO NoSuchTable (A) VALUES (1)"));
		}

		[Fact]
		public void BackupDatesAndDatabaseStatusComeFromTheServer()
		{
			// Before any log backup row exists, the log date is an empty string.
			Assert.Equal("", helper.getLastBackUpLogDate());
			// The literals are read day first, so "02/03/2031" is 2 March.
			Exec("INSERT INTO msdb.dbo.backupset (backup_finish_date, type, database_name) VALUES ('02/03/2031 22:15:00', 'D', 'ERP')");
			Exec("INSERT INTO msdb.dbo.backupset (backup_finish_date, type, database_name) VALUES ('01/03/2031 10:00:00', 'D', 'ERP')");
			Exec("INSERT INTO msdb.dbo.backupset (backup_finish_date, type, database_name) VALUES ('05/03/2031 10:00:00', 'D', 'OtherDb')");
			Exec("INSERT INTO msdb.dbo.backupset (backup_finish_date, type, database_name) VALUES ('03/03/2031 06:30:00', 'L', 'ERP')");

			// The latest full ('D') backup of ERP wins, 2 March 22:15 over 1 March, and the later
			// OtherDb backup and the 'L' log backup are ignored. The date comes back as
			// DateTime.ToString() in the current culture.
			Assert.Equal(new DateTime(2031, 3, 2, 22, 15, 0).ToString(), helper.getLastBackUpDate());
			Assert.Equal("03/03/2031 06:30:00", helper.getLastBackUpLogDate());
			Assert.False(helper.isDbEnable_Broker());
			Assert.Equal("ONLINE", helper.getDataBaseStatus());
			Assert.Equal("ONLINE", helper.getPhotoDataBaseStatus());
		}

		[Fact]
		public void QueuedBranchDataGoesToHeadOfficeOneRowPerCallAndSentRowsArePurged()
		{
			Assert.Equal("", helper.getVPN_URL());
			// The URL is stored as a ConfigSub value under ConfigMastId '#CM644', which is where
			// getVPN_URL is expected to find it.
			Exec("INSERT INTO ConfigSub (ConfigSubId, ConfigMastId, AnyValue) VALUES ('" + NewId("#CS") + "', '#CM644', '" + Environment.GetEnvironmentVariable("HEADOFFICE_URL") + "')");
			Settings.companyInfo.VPN_URL = helper.getVPN_URL();
			Assert.StartsWith("net.tcp://127.0.0.1:", Settings.companyInfo.VPN_URL);

			UnitDS units = new UnitDS();
			AddRow(units.Tables["Unit"], "UnitId", "#UN1", "UnitName", "Box", "ConvQty", 1m);
			AddRow(units.Tables["Unit"], "UnitId", "#UN2", "UnitName", "Bag", "ConvQty", 50m);
			string tNo = NewId("T"), id1 = NewId("#HO"), id2 = NewId("#HO"), deleted = NewId("#HO"), oldSent = NewId("#HO"), newSent = NewId("#HO");
			// The queue holds two unsent live rows from 1 and 2 January 2001, an unsent row with R
			// 1, and two already-sent rows from 8 and 6 days ago.
			queue(id1, units, new DateTime(2001, 1, 1, 9, 0, 0), tNo + "a", 0, 0);
			queue(id2, units, new DateTime(2001, 1, 2, 9, 0, 0), tNo + "b", 0, 0);
			queue(deleted, units, new DateTime(2000, 1, 1), tNo + "c", 0, 1);
			queue(oldSent, units, DateTime.Now.AddDays(-8), tNo + "d", 1, 0);
			queue(newSent, units, DateTime.Now.AddDays(-6), tNo + "e", 1, 0);

			// One call sends only the earliest unsent live row. Afterwards id1 is marked synced,
			// while id2, also dated before 2002, is not.
			Assert.True(helper.sendDataForHO());
			string first = Directory.GetFiles(Environment.GetEnvironmentVariable("HEADOFFICE_DIR"), "*" + tNo + "a.xml").Single();
			Assert.Equal(id1, Query("SELECT DataForHoId FROM DataForHo WHERE IsSync = 1 AND TNo LIKE '" + tNo + "%' AND CDT < '01/01/2002'").Rows.Cast<DataRow>().Single()[0]);
			// Each further call sends the next row, until none is left and the call returns false.
			while (helper.sendDataForHO()) { }
			// each send closes its channel: no connection to head office is left open
			Assert.Equal(0, openToHeadOffice());
			Assert.Single(Directory.GetFiles(Environment.GetEnvironmentVariable("HEADOFFICE_DIR"), "*" + tNo + "b.xml"));
			// The row with R 1 is never sent.
			Assert.Empty(Directory.GetFiles(Environment.GetEnvironmentVariable("HEADOFFICE_DIR"), "*" + tNo + "c.xml"));
			DataSet arrived = new DataSet();
			arrived.ReadXml(first);
			Assert.Equal(new[] { "Box", "Bag" }, arrived.Tables["Unit"].Rows.Cast<DataRow>().Select(r => r["UnitName"].ToString()));

			// after the sends the program's writes are its own: a write without a transaction is seen from another thread's
			// connection, and a number is handed out beside a caller's open transaction
			helper.deleteSyncDataForHO();
			DataTable left = Task.Run(() => Query("SELECT DataForHoId, IsSync FROM DataForHo WHERE TNo LIKE '" + tNo + "%' ORDER BY CDT")).Result;
			// The purge removes id1, id2 and the 8-day-old sent row but keeps the 6-day-old one,
			// and it leaves the unsent R 1 row alone.
			Assert.Equal(new[] { deleted, newSent }, left.Rows.Cast<DataRow>().Select(r => (string)r[0]));
			Assert.Equal(new[] { 0, 1 }, left.Rows.Cast<DataRow>().Select(r => (int)r[1]));
			using (IDbConnection conn = new DataBase().GetConnection())
			using (IDbTransaction tran = conn.BeginTransaction())
				Assert.NotEqual(TranDB.getTranNo(), TranDB.getTranNo());
		}

		[Fact]
		public void IntegrationStatusShowsTheLatestLiveSyncOfEachLocation()
		{
			string a = NewId("#LS"), b = NewId("#LS"), nameA = NewId("Alpha"), nameB = NewId("Beta");
			Exec("INSERT INTO LocSec (LocSecId, Name) VALUES ('" + a + "', '" + nameA + "')");
			Exec("INSERT INTO LocSec (LocSecId, Name) VALUES ('" + b + "', '" + nameB + "')");
			string ins = "INSERT INTO SyncMast (SyncMastId, LocId, fdt, Tdt, LastBackupdt, R) VALUES ('";
			// Location a has live syncs ending 10 May and 2 June, plus an R 1 one ending 20 June.
			// Location b has one live sync with no backup date.
			Exec(ins + NewId("#SY") + "', '" + a + "', '01/05/2030', '10/05/2030 18:00:00', '09/05/2030', 0)");
			Exec(ins + NewId("#SY") + "', '" + a + "', '11/05/2030', '02/06/2030 09:05:00', '01/06/2030', 0)");
			Exec(ins + NewId("#SY") + "', '" + a + "', '03/06/2030', '20/06/2030', '19/06/2030', 1)");
			Exec(ins + NewId("#SY") + "', '" + b + "', '01/05/2030', '15/05/2030 14:00:00', NULL, 0)");

			DataTable t = new IntegStatusDB().getIntegrationStatusByCondi("SyncMast.LocId IN ('" + a + "', '" + b + "')").Tables[0];
			Assert.Equal(new[] { nameA, nameB }, t.Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
			// The newest live sync is shown, not the later R 1 one. ToDate is text in SQL Server's
			// default datetime style, "mon dd yyyy hh:miAM", with a space-padded day and hour.
			Assert.Equal("Jun  2 2030  9:05AM", t.Rows[0]["ToDate"]);
			Assert.Equal(new DateTime(2030, 6, 1), t.Rows[0]["Last_Backup_Date"]);
			Assert.Equal("May 15 2030  2:00PM", t.Rows[1]["ToDate"]);
			Assert.Equal(DBNull.Value, t.Rows[1]["Last_Backup_Date"]);
		}
	}
}
