using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>One shot of a scripted scene: the prefab played and how long it plays.</summary>
public class RTNode
{
    public string resource;
    public float time;
}

/// <summary>
/// Plays scripted scenes made of nodes, one after another. Each node's prefab is created, shown
/// for its time and removed; before/after run around it and end after the last one. While
/// PauseRTAnimation is set (a story dialogue is open) the clock stops.
/// </summary>
public class RealTimeAnimation : MonoBehaviour
{
    private static RealTimeAnimation instance;
    private static Dictionary<int, List<RTNode>> rtNodeDict;

    public bool PauseRTAnimation;

    public static RealTimeAnimation Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("RealTimeAnimation").AddComponent<RealTimeAnimation>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Node lists by id (a tollgate id, -1 the opening), from json real_time_animation: an array of
    /// {id, resource, time} in play order.
    /// </summary>
    public static Dictionary<int, List<RTNode>> RTNodeDict
    {
        get
        {
            if (rtNodeDict == null)
            {
                Dictionary<int, List<RTNode>> dict = new Dictionary<int, List<RTNode>>();
                foreach (JToken row in JSONConfigManager.GetArrayConfigData("real_time_animation"))
                {
                    int id = Convert.ToInt32(row["id"]);
                    List<RTNode> nodes;
                    if (!dict.TryGetValue(id, out nodes))
                    {
                        nodes = new List<RTNode>();
                        dict.Add(id, nodes);
                    }
                    nodes.Add(new RTNode { resource = row["resource"].ToString(), time = Convert.ToSingle(row["time"]) });
                }
                rtNodeDict = dict;
            }
            return rtNodeDict;
        }
    }

    public void ShowRealTimeAnimation(List<RTNode> nodes, RealTimeAnimationEventHandler before,
        RealTimeAnimationEventHandler after, RealTimeAnimationEventHandler end)
    {
        PauseRTAnimation = false;
        StartCoroutine(Play(nodes, before, after, end));
    }

    IEnumerator Play(List<RTNode> nodes, RealTimeAnimationEventHandler before,
        RealTimeAnimationEventHandler after, RealTimeAnimationEventHandler end)
    {
        for (int i = 0; i < nodes.Count; i++)
        {
            GameObject node = nodes[i].resource.Create();
            if (before != null)
            {
                before(i, node);
            }
            float played = 0f;
            while (PauseRTAnimation || played < nodes[i].time)
            {
                if (!PauseRTAnimation)
                {
                    played += Time.deltaTime;
                }
                yield return null;
            }
            if (after != null)
            {
                after(i, node);
            }
            while (PauseRTAnimation)
            {
                yield return null;
            }
            if (i == nodes.Count - 1 && end != null)
            {
                end(i, node);
            }
            Destroy(node);
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
