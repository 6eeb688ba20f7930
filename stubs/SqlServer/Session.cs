/*
 * Serves one TDS client over one PostgreSQL connection, where a database is a PostgreSQL schema.
 * T-SQL is translated to PostgreSQL, and results go back as TDS tokens. Stored procedures are kept
 * as text in tds.procs and rerun as batches with their parameters bound.
 */
using System.Data;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
	// One client (or the loader): one PostgreSQL connection, the current database (= schema), an open transaction.
	class Session
	{
		public static readonly Dictionary<string, string> DdlSpelling = new Dictionary<string, string>();
		const RegexOptions IC = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
		static readonly Regex FmtRx = new Regex(@"\bSET\s+(FMTONLY|NO_BROWSETABLE)\s+(ON|OFF)\b\s*;?", IC);
		static readonly Regex UseRx = new Regex(@"^USE\s+(\[[^\]]+\]|\w+)\s*;?", IC);
		static readonly Regex CreateDbRx = new Regex(@"^CREATE\s+DATABASE\s+(\[[^\]]+\]|\w+)[^;\r\n]*;?", IC);
		static readonly Regex SetRx = new Regex(@"^SET\s+(?!@)(\w+\s+(ON|OFF)\b|[^;\r\n]*)\s*;?", IC);
		static readonly Regex ProcRx = new Regex(@"^(CREATE|ALTER|CREATE\s+OR\s+ALTER)\s+PROC(EDURE)?\s+([\w\.\[\]]+)(.*?)\bAS\b(.*)$", IC | RegexOptions.Singleline);
		static readonly Regex ExecRx = new Regex(@"^EXEC(UTE)?\s+([\w\.\[\]]+)(.*)$", IC | RegexOptions.Singleline);
		static readonly Regex BeginEndRx = new Regex(@"^\s*BEGIN\b(.*)\bEND\s*;?\s*$", IC | RegexOptions.Singleline);
		static readonly Regex IdentRx = new Regex(@"\[([^\]]+)\]|""([^""]+)""|\b([A-Za-z_][A-Za-z0-9_]*)\b");
		static readonly Regex CommentRx = new Regex(@"^(--[^\n]*|/\*.*?\*/)", RegexOptions.Singleline);
		static readonly Regex LiteralRx = new Regex(@"N?'([^']|'')*'");

		readonly string connString;
		NpgsqlConnection conn;
		NpgsqlTransaction tx;
		long txId;
		string loginDb = "master", curDb = "master";
		bool fmtOnly, browse;

		public Session(string cs) { connString = cs; }

		public void Open(string db)
		{
			conn = new NpgsqlConnection(connString);
			conn.Open();
			Sql("SET DateStyle='ISO, DMY'");
			loginDb = db;
			SetDb(db);
		}

		public void Close() => conn?.Dispose();

		void Sql(string sql)
		{
			using (var c = new NpgsqlCommand(sql, conn, tx)) c.ExecuteNonQuery();
		}

		void SetDb(string db)
		{
			curDb = db;
			Sql("SET search_path = \"" + db.ToLowerInvariant().Replace("\"", "") + "\", tds");
		}

		public static void CollectSpelling(string text, Dictionary<string, string> map)
		{
			foreach (Match m in IdentRx.Matches(LiteralRx.Replace(text, " ")))
			{
				string id = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
				map.TryAdd(id.ToLowerInvariant(), id);
			}
		}

		static string Unbracket(string s) => s.Trim().TrimStart('[').TrimEnd(']');

		// ---- TDS front ----
		public void Serve(TcpClient client)
		{
			using (client)
			{
				var tds = new TdsStream(client.GetStream());
				try
				{
					while (tds.Read(out byte type, out byte status, out byte[] data))
					{
						if (type == 0x12) { tds.Send(0x04, Tds.PreloginReply()); continue; }
						var o = new Out();
						int newPacket = 0;
						try
						{
							if ((status & 0x18) != 0 && conn != null) Reset(o, (status & 0x08) != 0);
							switch (type)
							{
								case 0x10: newPacket = Login(data, o); break;
								case 0x01: { var r = new Rd(data); r.SkipAllHeaders(); Batch(r.Uni((data.Length - r.P) / 2), null, o, false); o.EndBatch(); break; }
								case 0x03: Rpc(data, o); break;
								case 0x0E: Tm(data, o); break;
								case 0x06: o.Done(0xFD, 0x20, 0, 0); break;
								default: o.Error("unsupported TDS message " + type); o.Done(0xFD, 2, 0, 0); break;
							}
						}
						catch (Exception e) when (!(e is IOException))
						{
							o.Error(e is PostgresException pe ? pe.MessageText : e.Message);
							o.Done(0xFD, 2, 0, 0);
						}
						tds.Send(0x04, o.Ms.ToArray());
						if (newPacket > 0) tds.PacketSize = newPacket;
					}
				}
				catch (IOException) { }
				catch (SocketException) { }
				finally { try { tx?.Rollback(); } catch { } conn?.Dispose(); }
			}
		}

		/// <summary>
		/// Any login name and password are accepted, unlike SQL Server, which checks credentials.
		/// </summary>
		int Login(byte[] d, Out o)
		{
			int pkt = BitConverter.ToInt32(d, 8);
			if (pkt < 512 || pkt > 32767) pkt = 4096;
			string db = Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, 68), BitConverter.ToUInt16(d, 70) * 2);
			// An empty database name logs into master, not into the login's default database as in
			// SQL Server.
			Open(db == "" ? "master" : db);
			o.Env(1, loginDb, "master");
			o.EnvBin(7, Out.Collation, new byte[0]);
			o.Env(2, "us_english", "");
			o.LoginAck();
			o.Env(4, pkt.ToString(), "4096");
			o.Done(0xFD, 0, 0, 0);
			return pkt;
		}

		// RESETCONNECTION: roll back an open transaction, back to the login database.
		void Reset(Out o, bool rollback)
		{
			if (rollback && tx != null) { try { tx.Rollback(); } catch { } tx = null; }
			fmtOnly = browse = false;
			if (curDb != loginDb) { string old = curDb; SetDb(loginDb); o.Env(1, loginDb, old); }
		}

		void Tm(byte[] d, Out o)
		{
			var r = new Rd(d);
			r.SkipAllHeaders();
			int req = r.U16();
			var desc = BitConverter.GetBytes(txId);
			if (req == 5)
			{
				r.U8(); string name = r.Uni(r.U8());
				// A BEGIN TRAN while a transaction is open starts nothing and keeps no nesting
				// count, so the next COMMIT ends the whole transaction. SQL Server instead counts
				// nested BEGIN TRAN in @@TRANCOUNT and commits only at the outermost COMMIT.
				if (tx == null) { tx = conn.BeginTransaction(); txId++; }
				o.EnvBin(8, BitConverter.GetBytes(txId), new byte[0]);
			}
			else if (req == 7 || req == 8)
			{
				string name = r.Uni(r.U8());
				if (tx != null)
				{
					if (req == 8 && name != "") tx.Rollback(name);
					else
					{
						if (req == 7) tx.Commit(); else tx.Rollback();
						tx = null;
						o.EnvBin(req == 7 ? 9 : 10, new byte[0], desc);
					}
				}
			}
			else if (req == 9)
			{
				string name = r.Uni(r.U8());
				tx?.Save(name);
			}
			else throw new NotSupportedException("transaction request " + req);
			o.Done(0xFD, 0, 0, 0);
		}

		void Rpc(byte[] d, Out o)
		{
			var r = new Rd(d);
			r.SkipAllHeaders();
			while (r.More)
			{
				int nl = r.U16();
				string proc = nl == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Uni(nl);
				r.U16();
				var ps = new List<P>();
				while (r.More && r.D[r.P] != 0x80 && r.D[r.P] != 0xFF && r.D[r.P] != 0xFE) ps.Add(r.Param());
				if (r.More) r.P++;
				bool failedBefore = o.Failed;
				o.Failed = false;
				if (Unbracket(proc.Split('.').Last()).Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
				{
					string stmt = ps.Count > 0 ? ps[0].Value as string : "";
					Batch(stmt ?? "", ps.Skip(2).ToList(), o, true);
				}
				else ExecProc(proc, ps, o);
				// The return status is 1 when the call failed and 0 otherwise. Unlike SQL Server,
				// no RETURN value of the procedure is sent and no OUTPUT parameters come back.
				o.W.Write((byte)0x79); o.W.Write(o.Failed ? 1 : 0);
				o.Done(0xFE, (o.Failed ? 2 : 0) | (r.More ? 1 : 0), 0, 0);
				o.Failed |= failedBefore;
			}
		}

		// ---- T-SQL batches ----
		public void Batch(string text, List<P> ps, Out o, bool inProc)
		{
			int pos = 0;
			foreach (Match m in FmtRx.Matches(text))
			{
				Segment(text.Substring(pos, m.Index - pos), ps, o, inProc);
				bool on = m.Groups[2].Value.Equals("ON", StringComparison.OrdinalIgnoreCase);
				if (m.Groups[1].Value.Equals("FMTONLY", StringComparison.OrdinalIgnoreCase)) fmtOnly = on; else browse = on;
				pos = m.Index + m.Length;
			}
			Segment(text.Substring(pos), ps, o, inProc);
		}

		void Segment(string t, List<P> ps, Out o, bool inProc)
		{
			int tok = inProc ? 0xFF : 0xFD;
			while (true)
			{
				t = t.TrimStart(' ', '\t', '\r', '\n', ';');
				if (t.Trim().Length == 0) return;
				Match m;
				if ((m = CommentRx.Match(t)).Success) { }
				else if ((m = UseRx.Match(t)).Success)
				{
					string db = Unbracket(m.Groups[1].Value);
					using (var c = new NpgsqlCommand("SELECT 1 FROM pg_namespace WHERE nspname = @n", conn, tx))
					{
						c.Parameters.AddWithValue("n", db.ToLowerInvariant());
						if (c.ExecuteScalar() == null) { o.Error("Database '" + db + "' does not exist. Make sure that the name is entered correctly.", 911); o.Done(tok, 3, 0, 0); return; }
					}
					string old = curDb;
					SetDb(db);
					o.Env(1, db, old);
					o.Done(tok, 1, 0, 0);
				}
				else if ((m = CreateDbRx.Match(t)).Success)
				{
					// CREATE DATABASE only creates an empty schema; any options after the name are
					// ignored.
					Sql("CREATE SCHEMA IF NOT EXISTS \"" + Unbracket(m.Groups[1].Value).ToLowerInvariant() + "\"");
					o.Done(tok, 1, 0, 0);
				}
				else if ((m = SetRx.Match(t)).Success) { }
				else if ((m = ProcRx.Match(t)).Success) { StoreProc(m, o, tok); return; }
				else if ((m = ExecRx.Match(t)).Success) { ExecProc(m.Groups[2].Value, ExecArgs(m.Groups[3].Value), o); return; }
				else { Run(t, ps, o, tok); return; }
				t = t.Substring(m.Length);
			}
		}

		void Run(string tsql, List<P> ps, Out o, int tok)
		{
			string pg;
			try { pg = Translator.Translate(tsql); }
			catch (Exception e) { o.Error("translation failed: " + e.Message); o.Done(tok, 3, 0, 0); return; }
			var spell = new Dictionary<string, string>();
			CollectSpelling(tsql, spell);
			bool sp = tx != null;
			try
			{
				if (sp) tx.Save("tds_sp");
				using (var cmd = new NpgsqlCommand(pg, conn, tx))
				{
					if (ps != null)
						foreach (var p in ps)
							if (!string.IsNullOrEmpty(p.Name)) cmd.Parameters.Add(new NpgsqlParameter(p.Name.TrimStart('@'), p.Type) { Value = p.Value ?? DBNull.Value });
					var behavior = fmtOnly ? CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo : browse ? CommandBehavior.KeyInfo : CommandBehavior.Default;
					bool any = false;
					int affected;
					using (var r = cmd.ExecuteReader(behavior))
					{
						do
						{
							if (r.FieldCount == 0) continue;
							any = true;
							Result(r, o, spell, tok);
						} while (r.NextResult());
						affected = r.RecordsAffected;
					}
					if (!any) { if (affected >= 0 && !fmtOnly) o.Done(tok, 0x11, 0xC5, affected); else o.Done(tok, 1, 0, 0); }
				}
				if (sp) tx.Release("tds_sp");
			}
			catch (Exception e) when (e is NpgsqlException || e is InvalidOperationException || e is InvalidCastException || e is OverflowException || e is NotSupportedException)
			{
				if (sp) try { tx.Rollback("tds_sp"); } catch { }
				o.Error(e is PostgresException pe ? pe.MessageText : e.Message);
				o.Done(tok, 3, 0, 0);
			}
		}

		string Spell(string n, Dictionary<string, string> q)
		{
			if (n == null) return null;
			if (n == "?column?") return "";
			if (n != n.ToLowerInvariant()) return n;
			return q.TryGetValue(n, out var s) || DdlSpelling.TryGetValue(n, out s) ? s : n;
		}

		void Result(NpgsqlDataReader r, Out o, Dictionary<string, string> spell, int tok)
		{
			var schema = r.GetColumnSchema();
			int n = r.FieldCount;
			var rows = new List<object[]>();
			if (!fmtOnly)
				while (r.Read())
				{
					var v = new object[n];
					for (int i = 0; i < n; i++) v[i] = r.IsDBNull(i) ? null : r.GetValue(i);
					rows.Add(v);
				}
			var cols = new Col[n];
			var tables = new List<string>();
			for (int i = 0; i < n; i++)
			{
				var s = schema[i];
				var c = cols[i] = new Col { Name = Spell(r.GetName(i), spell) };
				var pt = s.PostgresType;
				string tn = pt is Npgsql.PostgresTypes.PostgresDomainType dom ? dom.BaseType.InternalName : pt?.InternalName;
				switch (tn)
				{
					case "int2": c.K = 'i'; c.Size = 2; break;
					case "int4": c.K = 'i'; c.Size = 4; break;
					case "int8": case "oid": c.K = 'i'; c.Size = 8; break;
					case "float4": c.K = 'f'; c.Size = 4; break;
					case "float8": c.K = 'f'; c.Size = 8; break;
					case "bool": c.K = 'b'; break;
					case "timestamp": case "timestamptz": case "date": c.K = 't'; break;
					case "bytea": c.K = 'x'; break;
					case "numeric": case "money":
						c.K = 'd';
						if (s.NumericPrecision > 0) { c.Prec = (byte)Math.Min(38, s.NumericPrecision.Value); c.Scale = (byte)Math.Min(c.Prec, s.NumericScale ?? 0); }
						else
						{
							c.Prec = 38;
							if (rows.Count == 0) c.Scale = 10;
							foreach (var v in rows) if (v[i] is decimal d) c.Scale = (byte)Math.Min(10, Math.Max(c.Scale, (decimal.GetBits(d)[3] >> 16) & 0xFF));
						}
						break;
					default: c.K = 's'; break;
				}
				if (c.K == 's' || c.K == 'x')
					foreach (var v in rows)
						if (v[i] != null && (v[i] is byte[] b ? b.Length > 8000 : Tds.AsString(v[i]).Length > 4000)) { c.Max = true; break; }
				if (fmtOnly || browse)
				{
					if (!string.IsNullOrEmpty(s.BaseTableName))
					{
						string t = Spell(s.BaseTableName, spell);
						int k = tables.IndexOf(t);
						if (k < 0) { tables.Add(t); k = tables.Count - 1; }
						c.Table = k + 1;
						c.BaseCol = Spell(s.BaseColumnName, spell);
						c.Key = s.IsKey == true;
					}
				}
			}
			o.ColMeta(cols);
			if (fmtOnly || browse) o.BrowseInfo(cols, tables);
			foreach (var v in rows) o.Row(cols, v);
			if (fmtOnly) o.Done(tok, 1, 0xC1, 0);
			else o.Done(tok, 0x11, 0xC1, rows.Count);
		}

		// ---- stored procedures: kept in tds.procs, the body runs as a batch with its parameters bound ----
		void StoreProc(Match m, Out o, int tok)
		{
			var parts = m.Groups[3].Value.Split('.');
			string db = parts.Length >= 3 ? Unbracket(parts[0]).ToLowerInvariant() : curDb.ToLowerInvariant();
			string body = m.Groups[5].Value;
			var be = BeginEndRx.Match(body);
			if (be.Success) body = be.Groups[1].Value;
			string decl = m.Groups[4].Value.Trim();
			if (decl.StartsWith("(") && decl.EndsWith(")")) decl = decl.Substring(1, decl.Length - 2);
			using (var c = new NpgsqlCommand("INSERT INTO tds.procs(db, name, params, body) VALUES (@d, @n, @p, @b) ON CONFLICT (db, name) DO UPDATE SET params = EXCLUDED.params, body = EXCLUDED.body", conn, tx))
			{
				c.Parameters.AddWithValue("d", db);
				c.Parameters.AddWithValue("n", Unbracket(parts.Last()).ToLowerInvariant());
				c.Parameters.AddWithValue("p", decl);
				c.Parameters.AddWithValue("b", body);
				c.ExecuteNonQuery();
			}
			o.Done(tok, 1, 0, 0);
		}

		static List<string> SplitTop(string s)
		{
			var r = new List<string>();
			int depth = 0, start = 0;
			bool q = false;
			for (int i = 0; i < s.Length; i++)
			{
				char ch = s[i];
				if (ch == '\'') q = !q;
				else if (q) continue;
				else if (ch == '(') depth++;
				else if (ch == ')') depth--;
				else if (ch == ',' && depth == 0) { r.Add(s.Substring(start, i - start)); start = i + 1; }
			}
			r.Add(s.Substring(start));
			return r.Where(x => x.Trim().Length > 0).ToList();
		}

		static NpgsqlDbType TypeOf(string t)
		{
			switch (t.ToLowerInvariant())
			{
				case "int": case "integer": return NpgsqlDbType.Integer;
				case "bigint": return NpgsqlDbType.Bigint;
				case "smallint": case "tinyint": return NpgsqlDbType.Smallint;
				case "bit": return NpgsqlDbType.Boolean;
				case "decimal": case "numeric": case "money": case "smallmoney": return NpgsqlDbType.Numeric;
				case "float": return NpgsqlDbType.Double;
				case "real": return NpgsqlDbType.Real;
				case "datetime": case "smalldatetime": case "datetime2": case "date": return NpgsqlDbType.Timestamp;
				default: return NpgsqlDbType.Unknown;
			}
		}

		static object Literal(string v, out NpgsqlDbType ty)
		{
			v = v.Trim();
			ty = NpgsqlDbType.Unknown;
			if (v.Equals("NULL", StringComparison.OrdinalIgnoreCase)) return null;
			if (v.StartsWith("N'", StringComparison.OrdinalIgnoreCase)) v = v.Substring(1);
			if (v.StartsWith("'")) return v.Substring(1, v.Length - 2).Replace("''", "'");
			if (decimal.TryParse(v, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var d))
			{
				ty = NpgsqlDbType.Numeric;
				if (!v.Contains('.') && d >= int.MinValue && d <= int.MaxValue) { ty = NpgsqlDbType.Integer; return (int)d; }
				return d;
			}
			return v;
		}

		static List<P> ExecArgs(string s)
		{
			var r = new List<P>();
			foreach (var a in SplitTop(s.Trim().TrimEnd(';')))
			{
				var m = Regex.Match(a, @"^\s*(@\w+)\s*=(.*)$", RegexOptions.Singleline);
				var v = Literal(m.Success ? m.Groups[2].Value : a, out var ty);
				r.Add(new P(m.Success ? m.Groups[1].Value : "", v, ty));
			}
			return r;
		}

		void ExecProc(string name, List<P> given, Out o)
		{
			var parts = name.Split('.');
			string db = parts.Length >= 3 ? Unbracket(parts[0]).ToLowerInvariant() : curDb.ToLowerInvariant();
			string pn = Unbracket(parts.Last());
			string decl = null, body = null;
			using (var c = new NpgsqlCommand("SELECT params, body FROM tds.procs WHERE db = @d AND name = @n", conn, tx))
			{
				c.Parameters.AddWithValue("d", db);
				c.Parameters.AddWithValue("n", pn.ToLowerInvariant());
				using (var r = c.ExecuteReader())
					if (r.Read()) { decl = r.GetString(0); body = r.GetString(1); }
			}
			if (body == null) { o.Error("Could not find stored procedure '" + pn + "'.", 2812); o.Done(0xFF, 3, 0, 0); return; }
			var bound = new List<P>();
			var decls = SplitTop(decl);
			for (int i = 0; i < decls.Count; i++)
			{
				var m = Regex.Match(decls[i], @"^\s*(@\w+)\s+(?:AS\s+)?(\w+)[^=]*(?:=(.*?))?(\s+OUT(PUT)?)?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				if (!m.Success) continue;
				string pname = m.Groups[1].Value;
				var ty = TypeOf(m.Groups[2].Value);
				var g = given.FirstOrDefault(x => string.Equals(x.Name.TrimStart('@'), pname.TrimStart('@'), StringComparison.OrdinalIgnoreCase))
					?? (i < given.Count && string.IsNullOrEmpty(given[i].Name) ? given[i] : null);
				// A declared parameter with no argument and no default is bound to null, where SQL
				// Server raises an error. Arguments that name no declared parameter are dropped
				// silently.
				object v = g != null ? g.Value : m.Groups[3].Success ? Literal(m.Groups[3].Value, out _) : null;
				bound.Add(new P(pname, v, g != null && v != null ? g.Type : ty));
			}
			Batch(body, bound, o, true);
		}
	}
}
