using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of a prefab: GetPooledObject hands out an idle instance of that prefab (or a new
/// one), RecyclePooledObject deactivates an instance and keeps it for the next request. Objects
/// taken as dynamic (effects) are all recycled by RemoveDynamicGameObject between fight waves.
/// </summary>
public class PoolManager
{
    private static PoolManager instance;

    private readonly Dictionary<GameObject, Stack<GameObject>> _idle = new Dictionary<GameObject, Stack<GameObject>>();
    private readonly Dictionary<GameObject, GameObject> _prefabOf = new Dictionary<GameObject, GameObject>();
    private readonly List<GameObject> _dynamic = new List<GameObject>();
    private GameObject _root;

    public static PoolManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PoolManager();
            }
            return instance;
        }
    }

    public GameObject GetPooledObject(GameObject prefab)
    {
        return GetPooledObject(prefab, false);
    }

    public GameObject GetPooledObject(GameObject prefab, bool dynamic)
    {
        GameObject go = null;
        Stack<GameObject> idle;
        if (_idle.TryGetValue(prefab, out idle))
        {
            // Instances destroyed with their scene are skipped.
            while (idle.Count > 0 && go == null)
            {
                go = idle.Pop();
            }
        }
        if (go == null)
        {
            go = Object.Instantiate(prefab) as GameObject;
            _prefabOf[go] = prefab;
        }
        go.transform.parent = null;
        go.SetActive(true);
        if (dynamic)
        {
            _dynamic.Add(go);
        }
        return go;
    }

    /// <summary>An object the pool did not hand out is destroyed instead.</summary>
    public void RecyclePooledObject(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        GameObject prefab;
        if (!_prefabOf.TryGetValue(go, out prefab))
        {
            Object.Destroy(go);
            return;
        }
        _dynamic.Remove(go);
        Stack<GameObject> idle;
        if (!_idle.TryGetValue(prefab, out idle))
        {
            idle = new Stack<GameObject>();
            _idle.Add(prefab, idle);
        }
        if (idle.Contains(go))
        {
            return;
        }
        go.SetActive(false);
        go.transform.parent = Root.transform;
        idle.Push(go);
    }

    public void RemoveDynamicGameObject()
    {
        List<GameObject> dynamic = new List<GameObject>(_dynamic);
        foreach (GameObject go in dynamic)
        {
            RecyclePooledObject(go);
        }
        _dynamic.Clear();
    }

    /// <summary>Destroys the idle instances; those in use are no longer pooled.</summary>
    public void CleanPool()
    {
        foreach (Stack<GameObject> idle in _idle.Values)
        {
            foreach (GameObject go in idle)
            {
                if (go != null)
                {
                    Object.Destroy(go);
                }
            }
        }
        _idle.Clear();
        _prefabOf.Clear();
        _dynamic.Clear();
    }

    /// <summary>As CleanPool, and drops the pool root, before a scene change.</summary>
    public void ClearAllPooledObject()
    {
        CleanPool();
        if (_root != null)
        {
            Object.Destroy(_root);
        }
        _root = null;
    }

    private GameObject Root
    {
        get
        {
            if (_root == null)
            {
                _root = new GameObject("PoolManager");
                Object.DontDestroyOnLoad(_root);
            }
            return _root;
        }
    }
}
