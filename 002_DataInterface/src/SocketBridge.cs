/// <summary>
/// Internal callback type that receives a player ID and a player name.
/// </summary>
internal delegate void SiLiaoInit(long PlayerID, string PlayerName);
