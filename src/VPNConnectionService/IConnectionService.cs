using System;
using System.Data;
using System.ServiceModel;

namespace VPNConnectionService
{
	/// <summary>
	/// The head office's service that takes the data a branch sends.
	/// </summary>
	[ServiceContract]
	public interface IConnectionService
	{
		[OperationContract]
		string UpdateBranchData(string phId, DataSet data, string factTable, DateTime cdt, string tNo, DateTime factEdt, string factCode, int isNewData);
	}
}
