using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using NpgsqlTypes;

namespace SqlServerStandIn
{
	// TDS packets: 8-byte header (type, status, length BE, spid, packet id, window), messages end at status bit 0x01.
	class TdsStream
	{
		readonly NetworkStream s;
		public int PacketSize = 4096;
		byte packetId;
		public TdsStream(NetworkStream s) { this.s = s; }

		byte[] ReadExact(int n)
		{
			var b = new byte[n];
			int got = 0;
			while (got < n)
			{
				int k = s.Read(b, got, n - got);
				if (k <= 0) return null;
				got += k;
			}
			return b;
		}

		public bool Read(out byte type, out byte status, out byte[] data)
		{
			type = 0; status = 0; data = null;
			var ms = new MemoryStream();
			bool first = true;
			while (true)
			{
				var h = ReadExact(8);
				if (h == null) return false;
				if (first) { type = h[0]; status = h[1]; first = false; }
				int len = (h[2] << 8) | h[3];
				var body = ReadExact(len - 8);
				if (body == null) return false;
				ms.Write(body);
				if ((h[1] & 1) != 0) break;
			}
			data = ms.ToArray();
			return true;
		}

		public void Send(byte type, byte[] payload)
		{
			int max = PacketSize - 8, pos = 0;
			do
			{
				int n = Math.Min(max, payload.Length - pos);
				bool last = pos + n >= payload.Length;
				var p = new byte[n + 8];
				p[0] = type; p[1] = (byte)(last ? 1 : 0);
				p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
				// Header bytes 4 and 5 (the SPID) stay zero here, unlike SQL Server, which puts
				// the session's SPID in each packet it sends.
				p[6] = ++packetId;
				Array.Copy(payload, pos, p, 8, n);
				s.Write(p);
				pos += n;
			} while (pos < payload.Length);
			s.Flush();
		}
	}

	// A result column as sent in COLMETADATA. K: i=INTN, b=BITN, f=FLTN, d=DECIMALN, t=DATETIMN, s=NVARCHAR, x=VARBINARY.
	class Col
	{
		public string Name, BaseTable, BaseCol;
		public char K;
		public byte Size, Prec, Scale;
		public bool Max, Key;
		public int Table;
	}

	// Token stream of one response message.
	class Out
	{
		public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
		public readonly MemoryStream Ms = new MemoryStream();
		public readonly BinaryWriter W;
		public bool Failed;
		public string Message;
		long lastDone = -1;
		public Out() { W = new BinaryWriter(Ms); }

		public void B(int b) => W.Write((byte)b);
		public void BVar(string s) { s ??= ""; if (s.Length > 255) s = s.Substring(0, 255); B(s.Length); W.Write(Encoding.Unicode.GetBytes(s)); }
		public void USVar(string s) { s ??= ""; W.Write((ushort)s.Length); W.Write(Encoding.Unicode.GetBytes(s)); }

		public void Done(int token, int status, int cmd, long count)
		{
			lastDone = Ms.Position;
			B(token); W.Write((ushort)status); W.Write((ushort)cmd); W.Write(count);
		}
		// The last DONE of a response must not carry DONE_MORE.
		public void EndBatch()
		{
			if (lastDone >= 0 && lastDone + 13 == Ms.Length) Ms.GetBuffer()[lastDone + 1] &= 0xFE;
			else Done(0xFD, 0, 0, 0);
		}

		public void Error(string msg, int number = 50000, int cls = 16)
		{
			msg ??= "error";
			if (msg.Length > 4000) msg = msg.Substring(0, 4000);
			if (!Failed) { Failed = true; Message = msg; }
			// The server name is fixed, the procedure name is empty and the line number is always
			// 1, unlike SQL Server, which reports its own name and the failing procedure and line.
			const string server = "SQLSTANDIN";
			B(0xAA); W.Write((ushort)(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + server.Length * 2 + 1 + 4));
			W.Write(number); B(1); B(cls); USVar(msg); BVar(server); BVar(""); W.Write(1);
		}

