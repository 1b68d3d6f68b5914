public class IpHelper
{
    public static string GetIpAddress()
    {
        string strIpAddress = string.Empty;
        strIpAddress = string.IsNullOrEmpty(strIpAddress) ? "0.0.0.0" : strIpAddress;
        return strIpAddress;
    }

	
}
