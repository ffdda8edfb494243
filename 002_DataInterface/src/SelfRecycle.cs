using System.Collections;
using UnityEngine;

/// <summary>The pooled counterpart of SelfDestroy: gives the object back to the pool after recycleTime.</summary>
public class SelfRecycle : MonoBehaviour
{
    public float recycleTime = 2.0f;

    /// <summary>(Re)starts the countdown; a running one is dropped.</summary>
    public void RecycleCoroutine()
    {
        StopCoroutine("Recycle");
        StartCoroutine("Recycle");
    }

    IEnumerator Recycle()
    {
        yield return new WaitForSeconds(recycleTime);
        PoolManager.Instance.RecyclePooledObject(gameObject);
    }
}
