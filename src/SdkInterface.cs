using System;
using System.Net.NetworkInformation;

/// <summary>
/// Device identifiers that the login messages carry (LoginViewMgr, HMSdk, JoySdk, MISdk).
/// </summary>
public class SdkInterface
{
    //设备唯一标识
    public static string getUdid()
    {
        return UnityEngine.SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// MAC of the first non-loopback interface that has one, as hex without separators, for
    /// example "0A1B2C3D4E5F". Empty when there is none.
    /// </summary>
    public static string getMac()
    {
        try
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                PhysicalAddress addr = ni.GetPhysicalAddress();
                if (Array.Exists(addr.GetAddressBytes(), b => b != 0))
                {
                    return addr.ToString();
                }
            }
        }
        catch (NetworkInformationException)
        {
        }
        return string.Empty;
    }
}
