/*
 * Declares SafeVault as a DDayMUObject subtype with no added members.
 */
namespace VelveNo.DDay.DataModels
{
	public class SafeVault : DDayMUObject
	{
	}
}
