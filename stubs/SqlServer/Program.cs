// A stand-in for Microsoft SQL Server for tests: it speaks TDS to SqlClient on 127.0.0.1 and PostgreSQL does the work.
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStandIn
{
	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: SqlServer <port> \"<npgsql connection string>\" [dbdir]");
				return 2;
			}
			int port = int.Parse(args[0]);
			string cs = args[1];
			try
			{
				using (var c = new NpgsqlConnection(cs))
				{
					c.Open();
					Exec(c, "CREATE SCHEMA IF NOT EXISTS tds; CREATE SCHEMA IF NOT EXISTS msdb; " +
						"CREATE TABLE IF NOT EXISTS tds.procs(db text, name text, params text, body text, PRIMARY KEY (db, name))");
					string compat = Path.Combine(AppContext.BaseDirectory, "compat.sql");
					if (File.Exists(compat))
					{
						Exec(c, "SET search_path = tds, public");
						Exec(c, File.ReadAllText(compat));
						c.ReloadTypes();
					}
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("SqlServer stand-in: start-up failed: " + (e is PostgresException pe ? pe.MessageText + " " + pe.Where : e.Message));
				return 1;
			}
			if (args.Length > 2 && !Load(cs, args[2])) return 1;
			// Listens only on the loopback address, unlike SQL Server, which can accept
			// connections from other hosts.
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("READY");
			while (true)
			{
				var client = listener.AcceptTcpClient();
				client.NoDelay = true;
				new Thread(() => new Session(cs).Serve(client)) { IsBackground = true }.Start();
			}
		}

		static void Exec(NpgsqlConnection c, string sql)
		{
			using (var cmd = new NpgsqlCommand(sql, c)) cmd.ExecuteNonQuery();
		}

		// Runs every dbdir/*.sql in name order, batch by batch (split on GO lines), through the client's path.
		static bool Load(string cs, string dir)
		{
			if (!Directory.Exists(dir)) { Console.Error.WriteLine("SqlServer stand-in: no folder " + dir); return false; }
			var s = new Session(cs);
			s.Open("master");
			foreach (var file in Directory.GetFiles(dir, "*.sql").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal))
			{
				string text = File.ReadAllText(file);
				Session.CollectSpelling(text, Session.DdlSpelling);
				var batches = Regex.Split(text, @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
				for (int i = 0; i < batches.Length; i++)
				{
					if (batches[i].Trim().Length == 0) continue;
					var o = new Out();
					s.Batch(batches[i], null, o, false);
					if (o.Failed)
					{
						string first = batches[i].Trim().Split('\n')[0].Trim();
						Console.Error.WriteLine($"SqlServer stand-in: {Path.GetFileName(file)}, batch {i + 1} ({first}) failed: {o.Message}");
						return false;
					}
				}
			}
			s.Close();
			return true;
		}
	}
}
