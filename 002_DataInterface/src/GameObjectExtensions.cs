/*
 * Every member makes one Unity call on the GameObject or its transform, so screen code can work on
 * GameObjects directly. The FindCtl overloads build on FindGo. FindChildRecursive and
 * ChangeLayerRecursively are other names for FindGoRecursive and SetLayerRecursively.
 */
using System;
using UnityEngine;

/// <summary>
/// The screens' helpers over GameObject: prefabs by resource path, lookups by transform path,
/// and transform shortcuts.
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>Instantiates the prefab at a resource path: "UIPanel/...".Create().</summary>
    public static GameObject Create(this string path)
    {
        // The cast gives null when the loaded asset is not a GameObject.
        return UnityEngine.Object.Instantiate(ResourceManager.Instance.LoadResource(path)) as GameObject;
    }

    public static GameObject New(string name)
    {
        return new GameObject(name);
    }

    public static void Destroy(this GameObject go)
    {
        go.Destroy(false);
    }

    public static void Destroy(this GameObject go, bool immediate)
    {
        // Unity's == also treats an already destroyed object as null, so a second Destroy call
        // returns here.
        if (go == null)
        {
            return;
        }
        // Destroy removes the object at the end of the current frame; DestroyImmediate removes it
        // at once.
        if (immediate)
            UnityEngine.Object.DestroyImmediate(go);
        else
            UnityEngine.Object.Destroy(go);
    }

    public static void AddChild(this GameObject parent, GameObject child)
    {
        // Setting transform.parent keeps the child's world position, so its local position changes
        // instead.
        child.transform.parent = parent.transform;
    }

    public static GameObject GetChild(this GameObject go, int index)
    {
        return go.transform.GetChild(index).gameObject;
    }

    public static GameObject FindGo(this GameObject go, string path)
    {
        // Transform.Find takes a slash-separated path from go, such as "MainPanel/Button_3", not a
        // name anywhere below it.
        Transform t = go.transform.Find(path);
        return t == null ? null : t.gameObject;
    }

    /// <summary>Depth first over all descendants, inactive ones included; the first name match wins.</summary>
    public static GameObject FindGoRecursive(this GameObject go, string name)
    {
        // The array starts with go's own transform, so go itself is returned when its name
        // matches.
        foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
        {
            if (t.name == name)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    public static GameObject FindChildRecursive(this GameObject go, string name)
    {
        return go.FindGoRecursive(name);
    }

    public static dfControl GetdfControl(this GameObject go)
    {
        return go.GetComponent<dfControl>();
    }

    public static TextMesh GetTextMesh(this GameObject go)
    {
        return go.GetComponent<TextMesh>();
    }

    public static dfControl FindCtl(this GameObject go, string path)
    {
        GameObject found = go.FindGo(path);
        // Returns null both when the path is missing and when the object there has no dfControl.
        return found == null ? null : found.GetComponent<dfControl>();
    }

    /// <summary>Looks the path up under root instead of go.</summary>
    public static dfControl FindCtl(this GameObject go, string path, GameObject root)
    {
        return root.FindCtl(path);
    }

    /// <summary>
    /// go is not used: both overloads search under root and differ only in argument order.
    /// </summary>
    public static dfControl FindCtl(this GameObject go, GameObject root, string path)
    {
        return root.FindCtl(path);
    }

    public static void SetLayer(this GameObject go, string layerName)
    {
        go.layer = LayerMask.NameToLayer(layerName);
    }

    public static void SetLayerRecursively(this GameObject go, string layerName)
    {
        // The layer is looked up once and then set on go and every descendant, inactive ones
        // included.
        int layer = LayerMask.NameToLayer(layerName);
        foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
    }

    public static void ChangeLayerRecursively(this GameObject go, string layerName)
    {
        go.SetLayerRecursively(layerName);
    }

    public static Vector3 GetRendererExtent(this GameObject go)
    {
        // This is half the size of the world-space bounds of the Renderer on go itself; renderers
        // on children are not counted.
        return go.GetComponent<Renderer>().bounds.extents;
    }

    public static Vector3 GetPosition(this GameObject go)
    {
        return go.transform.position;
    }

    public static void SetPosition(this GameObject go, Vector3 position)
    {
        go.transform.position = position;
    }

    public static void SetPosition(this GameObject go, float x, float y, float z)
    {
        go.transform.position = new Vector3(x, y, z);
    }

    public static void SetRotation(this GameObject go, float x, float y, float z)
    {
        go.transform.rotation = Quaternion.Euler(x, y, z);
    }

    public static Vector3 GetLocalPosition(this GameObject go)
    {
        return go.transform.localPosition;
    }

    public static void SetLocalPosition(this GameObject go, Vector3 position)
    {
        go.transform.localPosition = position;
    }

    public static void SetLocalPosition(this GameObject go, float x, float y, float z)
    {
        go.transform.localPosition = new Vector3(x, y, z);
    }

    /// <summary>Euler angles.</summary>
    public static Vector3 GetLocalRotation(this GameObject go)
    {
        // Unity reports these angles in the 0 to 360 range, so a rotation set as -90 reads back as
        // 270.
        return go.transform.localEulerAngles;
    }

    public static void SetLocalRotation(this GameObject go, Vector3 euler)
    {
        go.transform.localRotation = Quaternion.Euler(euler);
    }

    public static void SetLocalRotation(this GameObject go, float x, float y, float z)
    {
        go.transform.localRotation = Quaternion.Euler(x, y, z);
    }

    public static Vector3 GetLocalScale(this GameObject go)
    {
        return go.transform.localScale;
    }

    public static void SetLocalScale(this GameObject go, Vector3 scale)
    {
        go.transform.localScale = scale;
    }

    public static void SetLocalScale(this GameObject go, float x, float y, float z)
    {
        go.transform.localScale = new Vector3(x, y, z);
    }
}
