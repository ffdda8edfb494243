/*
 * Plain data holder for one login: credentials, hashed password, login kind and target server.
 */
using UnityEngine;

public class LoginData{

    public string UserName;
    public string PassWord;
    public string PassWordMD5;
    public LoginType LoginAction;
    public ServerInfo LoginServer;


    public enum LoginType{
        /// <summary>
        /// Numbering starts at 1, so an unset LoginAction reads 0, matching no named value.
        /// </summary>
        AccountLogin = 1,
        MobileLogin,
        FaceBookLogin,
    };
}
