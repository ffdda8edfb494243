/*
 * Deactivates the assigned effect object once, Interval seconds after this component starts.
 */
using UnityEngine;
using System.Collections;

public class mytest2 : MonoBehaviour {

    public float Interval;
    public GameObject effect;
    void Start()
    {
        StartCoroutine(PlayAttack());
    }

    IEnumerator PlayAttack()
    {
        yield return new WaitForSeconds(Interval);
        effect.SetActive(false);
    }
}
