public static class NetworkConfig
{
    //mask key
    public static readonly string MobileMaskCode = "MOBILE_MASK_CODE_PLACEHOLDER";

    //max reconnect count
    public static readonly int MaxReconnectCount = 5;

    //reconnect interval
    public static readonly int ReconnectInterval = 5;

	// heart beat interval
	public static int HeartBeatInterval = 8000; // 8second

	// heart beat overtime
	public static readonly int HeartBeatOvertime = 25; // 25second
}
