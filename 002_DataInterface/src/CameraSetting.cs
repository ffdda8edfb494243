using UnityEngine;

/// <summary>Keeps a fight camera's 16:9 framing on other screens by scaling its field of view, as ModelCameraSetting does.</summary>
public class CameraSetting : MonoBehaviour
{
    void Awake()
    {
        Camera camera = GetComponent<Camera>();
        double ratio = (16.0 / 9.0) * ((double)Screen.height / Screen.width);
        camera.fieldOfView = (float)(ratio * camera.fieldOfView);
    }
}
