namespace Fenvilor.WiFi
{
    /// <summary>
    /// The train's WiFi network as the WiFi check reports it.
    /// </summary>
    public class WiFiData
    {
        public string ssid;
    }
}
