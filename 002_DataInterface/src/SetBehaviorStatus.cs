/*
 * Sets the assigned Behaviour's enabled flag to status delayTime seconds after Start, and skips
 * the change if no behavior is assigned.
 */
using UnityEngine;
using System.Collections;

public class SetBehaviorStatus : MonoBehaviour {

    public Behaviour behavior;
    public float delayTime;
    public bool status;

    void Start() {
        StartCoroutine("Disable");
    }

    IEnumerator Disable() {
        yield return new WaitForSeconds(delayTime);
        if (behavior != null) {
            behavior.enabled = status;
        }
    }
}
