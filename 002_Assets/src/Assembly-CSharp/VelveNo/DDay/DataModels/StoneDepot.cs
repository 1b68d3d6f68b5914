/*
 * Declares StoneDepot as a DDayMUObject subtype with no added members.
 */
namespace VelveNo.DDay.DataModels
{
	public class StoneDepot : DDayMUObject
	{
	}
}