		public void Env(int type, string nv, string ov)
		{
			B(0xE3); W.Write((ushort)(3 + nv.Length * 2 + ov.Length * 2)); B(type); BVar(nv); BVar(ov);
		}

		public void EnvBin(int type, byte[] nv, byte[] ov)
		{
			B(0xE3); W.Write((ushort)(3 + nv.Length + ov.Length)); B(type);
			B(nv.Length); W.Write(nv); B(ov.Length); W.Write(ov);
		}

		public void LoginAck()
		{
			const string prog = "Microsoft SQL Server";
			B(0xAD); W.Write((ushort)(1 + 4 + 1 + prog.Length * 2 + 4)); B(1);
			// The TDS version and server version acknowledged here are fixed bytes, whatever the
			// client requested, unlike SQL Server, which negotiates the TDS version with the
			// client.
			W.Write(new byte[] { 0x74, 0, 0, 4 }); BVar(prog); W.Write(new byte[] { 15, 0, 0x07, 0xD0 });
		}

		public void ColMeta(Col[] cols)
		{
			B(0x81); W.Write((ushort)cols.Length);
			foreach (var c in cols)
			{
				W.Write(0u); B(0x09); B(0); // nullable, updatability "unknown" (not read-only)
				switch (c.K)
				{
					case 'i': B(0x26); B(c.Size); break;
					case 'b': B(0x68); B(1); break;
					case 'f': B(0x6D); B(c.Size); break;
					case 'd': B(0x6A); B(17); B(c.Prec); B(c.Scale); break;
					case 't': B(0x6F); B(8); break;
					// Every NVARCHAR column carries this one fixed collation, unlike SQL Server,
					// which sends each column's own collation.
					case 's': B(0xE7); W.Write((ushort)(c.Max ? 0xFFFF : 8000)); W.Write(Collation); break;
					default: B(0xA5); W.Write((ushort)(c.Max ? 0xFFFF : 8000)); break;
				}
				BVar(c.Name);
			}
		}

		// TABNAME + COLINFO (browse mode): base table, base column and key of each column.
		public void BrowseInfo(Col[] cols, List<string> tables)
		{
			var t = new MemoryStream();
			var tw = new BinaryWriter(t);
			foreach (var n in tables) { tw.Write((byte)1); tw.Write((ushort)n.Length); tw.Write(Encoding.Unicode.GetBytes(n)); }
			B(0xA4); W.Write((ushort)t.Length); W.Write(t.ToArray());
			t = new MemoryStream(); tw = new BinaryWriter(t);
			for (int i = 0; i < cols.Length; i++)
			{
				var c = cols[i];
				bool diff = c.BaseCol != null && c.BaseCol != c.Name;
				int st = (c.Table == 0 ? 0x04 : 0) | (c.Key ? 0x08 : 0) | (diff ? 0x20 : 0);
				tw.Write((byte)(i + 1)); tw.Write((byte)c.Table); tw.Write((byte)st);
				if (diff) { tw.Write((byte)c.BaseCol.Length); tw.Write(Encoding.Unicode.GetBytes(c.BaseCol)); }
			}
			B(0xA5); W.Write((ushort)t.Length); W.Write(t.ToArray());
		}

		public void Row(Col[] cols, object[] vals)
		{
			B(0xD1);
			for (int i = 0; i < cols.Length; i++) Value(cols[i], vals[i]);
		}

