/*
 * Switches scenes by storing the target name in Globe.loadName and then loading the "Loading"
 * scene. Its Instance getter creates a persistent object carrying the component on first access,
 * without searching for one already present.
 */
using UnityEngine;

/// <summary>
/// 切换场景
/// </summary>
public class SceneManager : MonoBehaviour
{
    private static SceneManager _instance = null;

    public static SceneManager Instance {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("SceneManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SceneManager>();
               
            }
            return _instance;
        }
    }

    private void OnApplicationQuit()
    {
        GameObject.Destroy(gameObject);
    }

    public void LoadScene(string sceneName)
    {
        // The name is stored before the load so that code in the Loading scene can read it.
        Globe.loadName = sceneName; 

        Application.LoadLevel("Loading");
    }
}
