/*
 * Builds a DataSet of a LocSec table with two child tables, locsecK and LocRight, each related to
 * it by LocSecId, plus an unrelated LogMast table.
 */
using System.Data;

namespace Common
{
	public class LocDS : DataSet
	{
		public LocDS()
		{
			DataSetName = "LocDS";
			TableDef.Add(this, "LocSec", "LocSecId", "LocSecId AcActId BookBeginDT:t BrPfix DayBeginDt:t DayEndDt:t isCorpOff:i isHo:i IsLoc:i IsSec:i LocKindid MailName Name TNo VillageId YearEndDt:t YearStartDt:t ZonalId RegionId EDT:t R:i T:i");
			TableDef.Add(this, "locsecK", "LocSecKId", "LocSecKId add1K Add2K Add3K Lang LocSecID mailNameK Namek postK RptFinFoot1K RptFinFoot2K RptFinFoot3K RptFinFoot4K RptFinFoot5K RptFoot1K RptFoot2K RptFoot3K RptFoot4K RptFoot5K RptFoot6K EDT:t TNo R:i T:i");
			TableDef.Add(this, "LocRight", "LocRightId", "LocRightId LocSecID SecId EDT:t TNo R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
			// locsecK spells the column LocSecID; the relation still resolves it because column
			// lookup by name falls back to a case-insensitive match.
			TableDef.Relate(this, "LocSec", "locsecK", "LocSecId");
			TableDef.Relate(this, "LocSec", "LocRight", "LocSecId");
		}
	}
}
