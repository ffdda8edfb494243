using UnityEngine;




/// <summary>
/// Values follow the login order: connect to LS, verify, connect to GS, then enter the game.
/// </summary>
public enum NetworkStatus
{
    Connecting_LS = 1,		        // 正在连接LS
    LS_Connect_OK = 2,				// LS连接成功，验证帐号
    LS_Connect_Fail = 3,			// LS连接失败，请检查网络
    Connecting_GS = 4,				// 正在连接GS
    GS_Connect_OK = 5,			    // GS连接成功，可以登录角色
    GS_Connect_Fail = 6,			// GS连接失败，请检查网络
    GS_Disconnect = 7,              // GS断开连接
    /// <summary>
    /// Explicit numbers keep each state stable when compared as an integer.
    /// </summary>
    Indide_Game = 8,				// 角色已经进入游戏
}
