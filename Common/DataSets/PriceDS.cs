/*
 * Builds a DataSet of a RateMast header and its RateDet rows, related by RateMastId, plus an
 * unrelated LogMast table; RateDet spells the column RatemastId, which lookup by name still
 * matches.
 */
using System.Data;

namespace Common
{
	public class PriceDS : DataSet
	{
		public PriceDS()
		{
			DataSetName = "PriceDS";
			TableDef.Add(this, "RateMast", "RateMastId", "RateMastId Dt:t mid PricelistId rtno TNo uid EDT:t R:i T:i");
			TableDef.Add(this, "RateDet", "RateDetId", "RateDetId DiscountAmt:d DiscountRate:d dt:t ItmastId ItSaleUnitId itsubId pricelistid Rate:d RatemastId RatePer:d RatePerItem:d EDT:t TNo R:i T:i");
			TableDef.Add(this, "LogMast", "LogMastId", "LogMastId FactTableId LogDesc EDT:t UN MID TNo R:i T:i");
			TableDef.Relate(this, "RateMast", "RateDet", "RateMastId");
		}
	}
}
