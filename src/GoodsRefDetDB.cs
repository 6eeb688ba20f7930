/*
 * Declares an empty GoodsRefDetDB class with no members.
 */
namespace DataAccess
{
    public class GoodsRefDetDB
    {
    }
}
