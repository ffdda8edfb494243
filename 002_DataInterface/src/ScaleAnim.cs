/*
 * Eases the X scale toward a target given to SetScale, and only works while needUpdate is set.
 */
using UnityEngine;

public class ScaleAnim : MonoBehaviour {

    public float currentScale;
    float targetScale;

    bool needUpdate;

    public float speed = 4f;

    public void SetScale(float target) {
        targetScale = target;
        needUpdate = true;
    }

	// Update is called once per frame
	void Update () {
        if (needUpdate) {
            // When shrinking, the scale eases toward 1 rather than the target, and it snaps to 0
            // once it is within 0.001 of 1.
            if (targetScale < currentScale) {
                currentScale = Mathf.Lerp(currentScale, 1f, Time.deltaTime * speed);
                if (Mathf.Abs(1 - currentScale) < 0.001f) {
                    currentScale = 0;
                }
            } else {
                // With speed 4 at 60 fps, each frame closes about 6.7% of the remaining gap.
                currentScale = Mathf.Lerp(currentScale, targetScale, Time.deltaTime * speed);
            }

            gameObject.transform.localScale = new Vector3(currentScale, 1, 1);
            if (Mathf.Abs(currentScale - targetScale) < 0.001f) {
                needUpdate = false;
            }
        }
	}
}
