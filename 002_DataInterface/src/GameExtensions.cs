/*
 * Small extension helpers: adding a component through any component's GameObject, a stable
 * in-place insertion sort, reading a WeakReference with destroyed Unity objects treated as gone,
 * per-axis Vector2 scaling, and TextMesh setters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ComponentExtensions
{
    /// <summary>
    /// The new component goes on the GameObject this component sits on.
    /// </summary>
    public static T AddComponent<T>(this Component component) where T : Component
    {
        return component.gameObject.AddComponent<T>();
    }
}

public static class ListExtensions
{
    /// <summary>
    /// Stable insertion sort: an element moves before the ones comparing greater than it, so equal
    /// elements keep their order.
    /// </summary>
    public static void InsertSort<T>(this List<T> list, Comparison<T> comparison)
    {
        // Example in ascending order: [3, 1, 2] becomes [1, 3, 2] when 1 shifts past 3, then [1,
        // 2, 3] when 2 shifts past 3 but stops at 1. A list of 0 or 1 elements is left as it is.
        for (int i = 1; i < list.Count; i++)
        {
            T item = list[i];
            int j = i - 1;
            while (j >= 0 && comparison(list[j], item) > 0)
            {
                list[j + 1] = list[j];
                j--;
            }
            list[j + 1] = item;
        }
    }
}

public static class WeakReferenceExtensions
{
    /// <summary>The referenced object, or defaultValue once it is collected or a destroyed Unity object.</summary>
    public static T ToOrigin<T>(this WeakReference reference, T defaultValue) where T : class
    {
        if (reference == null)
        {
            return defaultValue;
        }
        object target = reference.Target;
        UnityEngine.Object unityObject = target as UnityEngine.Object;
        // A destroyed Unity object is still a live CLR object but compares equal to null through
        // Unity's == operator. The cast to object first confirms the target really is a Unity
        // object before that check.
        if (target == null || ((object)unityObject != null && unityObject == null))
        {
            return defaultValue;
        }
        // A live target of some other type also yields defaultValue.
        T result = target as T;
        return result == null ? defaultValue : result;
    }

    public static T ToOrigin<T>(this WeakReference reference) where T : class
    {
        return reference.ToOrigin<T>(null);
    }
}

public static class Vector2Extensions
{
    public static Vector2 Scale(this Vector2 v, float x, float y)
    {
        return new Vector2(v.x * x, v.y * y);
    }
}

public static class TextMeshExtensions
{
    public static void SetText(this TextMesh mesh, string text)
    {
        mesh.text = text;
    }

    public static void SetColor(this TextMesh mesh, float r, float g, float b)
    {
        // The three-float Color constructor sets alpha to 1.
        mesh.color = new Color(r, g, b);
    }

    public static void SetColor(this TextMesh mesh, Color32 color)
    {
        mesh.color = color;
    }

    public static void SetFontSize(this TextMesh mesh, int size)
    {
        mesh.fontSize = size;
    }

    public static void SetCharacterSize(this TextMesh mesh, float size)
    {
        mesh.characterSize = size;
    }
}
