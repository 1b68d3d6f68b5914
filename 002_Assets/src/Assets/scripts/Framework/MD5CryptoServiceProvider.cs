/*
 * Declares an MD5CryptoServiceProvider type that adds nothing to its MD5 base.
 */
namespace SolneLia.Utilities.Silverlight
{
    public class MD5CryptoServiceProvider : MD5
    {
    }

}
