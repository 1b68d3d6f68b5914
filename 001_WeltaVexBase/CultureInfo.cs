namespace WeltaVex
{
    public class CultureInfo
    {
        public static string TwoLetterISOCountryCode
        {
            get
            {
                // Returns the two-letter code of the current region setting (such as "US"), rather
                // than a stored value.
                return System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
            }
        }
    }
}
