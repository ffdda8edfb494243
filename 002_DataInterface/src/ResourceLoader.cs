using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads what the next scene needs while the loading screen shows. Tasks (AddToLoadTask) and
/// resources (AddToLoadList) run in the order they were queued, one per frame, and LoadingProcess
/// reports the finished share after each, ending with 1. Resources loaded here, or later on
/// demand, are kept until the next StartLoad; the asynchronous list is filled in the background
/// between StartAsynLoad and StopAsynLoad.
/// </summary>
public class ResourceLoader : MonoBehaviour
{
    public delegate void LoadingProcessEventHandler(float process);

    public event LoadingProcessEventHandler LoadingProcess;

    private static ResourceLoader instance;

    private readonly Queue<Action> _loadQueue = new Queue<Action>();
    private readonly List<string> _asynLoadList = new List<string>();
    private readonly Dictionary<string, UnityEngine.Object> _resources = new Dictionary<string, UnityEngine.Object>();
    private bool _asynLoading;

    public static ResourceLoader Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(ResourceLoader)) as ResourceLoader;
                if (instance == null)
                {
                    GameObject go = new GameObject("ResourceLoader");
                    instance = go.AddComponent<ResourceLoader>();
                    DontDestroyOnLoad(go);
                }
            }
            return instance;
        }
    }

    public void AddToLoadTask(Action task)
    {
        _loadQueue.Enqueue(task);
    }

    public void AddToLoadList(string path)
    {
        _loadQueue.Enqueue(() => GetResourceInRuntime(path));
    }

    public void AddToAsynLoadList(string path)
    {
        if (!_asynLoadList.Contains(path))
        {
            _asynLoadList.Add(path);
        }
    }

    /// <summary>
    /// Drops the previous scene's resources and starts the queue. False when nothing is queued, and
    /// then LoadingProcess is not raised.
    /// </summary>
    public bool StartLoad()
    {
        _resources.Clear();
        if (_loadQueue.Count == 0)
        {
            return false;
        }
        StartCoroutine(LoadQueue());
        return true;
    }

    private IEnumerator LoadQueue()
    {
        int total = _loadQueue.Count;
        int done = 0;
        // One item a frame, so the caller can subscribe to LoadingProcess after StartLoad returns.
        while (_loadQueue.Count > 0)
        {
            yield return null;
            // Items queued while loading are loaded too; the total grows with them.
            total = Math.Max(total, done + _loadQueue.Count);
            _loadQueue.Dequeue()();
            done++;
            if (LoadingProcess != null)
            {
                LoadingProcess(_loadQueue.Count == 0 ? 1f : (float)done / total);
            }
        }
    }

    /// <summary>The resource at path, loaded now if no load has kept it yet.</summary>
    public UnityEngine.Object GetResourceInRuntime(string path)
    {
        UnityEngine.Object res;
        if (!_resources.TryGetValue(path, out res) || res == null)
        {
            res = ResourceManager.Instance.LoadResource(path);
            _resources[path] = res;
        }
        return res;
    }

    public void StartAsynLoad()
    {
        if (!_asynLoading && _asynLoadList.Count > 0)
        {
            _asynLoading = true;
            StartCoroutine("AsynLoad");
        }
    }

    /// <summary>Stops the background load; what it has not reached is dropped.</summary>
    public void StopAsynLoad()
    {
        StopCoroutine("AsynLoad");
        _asynLoading = false;
        _asynLoadList.Clear();
    }

    private IEnumerator AsynLoad()
    {
        while (_asynLoadList.Count > 0)
        {
            yield return null;
            string path = _asynLoadList[0];
            _asynLoadList.RemoveAt(0);
            GetResourceInRuntime(path);
        }
        _asynLoading = false;
    }
}