		void Value(Col c, object v)
		{
			bool nul = v == null || v is DBNull;
			switch (c.K)
			{
				case 'i':
					if (nul) { B(0); break; }
					long l = Convert.ToInt64(v);
					B(c.Size);
					if (c.Size == 1) B((byte)l); else if (c.Size == 2) W.Write((short)l); else if (c.Size == 4) W.Write((int)l); else W.Write(l);
					break;
				case 'b':
					if (nul) B(0); else { B(1); B(Convert.ToBoolean(v) ? 1 : 0); }
					break;
				case 'f':
					if (nul) B(0);
					else if (c.Size == 4) { B(4); W.Write(Convert.ToSingle(v)); }
					else { B(8); W.Write(Convert.ToDouble(v)); }
					break;
				case 'd':
					if (nul) { B(0); break; }
					decimal d = Convert.ToDecimal(v);
					B(17); B(d < 0 ? 0 : 1); W.Write(Tds.Mantissa(d, c.Scale));
					break;
				case 't':
					if (nul) { B(0); break; }
					Tds.ToSqlDateTime(Tds.AsDateTime(v), out int days, out uint ticks);
					B(8); W.Write(days); W.Write(ticks);
					break;
				case 's':
					Var(nul ? null : Encoding.Unicode.GetBytes(Tds.AsString(v)), c.Max);
					break;
				default:
					Var(nul ? null : (byte[])v, c.Max);
					break;
			}
		}

		void Var(byte[] b, bool plp)
		{
			if (!plp) { if (b == null) W.Write((ushort)0xFFFF); else { W.Write((ushort)b.Length); W.Write(b); } return; }
			if (b == null) { W.Write(ulong.MaxValue); return; }
			W.Write((ulong)b.Length);
			if (b.Length > 0) { W.Write((uint)b.Length); W.Write(b); }
			W.Write(0u);
		}
	}

	// A bound parameter: Unknown type for strings lets PostgreSQL infer the column's type.
	class P
	{
		public string Name;
		public object Value;
		public NpgsqlDbType Type;
		public P(string name, object value, NpgsqlDbType type) { Name = name; Value = value; Type = type; }
	}

	static class Tds
	{
		static readonly DateTime Base = new DateTime(1900, 1, 1);

		public static string AsString(object v)
		{
			if (v is string s) return s;
			if (v is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
			return v.ToString();
		}

		public static DateTime AsDateTime(object v)
		{
			if (v is DateTime dt) return dt;
			if (v is DateOnly d) return d.ToDateTime(TimeOnly.MinValue);
			if (v is DateTimeOffset o) return o.LocalDateTime;
			return Convert.ToDateTime(v, CultureInfo.InvariantCulture);
		}

		// datetime = days since 1900-01-01 + 1/300 s ticks since midnight, rounded to the nearest tick.
		public static void ToSqlDateTime(DateTime dt, out int days, out uint ticks)
		{
			long t = (dt - Base).Ticks;
			long d = t >= 0 ? t / TimeSpan.TicksPerDay : (t - TimeSpan.TicksPerDay + 1) / TimeSpan.TicksPerDay;
			long rem = t - d * TimeSpan.TicksPerDay;
			long k = (rem * 3 + 50000) / 100000;
			if (k >= 300L * 86400) { d++; k = 0; }
			days = (int)d; ticks = (uint)k;
		}

		// As SqlClient reads it: whole milliseconds.
		public static DateTime FromSqlDateTime(int days, uint ticks) => Base.AddDays(days).AddMilliseconds((int)(ticks * 10 / 3.0 + 0.5));

		public static byte[] Mantissa(decimal d, int scale)
		{
			d = Math.Abs(scale <= 28 ? decimal.Round(d, scale, MidpointRounding.AwayFromZero) : d);
			var bits = decimal.GetBits(d);
			int e = (bits[3] >> 16) & 0xFF;
			var m = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
			m *= BigInteger.Pow(10, Math.Max(0, scale - e));
			var raw = m.ToByteArray();
			var r = new byte[16];
			Array.Copy(raw, r, Math.Min(16, raw.Length));
			return r;
		}

		public static decimal ToDecimal(byte[] b, int off, int len, bool neg, int scale)
		{
			var m = new BigInteger(new ReadOnlySpan<byte>(b, off, len), isUnsigned: true);
			decimal r;
			if (m < (BigInteger.One << 96) && scale <= 28)
			{
				var w = m.ToByteArray();
				var x = new byte[12];
				Array.Copy(w, x, Math.Min(12, w.Length));
				r = new decimal(BitConverter.ToInt32(x, 0), BitConverter.ToInt32(x, 4), BitConverter.ToInt32(x, 8), false, (byte)scale);
			}
			else r = (decimal)m / (decimal)Math.Pow(10, scale);
			return neg ? -r : r;
		}

		// PRELOGIN answer: version 15.0.2000, ENCRYPT_NOT_SUP, instance ok, no thread id, no MARS.
		public static byte[] PreloginReply()
		{
			// A client that requires encryption cannot connect to this stub, unlike SQL Server,
			// which can negotiate TLS.
			var opts = new (byte tok, byte[] data)[] { (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[0]), (4, new byte[] { 0 }) };
			var ms = new MemoryStream();
			int off = opts.Length * 5 + 1;
			foreach (var o in opts) { ms.WriteByte(o.tok); ms.WriteByte((byte)(off >> 8)); ms.WriteByte((byte)off); ms.WriteByte(0); ms.WriteByte((byte)o.data.Length); off += o.data.Length; }
			ms.WriteByte(0xFF);
			foreach (var o in opts) ms.Write(o.data);
			return ms.ToArray();
		}
	}

