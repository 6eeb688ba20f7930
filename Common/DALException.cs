using System;
using System.Data;

namespace Common
{
	/// <summary>
	/// A failure of the data-access layer, with the DataSet that was being saved.
	/// </summary>
	public class DALException : Exception
	{
		public DataSet DataSet;

		public DALException(string message, Exception innerException, DataSet ds) : base(message, innerException)
		{
			DataSet = ds;
		}
	}
}
