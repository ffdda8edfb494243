/*
 * Scales the attached camera's field of view by (height/width)·16/9 at start: a 1920×1080 screen
 * keeps it, and a 4:3 screen multiplies it by about 1.33.
 */
using UnityEngine;

public class ModelCameraSetting : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Camera _Camera = GetComponent<Camera>();
         double screenRatio = (double)Screen.height / (double)Screen.width;
        double targetScreenRatio = (double)16/ 9;
        double ratio = targetScreenRatio * screenRatio;
        _Camera.fieldOfView = (float)(ratio * _Camera.fieldOfView);
    }

    public static bool IsSameAspect(double lhs, double rhs)
    {
        return System.Math.Abs(lhs - rhs) <= 0.001;
    }
}
