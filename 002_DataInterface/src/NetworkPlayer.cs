/// <summary>
/// This device on the network, as Network.player reports it.
/// </summary>
public struct NetworkPlayer
{
	public string ipAddress;
	public string guid;
}
