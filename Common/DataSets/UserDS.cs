/*
 * Builds a DataSet with an AppUser table and three child tables, UserLS, UserLSView and UserRole,
 * each related to it by AppUserId, plus an unrelated LogMast table.
 */
using System.Data;

namespace Common
{
	public class UserDS : DataSet
	{
		public UserDS()
		{
			DataSetName = "UserDS";
			TableDef.Add(this, "AppUser", "AppUserId", "AppUserId AppUserName HomeLocId HOmeSecId IsAllLoc:i IsAllSec:i IsInActive:i IsSelectedEntry:i IsSelectedView:i LastLogDt:t mid PassWord PwdExpDays:i PwdExpDt:t RuleSetId SecurePwd:i EDT:t TNo R:i T:i");
			TableDef.Add(this, "UserLS", "UserLSId", "UserLSId AppUserID LocSecID EDT:t TNo R:i T:i");
			TableDef.Add(this, "UserLSView", "UserLSViewId", "UserLSViewId AppUserID LocSecID EDT:t TNo R:i T:i");
			TableDef.Add(this, "UserRole", "UserRoleID", "UserRoleID AppUserID RolemastID EDT:t TNo R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
			// The children spell the column AppUserID; the relation finds it through the
			// case-insensitive fallback of column lookup.
			TableDef.Relate(this, "AppUser", "UserLS", "AppUserId");
			TableDef.Relate(this, "AppUser", "UserLSView", "AppUserId");
			TableDef.Relate(this, "AppUser", "UserRole", "AppUserId");
		}
	}
}