	// Reads request payloads (little-endian).
	class Rd
	{
		public readonly byte[] D;
		public int P;
		public Rd(byte[] d, int p = 0) { D = d; P = p; }
		public bool More => P < D.Length;
		public byte U8() => D[P++];
		public ushort U16() { P += 2; return BitConverter.ToUInt16(D, P - 2); }
		public int I32() { P += 4; return BitConverter.ToInt32(D, P - 4); }
		public long I64() { P += 8; return BitConverter.ToInt64(D, P - 8); }
		public byte[] Bytes(int n) { var b = new byte[n]; Array.Copy(D, P, b, 0, n); P += n; return b; }
		public string Uni(int chars) { var s = Encoding.Unicode.GetString(D, P, chars * 2); P += chars * 2; return s; }
		public void SkipAllHeaders() { P += BitConverter.ToInt32(D, P); }

		long UInt(int n) { long v = 0; for (int i = 0; i < n; i++) v |= (long)D[P + i] << (8 * i); P += n; return v; }

		byte[] Plp()
		{
			ulong total = (ulong)I64();
			if (total == ulong.MaxValue) return null;
			var ms = new MemoryStream();
			while (true) { int n = I32(); if (n == 0) break; ms.Write(D, P, n); P += n; }
			return ms.ToArray();
		}

		static string Text(byte[] b, bool uni) => b == null ? null : uni ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);

