/*
 * Gives other code one shared component through which it reaches the resource, common, network,
 * game-data and fight-callback services. The service properties start unset and must be assigned
 * before use; LoadResource, for example, just forwards to resourceProxy. The Instance getter first
 * reuses a component already in the loaded scenes and otherwise creates one on a new object.
 */
using System;
using UnityEngine;

public class GameScriptProxy : MonoBehaviour
{
    #region private variales

    public delegate void LoadingProcessEventHandler(float process);

    static GameScriptProxy _instance = null;

    #endregion

    #region interface

    public static GameScriptProxy Instance
    {
        get
        {
            if (_instance == null)
            {
                // A new object is created only when the scene search finds nothing, and that
                // object is kept across scene loads.
                _instance = GameObject.FindObjectOfType<GameScriptProxy>();
                if (_instance != null)
                    return _instance;

                GameObject go = new GameObject("GameScriptProxy");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<GameScriptProxy>();
            }

            return _instance;
        }
    }

    public IResourceProxy resourceProxy { get; set; }

    public ICommonProxy commonProxy { get; set; }

    public INetProxy netProxy { get; set; }

    public IGameDataProxy gameDataProxy { get; set; }
    public IFightCallbackProxy fightCallBackProxy { get; set; }

    public UnityEngine.Object LoadResource(string path)
    {
        return resourceProxy.LoadResource(path);
    }
    #endregion

    #region private protocal

    private void OnApplicationQuit()
    {
        DestroyImmediate(gameObject);
    }

    #endregion
}
