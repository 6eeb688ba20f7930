using System;
using System.Globalization;

namespace Common
{
	/// <summary>
	/// Cleans values before they are written into SQL text.
	/// </summary>
	public static class Utility
	{
		public static string CleanString(string value)
		{
			return (value ?? "").Trim().Replace("'", "''");
		}

		/// <summary>Date as dd/MM/yyyy: read day first by SQL in quotes and by DateTime.Parse in the users' culture.</summary>
		public static string CleanDate(string value)
		{
			return CleanDate(value, "dd/MM/yyyy");
		}

		public static string CleanDateTime(string value)
		{
			return CleanDate(value, "dd/MM/yyyy HH:mm:ss");
		}

		private static string CleanDate(string value, string format)
		{
			DateTime dt;
			if (DateTime.TryParse(value, out dt))
				return dt.ToString(format, CultureInfo.InvariantCulture);
			return CleanString(value);
		}
	}
}
