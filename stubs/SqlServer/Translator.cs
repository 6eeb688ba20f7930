/*
 * Turns a T-SQL batch into PostgreSQL text in three passes. Lex splits the text into tokens,
 * lower-casing names, merging dotted names and mapping sys.* and dbo-qualified names. Rewrite
 * walks the tokens, replacing constructs such as TOP, CONVERT, CAST, ISNULL, COUNT, table hints
 * and UPDATE SET prefixes with PostgreSQL forms; it then rebuilds CREATE TABLE bodies and inserts
 * ';' between statements. Emit joins the tokens with spaces. CREATE FUNCTION takes its own path
 * through Function, which rewrites only the RETURN expression and wraps it in a SQL-language
 * function.
 */
using System.Text;

namespace SqlServerStandIn
{
	// Rewrites one T-SQL batch, as the project sends it, into PostgreSQL text (see compat.sql for the functions it relies on).
	public static class Translator
	{
		enum K { Name, Str, Num, Param, Op }

		sealed class Tok
		{
			public K K;
			public string S;      // output text
			public string U;      // upper-case keyword for a bare one-part name, else null
			public List<string> Parts; // output parts of a (multi-part) name
			public Tok(K k, string s, string u = null) { K = k; S = s; U = u; }
		}

		static readonly HashSet<string> PgReserved = new HashSet<string>(("all analyse analyze and any array as asc asymmetric authorization binary both case cast check collate collation column "
			+ "concurrently constraint create cross current_catalog current_date current_role current_schema current_time current_timestamp current_user default "
			+ "deferrable desc distinct do else end except false fetch for foreign freeze from full grant group having ilike in initially inner intersect into is "
			+ "isnull join lateral leading left like limit localtime localtimestamp natural not notnull null offset on only or order outer overlaps placing primary "
			+ "references returning right select session_user similar some symmetric table tablesample then to trailing true union unique user using variadic "
			+ "verbose when where window with").Split(' '));

		static readonly string[] Hints = ("NOLOCK ROWLOCK UPDLOCK HOLDLOCK READPAST TABLOCK TABLOCKX READUNCOMMITTED READCOMMITTED XLOCK PAGLOCK NOWAIT SERIALIZABLE REPEATABLEREAD INDEX PAD_INDEX FILLFACTOR STATISTICS_NORECOMPUTE IGNORE_DUP_KEY ALLOW_ROW_LOCKS ALLOW_PAGE_LOCKS").Split(' ');

		static readonly HashSet<string> StrTypes = new HashSet<string>("CHAR VARCHAR NCHAR NVARCHAR TEXT NTEXT SYSNAME XML".Split(' '));

		public static string Translate(string tsql)
		{
			var t = Lex(tsql ?? "");
			if (t.Count == 0)
				return "";
			if (Is(t, 0, "CREATE", "ALTER") && Is(t, 1, "FUNCTION"))
				return Function(t);
			if (Is(t, 0, "BEGIN") && Is(t, t.Count - 1, "END")) // a procedure body
			{
				t.RemoveAt(t.Count - 1);
				t.RemoveAt(0);
			}
			bool table = Is(t, 0, "CREATE") && Is(t, 1, "TABLE");
			if (Is(t, 0, "CREATE", "ALTER") && Is(t, 1, "VIEW"))
			{
				t.RemoveRange(0, 2);
				// CREATE VIEW and ALTER VIEW both become CREATE OR REPLACE, so creating a view
				// that already exists replaces it, unlike SQL Server, which raises an error.
				t.InsertRange(0, new[] { W("CREATE"), W("OR"), W("REPLACE"), W("VIEW") });
			}
			Rewrite(t, table);
			return Emit(t);
		}

