/// <summary>
/// Gives GameScriptProxy its implementations and MsgHandler its handler table (before any handler
/// registers). Called by the first script of each scene; repeated calls are harmless.
/// </summary>
public class InitGameProxy
{
	public static void InitGameProxyImpl()
	{
		MsgHandler.RegistAllFun();
		GameScriptProxy proxy = GameScriptProxy.Instance;
		proxy.resourceProxy = new ResourceProxy();
		proxy.commonProxy = new CommonProxy();
		proxy.netProxy = new NetProxy();
		proxy.gameDataProxy = new GameDataProxy();
		proxy.fightCallBackProxy = new FightCallbackProxy();
	}
}
