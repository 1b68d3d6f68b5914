/*
 * Checks that WeltaVex.CultureInfo.TwoLetterISOCountryCode follows the region of the current
 * culture, switching to fr-FR and then restoring the previous culture.
 */
using System.Globalization;
using Xunit;

namespace DDay.Tests
{
    public class CultureInfoTests
    {
        [Fact]
        public void TwoLetterISOCountryCodeAnswersTheRegionOfTheCurrentCulture()
        {
            CultureInfo before = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
                // Cached culture and region data is dropped so the new culture's region is read.
                CultureInfo.CurrentCulture.ClearCachedData();
                Assert.Equal("FR", WeltaVex.CultureInfo.TwoLetterISOCountryCode);
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
                CultureInfo.CurrentCulture.ClearCachedData();
            }
        }
    }
}