		// One RPC parameter: name, status, TYPE_INFO, value.
		public P Param()
		{
			string name = Uni(U8());
			U8();
			byte t = U8();
			object v = null;
			NpgsqlDbType ty;
			int len;
			switch (t)
			{
				case 0x1F: ty = NpgsqlDbType.Unknown; break;
				case 0x30: v = (short)U8(); ty = NpgsqlDbType.Smallint; break;
				case 0x32: v = U8() != 0; ty = NpgsqlDbType.Boolean; break;
				case 0x34: v = (short)U16(); ty = NpgsqlDbType.Smallint; break;
				case 0x38: v = I32(); ty = NpgsqlDbType.Integer; break;
				case 0x7F: v = I64(); ty = NpgsqlDbType.Bigint; break;
				case 0x3B: v = BitConverter.ToSingle(Bytes(4)); ty = NpgsqlDbType.Real; break;
				case 0x3E: v = BitConverter.ToDouble(Bytes(8)); ty = NpgsqlDbType.Double; break;
				case 0x3D: v = Fixed(0x6F, 8); ty = NpgsqlDbType.Timestamp; break;
				case 0x3A: v = Fixed(0x6F, 4); ty = NpgsqlDbType.Timestamp; break;
				case 0x3C: v = Fixed(0x6E, 8); ty = NpgsqlDbType.Numeric; break;
				case 0x7A: v = Fixed(0x6E, 4); ty = NpgsqlDbType.Numeric; break;
				case 0x26:
				{
					int max = U8(); len = U8();
					ty = max == 8 ? NpgsqlDbType.Bigint : max == 4 ? NpgsqlDbType.Integer : NpgsqlDbType.Smallint;
					if (len > 0) { long x = len == 1 ? D[P] : len == 2 ? (short)UInt(2) : len == 4 ? (int)UInt(4) : I64(); if (len == 1) P++; v = ty == NpgsqlDbType.Bigint ? x : ty == NpgsqlDbType.Integer ? (object)(int)x : (short)x; }
					break;
				}
				case 0x68: U8(); len = U8(); if (len > 0) v = U8() != 0; ty = NpgsqlDbType.Boolean; break;
				case 0x6D:
				{
					int max = U8(); len = U8();
					ty = max == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double;
					if (len == 4) v = ty == NpgsqlDbType.Real ? BitConverter.ToSingle(Bytes(4)) : (object)(double)BitConverter.ToSingle(Bytes(4));
					else if (len == 8) v = BitConverter.ToDouble(Bytes(8));
					break;
				}
				case 0x6E: U8(); len = U8(); if (len > 0) v = Fixed(0x6E, len); ty = NpgsqlDbType.Numeric; break;
				case 0x6F: U8(); len = U8(); if (len > 0) v = Fixed(0x6F, len); ty = NpgsqlDbType.Timestamp; break;
				case 0x24: U8(); len = U8(); if (len > 0) v = new Guid(Bytes(len)).ToString(); ty = NpgsqlDbType.Unknown; break;
				case 0x6A: case 0x6C: case 0x37: case 0x3F:
				{
					U8(); U8(); int scale = U8(); len = U8();
					if (len > 0) { bool neg = U8() == 0; v = Tds.ToDecimal(D, P, len - 1, neg, scale); P += len - 1; }
					ty = NpgsqlDbType.Numeric;
					break;
				}
				case 0x28:
					len = U8(); if (len > 0) v = new DateTime(1, 1, 1).AddDays(UInt(3)); ty = NpgsqlDbType.Timestamp; break;
				case 0x29: case 0x2A: case 0x2B:
				{
					int scale = U8(); len = U8(); ty = t == 0x29 ? NpgsqlDbType.Time : NpgsqlDbType.Timestamp;
					if (len > 0)
					{
						int tl = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
						var time = new TimeSpan(UInt(tl) * (long)Math.Pow(10, 7 - scale));
						if (t == 0x29) v = time;
						else { v = new DateTime(1, 1, 1).AddDays(UInt(3)) + time; if (t == 0x2B) P += 2; }
					}
					break;
				}
				case 0xE7: case 0xA7: case 0xEF: case 0xAF:
				{
					int max = U16(); P += 5;
					bool uni = t == 0xE7 || t == 0xEF;
					if (max == 0xFFFF) v = Text(Plp(), uni);
					else { len = U16(); if (len != 0xFFFF) v = Text(Bytes(len), uni); }
					ty = NpgsqlDbType.Unknown;
					break;
				}
				case 0xA5: case 0xAD:
				{
					int max = U16();
					if (max == 0xFFFF) v = Plp(); else { len = U16(); if (len != 0xFFFF) v = Bytes(len); }
					ty = NpgsqlDbType.Bytea;
					break;
				}
				case 0x63: case 0x23: case 0x22:
					I32(); if (t != 0x22) P += 5;
					len = I32();
					if (len != -1) { var b = Bytes(len); v = t == 0x22 ? b : (object)Text(b, t == 0x63); }
					ty = t == 0x22 ? NpgsqlDbType.Bytea : NpgsqlDbType.Unknown;
					break;
				default: throw new NotSupportedException("parameter type 0x" + t.ToString("X2"));
			}
			return new P(name, v, ty);
		}

		object Fixed(int kind, int len)
		{
			if (kind == 0x6E) return len == 4 ? I32() / 10000m : ((long)I32() << 32 | (uint)I32()) / 10000m;
			if (len == 4) { int d = U16(), m = U16(); return new DateTime(1900, 1, 1).AddDays(d).AddMinutes(m); }
			int days = I32();
			return Tds.FromSqlDateTime(days, (uint)I32());
		}
	}
}
