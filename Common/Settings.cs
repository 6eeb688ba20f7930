/*
 * Holds process-wide session values in static fields that the caller sets before data access and
 * DataBase reads, such as the user and location used for backups and the prefix inside the photo
 * database name.
 */
namespace Common
{
	/// <summary>
	/// Values of the logged-in session that the caller sets and the data-access layer reads.
	/// </summary>
	public static class Settings
	{
		public static string dbNoLockString = " WITH (NOLOCK) ";
		/// <summary>
		/// TrackUpdate places this after the photo database name, giving for example
		/// Shop_P.dbo.BackLog.
		/// </summary>
		public static string dbFuncPfix = "dbo.";
		public static UserInfo userInfo = new UserInfo();
		public static LocationInfo locationInfo = new LocationInfo();
		public static CompanyInfo companyInfo = new CompanyInfo();
		public static SoftwareInfo softwareInfo = new SoftwareInfo();
		public static GeneralSetting generalSetting = new GeneralSetting();
	}

	public class UserInfo
	{
		public string userId = "";
		public string homeLocId = "";
	}

	public class LocationInfo
	{
		public string locationID = "";
		public string yearStartDt = "";
		public string yearEndDt = "";
	}

	public class CompanyInfo
	{
		public string hoLocID = "";
		public string VPN_URL = "";
		public string ActivePHID = "";
	}

	public class SoftwareInfo
	{
		public string softwareId = "";
	}

	public class GeneralSetting
	{
		public string lang = "";
	}
}
