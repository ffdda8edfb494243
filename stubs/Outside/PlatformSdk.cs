// Stands in for the platform SDK's Android plugin, the activity ThirdPartyAPI calls (SDK_setDebug, SDK_init, SDK_login,
// SDK_logout): a sign-in service that answers as the plugin does, by messages to the ThirdParty object on the next
// frame. Nobody is signed in unless the host's --sdk-user or a test signs a user in (SignedInUser); a user's token is the
// MD5 of its name. SignedInUser is the phone's user: a logout ends that sign-in only, and the next SDK_login signs it in again.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class PlatformSdk
{
    public static string SignedInUser;
    static readonly Queue<KeyValuePair<string, string>> messages = new Queue<KeyValuePair<string, string>>();

    // In place when the game's code loads, as the native plugin is when the player starts.
#pragma warning disable CA2255
    [ModuleInitializer]
#pragma warning restore CA2255
    internal static void Install()
    {
        AndroidJavaObject.Plugins["com.unity3d.player.UnityPlayer.currentActivity"] = Call;
    }

    static void Call(string method, object[] args)
    {
        switch (method)
        {
            case "SDK_setDebug":
                Send("onSetDebugCallback", "0");
                break;
            case "SDK_init":
                Send("onInitCallback", "0");
                break;
            case "SDK_login":
                if (SignedInUser == null)
                {
                    Send("onLogCancelCallback", "0");
                    break;
                }
                Send("getIdCallback", SignedInUser);
                Send("getNameCallback", SignedInUser);
                Send("getTokenCallback", CommonUtil.StringToMD5(SignedInUser));
                Send("onLoginCallback", "0");
                break;
            case "SDK_logout":
                Send("onLogoutCallback", "0");
                break;
        }
    }

    // UnitySendMessage: delivered on the next frame, to the object as it is then (none: dropped).
    static void Send(string method, string arg)
    {
        if (GameObject.Find("PlatformSdk") == null)
        {
            GameObject pump = new GameObject("PlatformSdk");
            pump.AddComponent<Pump>();
            Object.DontDestroyOnLoad(pump);
        }
        messages.Enqueue(new KeyValuePair<string, string>(method, arg));
    }

    class Pump : MonoBehaviour
    {
        void Update()
        {
            for (int n = messages.Count; n > 0; n--)
            {
                KeyValuePair<string, string> m = messages.Dequeue();
                GameObject go = GameObject.Find("ThirdParty");
                ThirdPartyAPI api = go == null ? null : go.GetComponent<ThirdPartyAPI>();
                if (api != null)
                    typeof(ThirdPartyAPI).GetMethod(m.Key, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(api, new object[] { m.Value });
            }
        }
    }
}