		// ---- lexer: one token per word, name, literal or operator; whitespace and comments dropped; multi-part names merged
		static List<Tok> Lex(string s)
		{
			var raw = new List<(Tok tok, string part, bool quoted)>();
			int i = 0, n = s.Length;
			while (i < n)
			{
				char c = s[i];
				if (char.IsWhiteSpace(c)) { i++; continue; }
				if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
				if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
				if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
				{
					int st = c == '\'' ? i : i + 1, j = st + 1;
					var sb = new StringBuilder("'");
					while (j < n)
					{
						if (s[j] == '\'') { if (j + 1 < n && s[j + 1] == '\'') { sb.Append("''"); j += 2; continue; } break; }
						sb.Append(s[j++]);
					}
					sb.Append('\'');
					raw.Add((new Tok(K.Str, sb.ToString()), null, false));
					i = j + 1;
					continue;
				}
				if (c == '[' || c == '"')
				{
					char close = c == '[' ? ']' : '"';
					var sb = new StringBuilder();
					int j = i + 1;
					while (j < n)
					{
						if (s[j] == close) { if (j + 1 < n && s[j + 1] == close) { sb.Append(close); j += 2; continue; } break; }
						sb.Append(s[j++]);
					}
					raw.Add((new Tok(K.Name, null), sb.ToString(), true));
					i = j + 1;
					continue;
				}
				if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1]) && (raw.Count == 0 || raw[^1].tok.K == K.Op)))
				{
					int j = i;
					while (j < n && char.IsDigit(s[j])) j++;
					if (j < n && s[j] == '.') { j++; while (j < n && char.IsDigit(s[j])) j++; }
					if (j + 1 < n && (s[j] == 'e' || s[j] == 'E') && (char.IsDigit(s[j + 1]) || ((s[j + 1] == '+' || s[j + 1] == '-') && j + 2 < n && char.IsDigit(s[j + 2]))))
					{
						j += 2;
						while (j < n && char.IsDigit(s[j])) j++;
					}
					raw.Add((new Tok(K.Num, s.Substring(i, j - i)), null, false));
					i = j;
					continue;
				}
				if (c == '@')
				{
					int j = i + 1;
					while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '@' || s[j] == '#' || s[j] == '$')) j++;
					raw.Add((new Tok(K.Param, s.Substring(i, j - i)), null, false));
					i = j;
					continue;
				}
				if (char.IsLetter(c) || c == '_' || c == '#')
				{
					int j = i + 1;
					while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '#' || s[j] == '$' || s[j] == '@')) j++;
					raw.Add((new Tok(K.Name, null), s.Substring(i, j - i), false));
					i = j;
					continue;
				}
				string op = c.ToString();
				if (i + 1 < n)
				{
					string two = s.Substring(i, 2);
					if (two == "<>" || two == "!=" || two == "<=" || two == ">=") op = two;
					else if (two == "!<") op = ">=";
					else if (two == "!>") op = "<=";
				}
				raw.Add((new Tok(K.Op, op == "!=" ? "<>" : op), null, false));
				i += op.Length;
			}
			// merge a.b.c names (also Db..X and alias.*)
			var r = new List<Tok>();
			for (int k = 0; k < raw.Count; k++)
			{
				if (raw[k].part == null) { r.Add(raw[k].tok); continue; }
				var parts = new List<(string p, bool q)> { (raw[k].part, raw[k].quoted) };
				while (k + 1 < raw.Count && raw[k + 1].tok.K == K.Op && raw[k + 1].tok.S == ".")
				{
					if (k + 2 < raw.Count && raw[k + 2].part != null) { parts.Add((raw[k + 2].part, raw[k + 2].quoted)); k += 2; }
					else if (k + 2 < raw.Count && raw[k + 2].tok.K == K.Op && raw[k + 2].tok.S == "*") { parts.Add(("*", true)); k += 2; }
					else if (k + 2 < raw.Count && raw[k + 2].tok.K == K.Op && raw[k + 2].tok.S == ".") { parts.Add(("", false)); k += 1; }
					else break;
				}
				r.Add(MakeName(parts));
			}
			return r;
		}

		static Tok MakeName(List<(string p, bool q)> parts)
		{
			var low = parts.Select(x => x.p.ToLowerInvariant()).ToList();
			if (low.Count >= 2 && low[0] == "sys")
				return Named(new List<string> { "tds", "sys_" + string.Join("_", low.Skip(1)) }, null);
			if (low.Count == 2 && low[0] == "information_schema" && low[1] == "table_constraints")
				return Named(new List<string> { "tds", "information_schema_table_constraints" }, null);
			var outp = parts.Select((x, i) => Ident(x.p, x.q)).ToList();
			if (low.Count >= 2 && low[0] == "dbo") outp.RemoveAt(0);
			else if (low.Count >= 3 && (low[1] == "dbo" || low[1] == "")) outp.RemoveAt(1);
			return Named(outp, parts.Count == 1 && !parts[0].q ? parts[0].p.ToUpperInvariant() : null);
		}

		static Tok Named(List<string> parts, string u) => new Tok(K.Name, string.Join(".", parts), u) { Parts = parts };

		static string Ident(string p, bool quoted)
		{
			string l = p.ToLowerInvariant();
			if (!quoted || p == "*")
				return l;
			bool simple = l.Length > 0 && (char.IsLetter(l[0]) || l[0] == '_') && l.All(ch => (ch >= 'a' && ch <= 'z') || char.IsDigit(ch) || ch == '_');
			return simple && !PgReserved.Contains(l) ? l : "\"" + l.Replace("\"", "\"\"") + "\"";
		}

		static Tok W(string s) => new Tok(K.Name, s, s.ToUpperInvariant()) { Parts = new List<string> { s } };
		static Tok O(string s) => new Tok(K.Op, s);
		static bool Is(List<Tok> t, int i, params string[] kw) => i >= 0 && i < t.Count && t[i].U != null && kw.Contains(t[i].U);
		static bool IsOp(List<Tok> t, int i, string op) => i >= 0 && i < t.Count && t[i].K == K.Op && t[i].S == op;

		static int Close(List<Tok> t, int open)
		{
			int d = 0;
			for (int i = open; i < t.Count; i++)
			{
				if (IsOp(t, i, "(")) d++;
				else if (IsOp(t, i, ")") && --d == 0) return i;
			}
			throw new FormatException("unbalanced parentheses");
		}

		// depth-0 comma-separated argument ranges of the parenthesis at open..close
		static List<List<Tok>> Args(List<Tok> t, int open, int close)
		{
			var res = new List<List<Tok>> { new List<Tok>() };
			int d = 0;
			for (int i = open + 1; i < close; i++)
			{
				if (IsOp(t, i, "(")) d++;
				else if (IsOp(t, i, ")")) d--;
				else if (d == 0 && IsOp(t, i, ",")) { res.Add(new List<Tok>()); continue; }
				res[^1].Add(t[i]);
			}
			return res;
		}

		// ---- the rewrites
		static void Rewrite(List<Tok> t, bool table)
		{
			for (int i = 0; i < t.Count; i++)
			{
				// table hints: WITH (NOLOCK)
				if (Is(t, i, "WITH") && IsOp(t, i + 1, "(") && Is(t, i + 2, Hints))
				{
					// The hint list is dropped and has no locking effect, unlike SQL Server, where
					// hints such as UPDLOCK or HOLDLOCK change the locks taken.
					t.RemoveRange(i, Close(t, i + 1) - i + 1);
					i--;
					continue;
				}
				if (Is(t, i, "SELECT"))
					Top(t, i);
				else if (Is(t, i, "CONVERT") && IsOp(t, i + 1, "("))
				{
					int c = Close(t, i + 1);
					var a = Args(t, i + 1, c);
					var rep = new List<Tok>();
					// The style is passed on only when converting to a string type. For other
					// targets it is dropped, unlike SQL Server, which also uses the style to parse
					// strings into dates.
					string style = a.Count > 2 ? string.Join(" ", a[2].Select(x => x.S)) : "0";
					if (a[0].Count > 0 && StrTypes.Contains(a[0][0].U ?? ""))
					{
						rep.AddRange(new[] { W("tds.tovarchar"), O("(") });
						rep.AddRange(a[1]);
						rep.AddRange(new[] { O(","), new Tok(K.Num, style), O(")") });
					}
					else
					{
						rep.AddRange(new[] { W("CAST"), O("(") });
						rep.AddRange(a[1]);
						rep.Add(W("AS"));
						rep.Add(W(MapType(a[0], false)));
						rep.Add(O(")"));
					}
					t.RemoveRange(i, c - i + 1);
					t.InsertRange(i, rep);
				}
				else if (Is(t, i, "CAST") && IsOp(t, i + 1, "("))
				{
					int c = Close(t, i + 1), d = 0, asAt = -1;
					for (int k = i + 2; k < c; k++)
					{
						if (IsOp(t, k, "(")) d++;
						else if (IsOp(t, k, ")")) d--;
						else if (d == 0 && Is(t, k, "AS")) asAt = k;
					}
					if (asAt < 0) continue;
					var type = t.GetRange(asAt + 1, c - asAt - 1);
					if (type.Count > 0 && StrTypes.Contains(type[0].U ?? ""))
					{
						t.RemoveRange(asAt, c - asAt);
						t.InsertRange(asAt, new[] { O(","), new Tok(K.Num, "0") });
						t[i] = W("tds.tovarchar");
					}
					else
					{
						t.RemoveRange(asAt + 1, c - asAt - 1);
						t.Insert(asAt + 1, W(MapType(type, false)));
					}
				}
				else if (Is(t, i, "ISNULL") && IsOp(t, i + 1, "("))
					t[i] = W("coalesce");
				else if (Is(t, i, "COUNT") && IsOp(t, i + 1, "("))
				{
					// SQL Server's COUNT is int; callers cast the result to int
					int c = Close(t, i + 1);
					t.InsertRange(c + 1, new[] { W("AS"), W("integer"), O(")") });
					t.InsertRange(i, new[] { W("CAST"), O("(") });
					i += 2;
				}
				else if (Is(t, i, "UPDATE"))
					StripSetPrefix(t, i);
				else if (t[i].K == K.Str && i + 2 < t.Count && t[i + 2].K == K.Str && t[i + 1].K == K.Op && "= <> < > <= >=".Split(' ').Contains(t[i + 1].S))
				{
					// two literals compared: compare them as SQL Server does, ignoring case
					t.InsertRange(i, new[] { W("CAST"), O("(") });
					t.InsertRange(i + 3, new[] { W("AS"), W("tds.citext"), O(")") });
					i += 5;
				}
				else if (t[i].K == K.Param && Is(t, i + 1, "IS"))
				{
					// an untyped parameter tested for NULL needs a type: text compares as citext
					t.InsertRange(i + 1, new[] { W("AS"), W("tds.citext"), O(")") });
					t.InsertRange(i, new[] { W("CAST"), O("(") });
					i += 4;
				}
				else if (Is(t, i, "SET") && Is(t, i + 1, "NOCOUNT") && Is(t, i + 2, "ON", "OFF"))
				{
					t.RemoveRange(i, 3);
					i--;
				}
			}
			if (table)
				Table(t);
			Split(t);
		}

		// SELECT [DISTINCT|ALL] TOP n ... -> SELECT ... LIMIT n at the end of that select
		static void Top(List<Tok> t, int sel)
		{
			int j = sel + 1;
			if (Is(t, j, "DISTINCT", "ALL")) j++;
			if (!Is(t, j, "TOP")) return;
			int endN = IsOp(t, j + 1, "(") ? Close(t, j + 1) : j + 1;
			var n = t.GetRange(j + 1, endN - j);
			int cut = endN - j + 1;
			// Any TOP n PERCENT, not only 100, drops the limit here and returns all rows, unlike
			// SQL Server, which returns that share of the rows.
			bool percent = Is(t, endN + 1, "PERCENT");
			if (percent) cut++;
			t.RemoveRange(j, cut);
			if (percent) return; // TOP 100 PERCENT: all rows
			// a branch of a UNION gets its own parentheses; the union's ORDER BY stays outside
			bool branch = Is(t, sel - 1, "UNION", "ALL", "EXCEPT", "INTERSECT");
			int d = 0, k = j;
			for (; k < t.Count; k++)
			{
				if (IsOp(t, k, "(")) d++;
				else if (IsOp(t, k, ")")) { if (d == 0) break; d--; }
				else if (d == 0 && (Is(t, k, "UNION", "EXCEPT", "INTERSECT") || IsOp(t, k, ";"))) { branch = true; break; }
				else if (d == 0 && branch && Is(t, k, "ORDER")) break;
			}
			t.InsertRange(k, new[] { W("LIMIT") }.Concat(n));
			if (branch)
			{
				t.Insert(k + n.Count + 1, O(")"));
				t.Insert(sel, O("("));
			}
		}

		// UPDATE t SET t.col = ... -> SET col = ...
		static void StripSetPrefix(List<Tok> t, int upd)
		{
			int d = 0;
			bool inSet = false;
			for (int k = upd + 1; k < t.Count; k++)
			{
				if (IsOp(t, k, "(")) d++;
				else if (IsOp(t, k, ")")) d--;
				if (d != 0) continue;
				if (Is(t, k, "SET")) inSet = true;
				else if (Is(t, k, "WHERE", "FROM", "SELECT", "UPDATE", "INSERT", "DELETE") || IsOp(t, k, ";")) return;
				else if (inSet && t[k].K == K.Name && t[k].Parts != null && t[k].Parts.Count > 1 && IsOp(t, k + 1, "=") && (Is(t, k - 1, "SET") || IsOp(t, k - 1, ",")))
					t[k] = W(t[k].Parts[^1]);
			}
		}

		static string MapType(List<Tok> type, bool column)
		{
			string name = type.Count > 0 ? (type[0].U ?? type[0].S.ToUpperInvariant()) : "";
			string args = type.Count > 1 ? string.Join("", type.Skip(1).Select(x => x.S)) : "";
			switch (name)
			{
				case "CHAR": case "VARCHAR": case "NCHAR": case "NVARCHAR": case "TEXT": case "NTEXT": case "SYSNAME": case "XML":
					return column ? "tds.citext" : "text";
				case "TINYINT": return "smallint";
				case "INT": case "INTEGER": case "SMALLINT": case "BIGINT": return name.ToLowerInvariant();
				case "DECIMAL": case "NUMERIC": return "numeric" + args;
				case "MONEY": return "numeric(19,4)";
				case "SMALLMONEY": return "numeric(10,4)";
				// REAL and FLOAT of any precision become float8 here, unlike SQL Server, where
				// REAL is a 4-byte value.
				case "FLOAT": case "REAL": return "float8";
				case "BIT": return "boolean";
				// All of these types become timestamp, so a DATE column keeps a time of day here,
				// unlike SQL Server's DATE, which holds only the date.
				case "DATETIME": case "SMALLDATETIME": case "DATE": case "DATETIME2": return "timestamp";
				case "VARBINARY": case "BINARY": case "IMAGE": case "TIMESTAMP": case "ROWVERSION": return "bytea";
				case "UNIQUEIDENTIFIER": return "uuid";
				default: return string.Join("", type.Select(x => x.S));
			}
		}

		// CREATE TABLE: column types, IDENTITY, and SQL Server-only words
		static void Table(List<Tok> t)
		{
			int open = t.FindIndex(x => x.K == K.Op && x.S == "(");
			if (open < 0) return;
			int close = Close(t, open);
			if (close + 1 < t.Count) t.RemoveRange(close + 1, t.Count - close - 1); // ON [PRIMARY] ...
			var outp = new List<Tok>(t.GetRange(0, open + 1));
			var items = Args(t, open, close);
			for (int a = 0; a < items.Count; a++)
			{
				var it = items[a];
				if (a > 0) outp.Add(O(","));
				bool column = it.Count > 1 && !Is(it, 0, "CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX") && !Is(it, 1, "AS");
				int k = 0;
				if (column)
				{
					int te = 2;
					if (IsOp(it, 2, "(")) te = Close(it, 2) + 1;
					outp.Add(it[0]);
					outp.Add(W(MapType(it.GetRange(1, te - 1), true)));
					k = te;
				}
				for (; k < it.Count; k++)
				{
					if (Is(it, k, "CLUSTERED", "NONCLUSTERED", "ASC")) continue;
					if (Is(it, k, "COLLATE")) { k++; continue; }
					if (Is(it, k, "IDENTITY"))
					{
						// BY DEFAULT accepts explicit values in inserts, unlike SQL Server's
						// IDENTITY, which rejects them unless IDENTITY_INSERT is on.
						outp.AddRange(new[] { W("GENERATED"), W("BY"), W("DEFAULT"), W("AS"), W("IDENTITY") });
						if (IsOp(it, k + 1, "("))
						{
							var sa = Args(it, k + 1, Close(it, k + 1));
							if (sa.Count == 2)
								outp.AddRange(new[] { O("("), W("START"), W("WITH") }.Concat(sa[0]).Concat(new[] { W("INCREMENT"), W("BY") }).Concat(sa[1]).Append(O(")")));
							k = Close(it, k + 1);
						}
						continue;
					}
					outp.Add(it[k]);
				}
			}
			outp.Add(O(")"));
			t.Clear();
			t.AddRange(outp);
		}

		// CREATE FUNCTION dbo.f(@a type, ...) RETURNS type AS BEGIN RETURN (expr) END -> a LANGUAGE sql function
		static string Function(List<Tok> t)
		{
			int open = 3;
			if (!IsOp(t, open, "(")) throw new NotSupportedException("CREATE FUNCTION without a parameter list");
			int close = Close(t, open);
			var names = new List<string>();
			var types = new List<string>();
			if (close > open + 1)
				foreach (var a in Args(t, open, close))
				{
					names.Add(a[0].S.ToLowerInvariant());
					int te = a.FindIndex(x => x.K == K.Op && x.S == "=");
					int t0 = Is(a, 1, "AS") ? 2 : 1;
					types.Add(MapType(a.GetRange(t0, (te < 0 ? a.Count : te) - t0), true));
				}
			int r = close + 1;
			if (!Is(t, r, "RETURNS")) throw new NotSupportedException("CREATE FUNCTION: only scalar functions");
			int tb = r + 1, te2 = r + 2;
			if (IsOp(t, te2, "(")) te2 = Close(t, te2) + 1;
			string ret = MapType(t.GetRange(tb, te2 - tb), true);
			int ret0 = t.FindIndex(te2, x => x.U == "RETURN");
			int end = t.FindLastIndex(x => x.U == "END");
			if (ret0 < 0) throw new NotSupportedException("CREATE FUNCTION: body must be BEGIN RETURN (expr) END");
			var body = t.GetRange(ret0 + 1, (end > ret0 ? end : t.Count) - ret0 - 1);
			foreach (var b in body)
				if (b.K == K.Param && names.Contains(b.S.ToLowerInvariant()))
					b.S = "$" + (names.IndexOf(b.S.ToLowerInvariant()) + 1);
			Rewrite(body, false);
			string expr = "SELECT CAST((" + Emit(body) + ") AS " + ret + ")";
			return "CREATE OR REPLACE FUNCTION " + t[2].S + "(" + string.Join(", ", types) + ") RETURNS " + ret
				+ " LANGUAGE sql STABLE AS '" + expr.Replace("'", "''") + "'";
		}

		// T-SQL needs no separator between statements: put ';' where a new statement begins at depth 0
		static void Split(List<Tok> t)
		{
			int d = 0;
			string kind = null;
			bool insertHasRows = false;
			for (int i = 0; i < t.Count; i++)
			{
				if (IsOp(t, i, "(")) { d++; continue; }
				if (IsOp(t, i, ")")) { d--; continue; }
				if (d != 0) continue;
				if (IsOp(t, i, ";")) { kind = null; continue; }
				bool start = false;
				if (Is(t, i, "INSERT", "UPDATE", "DELETE") && !Is(t, i - 1, "ON", "FOR", "OF"))
					start = kind != null;
				else if (Is(t, i, "SELECT") && !Is(t, i - 1, "UNION", "ALL", "EXCEPT", "INTERSECT", "AS"))
				{
					if (kind == "INSERT" && !insertHasRows) insertHasRows = true;
					else start = kind == "SELECT" || kind == "UPDATE" || kind == "DELETE" || kind == "INSERT";
				}
				else if (Is(t, i, "VALUES") && kind == "INSERT")
					insertHasRows = true;
				if (start)
				{
					t.Insert(i, O(";"));
					i++;
				}
				if (kind == null || start)
				{
					kind = t[i].U;
					insertHasRows = false;
				}
			}
		}

		static string Emit(List<Tok> t)
		{
			var sb = new StringBuilder();
			foreach (var x in t)
			{
				if (x.S == ";" && (sb.Length == 0 || sb[^1] == ';'))
					continue;
				if (sb.Length > 0 && x.S != "," && x.S != ";" && x.S != ")" && !(sb[^1] == '('))
					sb.Append(' ');
				sb.Append(x.S);
			}
			return sb.ToString();
		}
	}
}
